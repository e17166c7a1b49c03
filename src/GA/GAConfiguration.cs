/*
 * Holds the values that every hit shares: protocol version, tracking ID, client ID, collection URL
 * and an optional user ID. It hands the first three, plus the user ID when one is set, to each new
 * hit as a parameter dictionary.
 */
using System.Collections.Generic;

namespace GA
{
    public class GAConfiguration
    {
        public string Version { get; }
        public string TrackedId { get; }
        public string ClientId { get; }
        public string RequestURL { get; private set; }
        public string UserId { get; }

        /// <summary>
        /// This one dictionary is filled and returned on every call. A caller that changes the
        /// returned dictionary changes what later calls return.
        /// </summary>
        private Dictionary<GAParameter, object> paramsValues = new Dictionary<GAParameter, object>();

        public GAConfiguration(string version, string trackedId, string clientId, string requestedURL, string userId)
        {
            Version = version;
            TrackedId = trackedId;
            ClientId = clientId;
            RequestURL = requestedURL;
            UserId = userId;
        }

        public Dictionary<GAParameter, object> GetBasicGAParameterList()
        {
            paramsValues[GAParameter.v] = Version;
            paramsValues[GAParameter.tid] = TrackedId;
            paramsValues[GAParameter.cid] = ClientId;
            // The uid parameter is added only for a non-empty user ID. For example, "" leaves uid
            // out of every hit.
            if (!string.IsNullOrEmpty(UserId))
                paramsValues[GAParameter.uid] = UserId;

            return paramsValues;
        }
    }
}
