/*
 * Sends hits to the collection URL as HTTP POST bodies. Each Send helper builds a GAEvent or
 * GATransaction from the shared Config, fills in its parameters and passes it to SendData.
 * SendData first checks that the hit is valid, then writes the hit's encoded parameter string and
 * reads the response status. Config is created once in the constructor and reused by every hit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using GA.Hits;

namespace GA
{
    /// <summary>
    /// Class to send Hits to Google Analytics Portal
    /// </summary>
    public class GAController
    {
        /// <summary>
        /// Get the GA Configuration.
        /// </summary>
        public GAConfiguration Config { get; private set; }

        /// <summary>
        /// Object Construct, Creator.
        /// </summary>
        public GAController(string version, string trackingID, string clientId, string googleCollectURL, string userId)
        {
            // Config is never replaced, so every hit built by this controller carries the same
            // version, tracking ID and client ID.
            Config = new GAConfiguration(version, trackingID, clientId, googleCollectURL, userId);
        }

        /// <summary>
        /// Send the Hits to Portal
        /// </summary>
        public void SendData(IGaHit hit)
        {
            // A required parameter that holds null makes the hit invalid. No request is made in
            // that case, and the else branch throws ArgumentException.
            if (hit.IsValid)
            {
                // Create the Web Request
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Config.RequestURL);
                request.Method = "POST";

                // Create POST data to send
                Byte[] postData = System.Text.Encoding.UTF8.GetBytes(hit.ParameterURLPath);
                // ContentLength has to be set before GetRequestStream is called, because
                // HttpWebRequest does not accept the length once writing has started.
                request.ContentLength = postData.Length;

                Stream stream = request.GetRequestStream();
                try
                {
                    stream.Write(postData, 0, postData.Length);
                }
                finally
                {
                    stream.Close();
                }

                // GetResponse throws WebException for most failed HTTP statuses. The explicit
                // status check adds a WebException for any other non-OK code, for example 204.
                try
                {
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        stream = response.GetResponseStream();
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            throw new WebException($"{(int)response.StatusCode} GA request has been failed!");
                        }
                        response.Close();
                    }
                    if (stream != null)
                        stream.Close();
                }
                catch (WebException)
                {
                    // Only a WebException reaches the caller. Any other exception from the
                    // response phase ends the call without a signal.
                    throw;
                }
                catch (Exception)
                {
                }
            }
            else
            {
                throw new ArgumentException("The hit contains empty parameters that are required.");
            }
        }

        /// <summary>
        /// Send event list to GA
        /// </summary>
        public void SendEventToGA(string category, string action, string value, string label)
        {
            // GAEvent starts with ec and ea set to null. A null category or action therefore makes
            // SendData throw. A null label or value is simply left out of the body.
            GAEvent gaEvent = new GAEvent(Config);
            gaEvent.SetParameter(GAParameter.ec, category);
            gaEvent.SetParameter(GAParameter.ea, action);
            gaEvent.SetParameter(GAParameter.el, label);
            gaEvent.SetParameter(GAParameter.ev, value);
            SendData(gaEvent);
        }

        /// <summary>
        /// Send event list to GA
        /// </summary>
        public void SendEventToGA(Dictionary<GAParameter,object> parameters)
        {
            // SetParameters overwrites by key. A dictionary that contains v, tid, cid or t
            // replaces the values set from Config or by the constructor.
            GAEvent gaEvent = new GAEvent(Config);
            gaEvent.SetParameters(parameters);
            SendData(gaEvent);
        }

        /// <summary>
        /// Send transactiion to GA
        /// </summary>
        public void SendTransactionToGA(string transactionId, string affiliation, string revenue,
            string shipping, string tax, string currencyCode)
        {
            // The GATransaction constructor presets ti, and the next line overwrites it. A null
            // transactionId fails validation, because ti is required.
            GATransaction gaTransaction = new GATransaction(Config);
            gaTransaction.SetParameter(GAParameter.ti, transactionId);
            gaTransaction.SetParameter(GAParameter.ta, affiliation);
            gaTransaction.SetParameter(GAParameter.tr, revenue);
            gaTransaction.SetParameter(GAParameter.ts, shipping);
            gaTransaction.SetParameter(GAParameter.tt, tax);
            gaTransaction.SetParameter(GAParameter.cu, currencyCode);
            SendData(gaTransaction);
        }

        /// <summary>
        /// Send transactiion to GA
        /// </summary>
        public void SendTransactionToGA(Dictionary<GAParameter, object> parameters)
        {
            GATransaction gaTransaction = new GATransaction(Config);
            gaTransaction.SetParameters(parameters);
            SendData(gaTransaction);
        }
    }
}
