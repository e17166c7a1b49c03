using System;
using System.Collections.Generic;
using System.Net;
using GA;
using GA.Hits;
using Stubs;
using Xunit;

namespace Tests
{
    public class GAControllerTests : IDisposable
    {
        private readonly CollectEndpoint endpoint = new CollectEndpoint();
        private readonly GAController controller;

        public GAControllerTests()
        {
            controller = new GAController("1", "UA-1", "client-1", endpoint.Prefix, "");
        }

        public void Dispose()
        {
            endpoint.Dispose();
        }

        /// <summary>
        /// Expected holds alternating name and value pairs. For example, ("t", "event", "v", "1")
        /// checks that hit["t"] is "event" and hit["v"] is "1". A name missing from the hit makes
        /// the indexer throw, so the test fails.
        /// </summary>
        private static void AssertHit(Dictionary<string, string> hit, params string[] expected)
        {
            for (int i = 0; i < expected.Length; i += 2)
            {
                Assert.Equal(expected[i + 1], hit[expected[i]]);
            }
        }

        [Fact]
        public void SendEventToGA_SendsTheEventHit()
        {
            // The assertion below shows how the arguments map: "OS" arrives as ec, "Version" as
            // ea, "7" as ev and "10 0" as el. The endpoint unescapes the body, so the space comes
            // back as sent.
            controller.SendEventToGA("OS", "Version", "7", "10 0");
            controller.SendEventToGA(new Dictionary<GAParameter, object> { [GAParameter.ec] = "UPMSettings", [GAParameter.ea] = "ServiceActive" });

            Assert.Equal(2, endpoint.Hits.Count);
            AssertHit(endpoint.Hits[0], "t", "event", "v", "1", "tid", "UA-1", "cid", "client-1", "ec", "OS", "ea", "Version", "el", "10 0", "ev", "7");
            AssertHit(endpoint.Hits[1], "t", "event", "ec", "UPMSettings", "ea", "ServiceActive");
            // The dictionary overload gave no label, so the test expects no el.
            Assert.False(endpoint.Hits[1].ContainsKey("el"));
        }

        [Fact]
        public void SendEventToGA_KeepsReservedCharactersAndLeavesOutANullValue()
        {
            // Each argument contains a character that separates a form body. The endpoint splits
            // on & and = before unescaping, so "R&D", "Size=Max" and "1+1" come back whole only if
            // they were escaped when sent.
            controller.SendEventToGA("R&D", "Size=Max", null, "1+1");

            AssertHit(endpoint.Hits[0], "t", "event", "ec", "R&D", "ea", "Size=Max", "el", "1+1");
            Assert.False(endpoint.Hits[0].ContainsKey("ev"));
        }

        [Fact]
        public void SendTransactionToGA_SendsTheTransactionHit()
        {
            // The assertion shows the argument order: ti, ta, tr, ts, tt, cu.
            controller.SendTransactionToGA("T-1", "Store", "12.5", "1", "2", "EUR");
            controller.SendTransactionToGA(new Dictionary<GAParameter, object> { [GAParameter.ti] = "T-2", [GAParameter.tr] = "3" });

            Assert.Equal(2, endpoint.Hits.Count);
            AssertHit(endpoint.Hits[0], "t", "transaction", "cid", "client-1", "ti", "T-1", "ta", "Store", "tr", "12.5", "ts", "1", "tt", "2", "cu", "EUR");
            AssertHit(endpoint.Hits[1], "t", "transaction", "ti", "T-2", "tr", "3");
        }

        [Fact]
        public void SendData_InvalidOrRefusedHitsReachTheCaller()
        {
            GAEvent noCategory = new GAEvent(controller.Config);
            noCategory.SetParameter(GAParameter.ea, "Version");
            // Without ec, the test expects SendData to throw ArgumentException.
            Assert.Throws<ArgumentException>(() => controller.SendData(noCategory));

            GAEvent noVersion = new GAEvent(controller.Config);
            noVersion.SetParameters(new Dictionary<GAParameter, object> { [GAParameter.ec] = "OS", [GAParameter.ea] = "Version" });
            // Without v, the endpoint answers 400, which the test expects to surface as a
            // WebException.
            noVersion.DeleteParametr(GAParameter.v);
            Assert.Throws<WebException>(() => controller.SendData(noVersion));

            // Neither hit was accepted, so the endpoint's list is still empty.
            Assert.Empty(endpoint.Hits);
        }
    }
}
