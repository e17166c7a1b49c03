using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace Uploader
{
    public interface IUploadOperation
    {
        /// <summary>
        /// Encode parameters and send request.
        /// </summary>
        /// <param name="address">The url supplied by server.</param>
        /// <param name="parameters">The parameters containing upload data.</param>
        Dictionary<string, object> SendAndReceive(string address, string parameters, string uploadToken = null);
    }

    public class UploadClient : IDisposable
    {
        private const string s_feedBaseUrl = "https://{0}/feeds/api";
        private const int max_retry_times = 3;

        private readonly string siteBaseUrl;
        private readonly IUploadOperation uploadOperation;

        #region Construct
        /// <summary>
        /// Construct an object to wrap general interface to upload CEIP data to CXP site.
        /// </summary>
        /// <param name="uploadSite">The request url.</param>
        public UploadClient(string uploadSite)
            : this(uploadSite, new HttpUploadOperation())
        { }

        /// <summary>
        /// Construct an object to wrap general interface to upload CEIP data to CXP site. Test only.
        /// </summary>
        /// <param name="uploadSite">The request url.</param>
        /// <param name="uploadOperation">Concrete implementation upload operation.</param>
        public UploadClient(string uploadSite, IUploadOperation uploadOperation)
        {
            this.siteBaseUrl = string.Format(CultureInfo.InvariantCulture, s_feedBaseUrl, uploadSite);
            this.uploadOperation = uploadOperation;
        }
        #endregion

        #region APIs
        /// <summary>
        /// Post tuple to server site.
        /// </summary>
        /// <param name="parameters">The tuple need to send.</param>
        public int DoUploadTuple(string parameters)
        {
            StringBuilder urlBuilder = new StringBuilder(this.siteBaseUrl);
            urlBuilder.Append("/tuple/");
            string traceOutput;

            var response = new Dictionary<string, object>();
            int retry;
            for (retry = 0; retry < max_retry_times; ++retry)
            {
                int sendFailure = 0;
                try
                {
                    // Only exceptions count as send failures and trigger a retry; an empty or
                    // error response breaks out of the loop at once.
                    response = this.uploadOperation.SendAndReceive(urlBuilder.ToString(), parameters, GetProductKey());
                }
                catch (Exception e)
                {
                    traceOutput = string.Format("[UpmCeipSender]failed to send tuple data to {0} with exception {1}.", urlBuilder.ToString(), e.ToString());
                    Trace.WriteLine(traceOutput);
                    sendFailure = 1;
                }

                if (sendFailure == 0)
                    break;
                if (retry < max_retry_times - 1)
                {
                    traceOutput = string.Format("[UpmCeipSender]failed to send tuple data to {0}, retry again.", urlBuilder.ToString());
                    Trace.WriteLine(traceOutput);
                }
                else
                {
                    traceOutput = string.Format("[UpmCeipSender]failed to send tuple data to {0}, abort upload", urlBuilder.ToString());
                    Trace.WriteLine(traceOutput);
                }
            }

            // After three thrown attempts retry equals max_retry_times; otherwise a response
            // without "id" still counts as failure. Returns 1 on failure and 0 on success.
            if (retry == max_retry_times || !response.ContainsKey("id"))
                return 1;

            // We need to know that the upload is successful and writes an event to log (which will be uploaded
            // the next time the UPM code executes).
            traceOutput = string.Format("[UpmCeipSender]Uploaded success with upload id: {0}", response["id"]);
            Trace.WriteLine(traceOutput);
            return 0;
        }

        public string GetProductKey()
        {
            // This placeholder value is sent as the Authorization key on every upload.
            return "YOUR_PRODUCT_KEY";
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            // No resources are held, so disposal only suppresses finalization.
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Properties
        public string UploadSite
        {
            get { return this.siteBaseUrl; }
        }

        #endregion
    }
}
