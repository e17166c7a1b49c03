using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Script.Serialization;

namespace Uploader
{
    public class HttpUploadOperation : IUploadOperation
    {
        private JavaScriptSerializer serializer;
        public HttpUploadOperation()
        {
            serializer = new JavaScriptSerializer();
            // Responses and payloads can exceed the default JSON length limit, so the cap is
            // lifted for both validating input and parsing replies.
            serializer.MaxJsonLength = Int32.MaxValue;

            // This replaces the process-wide callback, so every HTTPS request in the process is
            // checked by ValidateServerCertificate once an instance exists.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
        }

        #region IUploadOperation implementation
        public Dictionary<string, object> SendAndReceive(string address, string parameters, string pk)
        {
            Uri uploadUri = new Uri(address);
            // Let's use TLS1.1/TLS1.2 to talk to the server side so that we are secure
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            var request = (HttpWebRequest)WebRequest.Create(uploadUri);
            if (pk != null)
            {
                // The header value has two spaces between "PK" and the key, because one is added
                // after the scheme and another by the extra literal.
                request.Headers.Add("Authorization", "PK " + " " + pk);
            }
            request.Method = "POST";
            request.ContentType = "application/json";
            // Without this, the request waits for a 100-Continue reply before sending the body.
            request.ServicePoint.Expect100Continue = false;

            try
            {
                // we first try to deserialize the parameters
                // to see if we have a valid input data. If not, then
                // we no not proceed with this upload and log
                // the error to trace
                // serializer.MaxJsonLength is also set when initializing
                // the serializer object
                serializer.DeserializeObject(parameters);
            }
            catch (Exception e)
            {
                var str = String.Format("[UpmCeipSender]-SendAndReceive, failed with an exception [{0}].", e.ToString());
                Trace.WriteLine(str);
                // Input that is not valid JSON is never sent; the empty result has no "id", so the
                // caller counts it as a failed upload without retrying.
                return new Dictionary<string, object>();
            }

            var jsonBytes = Encoding.UTF8.GetBytes(parameters);
            // The length is taken in UTF-8 bytes, not characters, so multi-byte text still matches
            // the body written below.
            request.ContentLength = jsonBytes.Length;
            using (var requestStream = request.GetRequestStream())
            {
                requestStream.Write(jsonBytes, 0, jsonBytes.Length);
            }

            try
            {
                var webResponse = request.GetResponse() as HttpWebResponse;
                using (var sr = new StreamReader(webResponse.GetResponseStream()))
                {
                    var origStr = sr.ReadToEnd();
                    // A response whose top level is not a JSON object makes this cast throw, and
                    // that exception reaches the caller's retry loop.
                    return (Dictionary<string, object>)serializer.DeserializeObject(origStr);
                }
            }
            catch (WebException ex)
            {
                // If the response has a 400 error code, it is 
                // acceptable. This occurs when the data sent might contain
                // invalid characters (non-ASCII)
                if (ex.Status == WebExceptionStatus.ProtocolError)
                {
                    var response = ex.Response as HttpWebResponse;
                    if (response != null)
                    {
                        Trace.WriteLine("[UpmCeipSender]HTTP Status Code: " + (int)response.StatusCode);
                        response.Close();
                    }
                }
            }

            // HTTP error statuses land here and return an empty result, so they are logged but not
            // retried.
            return new Dictionary<string, object>();
        }
        #endregion

        #region Private methods
        private bool ValidateServerCertificate(
           object sender,
           X509Certificate certificate,
           X509Chain chain,
           SslPolicyErrors sslPolicyErrors)
        {
            // Every certificate check is traced, including ones that pass.
            var str = String.Format("[UpmCeipSender]-ValidateServerCertificate, enter sslPolicyErrors=[{0}].", sslPolicyErrors.ToString());
            Trace.WriteLine(str);
            // If there is no SslPolicyError, return true.
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;
            //else never validate
            return false;
        }

        #endregion
    }
}
