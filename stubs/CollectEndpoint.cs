// Stand-in for the Google Analytics collect endpoint.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Stubs
{
    /// <summary>
    /// Stand-in for the Google Analytics collect endpoint that GAController posts hits to. It
    /// parses each form body, refuses with 400 a hit that lacks v, tid, cid or t, answers 200
    /// otherwise, and keeps the hits that it accepted, in order.
    /// </summary>
    public class CollectEndpoint : LoopbackServer
    {
        private static readonly string[] requiredParameters = { "v", "tid", "cid", "t" };

        private readonly List<Dictionary<string, string>> hits = new List<Dictionary<string, string>>();

        public CollectEndpoint(int port = 0)
            : base($"http://127.0.0.1:{(port == 0 ? FreePort() : port)}/")
        {
        }

        /// <summary>
        /// The accepted hits, in the order they arrived.
        /// </summary>
        public List<Dictionary<string, string>> Hits
        {
            get
            {
                lock (hits)
                {
                    return hits.ToList();
                }
            }
        }

        protected override int Answer(HttpListenerRequest request, string body, out string reply)
        {
            reply = "";
            if (request.HttpMethod != "POST")
                return 405;

            Dictionary<string, string> hit = new Dictionary<string, string>();
            // ParameterURLPath starts with "&", so the first pair is empty and passed over.
            foreach (string pair in body.Split('&').Where(p => p.Length > 0))
            {
                string[] nameValue = pair.Split(new[] { '=' }, 2);
                hit[Uri.UnescapeDataString(nameValue[0])] = nameValue.Length > 1 ? Uri.UnescapeDataString(nameValue[1]) : "";
            }

            if (requiredParameters.Any(name => !hit.ContainsKey(name)))
                return 400;

            lock (hits)
            {
                hits.Add(hit);
            }
            return 200;
        }
    }
}
