// Stand-in for the feed site's tuple API.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    /// <summary>
    /// Stand-in for the feed site that UploadClient posts tuples to. On the prefix that its caller
    /// gives (http://127.0.0.1:PORT/ or https://localhost:PORT/) it answers POST .../feeds/api/tuple/:
    /// 401 without an Authorization header that starts with "PK", 400 when the body is not JSON,
    /// else it keeps the tuple and answers 200 with {"id": "..."}, a new id for each tuple.
    /// </summary>
    public class FeedSite : LoopbackServer
    {
        private readonly List<string> tuples = new List<string>();
        private readonly List<string> authorizations = new List<string>();

        public FeedSite(string prefix)
            : base(prefix)
        {
        }

        /// <summary>
        /// The bodies of the kept tuples, in order.
        /// </summary>
        public List<string> Tuples
        {
            get { lock (tuples) return tuples.ToList(); }
        }

        /// <summary>
        /// The Authorization header of each kept tuple, in the same order.
        /// </summary>
        public List<string> Authorizations
        {
            get { lock (tuples) return authorizations.ToList(); }
        }

        protected override int Answer(HttpListenerRequest request, string body, out string reply)
        {
            reply = "";
            if (request.HttpMethod != "POST" || !request.Url.AbsolutePath.EndsWith("/feeds/api/tuple/"))
                return 404;

            string authorization = request.Headers["Authorization"];
            if (authorization == null || !authorization.StartsWith("PK"))
                return 401;

            try
            {
                JToken.Parse(body);
            }
            catch (JsonReaderException)
            {
                return 400;
            }

            lock (tuples)
            {
                tuples.Add(body);
                authorizations.Add(authorization);
                reply = new JObject { ["id"] = "tuple-" + tuples.Count }.ToString();
            }
            return 200;
        }
    }
}
