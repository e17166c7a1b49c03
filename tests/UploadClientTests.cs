using System;
using System.Collections.Generic;
using Stubs;
using Uploader;
using Xunit;

namespace Tests
{
    public class UploadClientTests
    {
        /// <summary>
        /// Ignores its arguments. It counts each call and returns the delegate's answer, letting
        /// any exception the delegate throws pass out.
        /// </summary>
        private class ScriptedOperation : IUploadOperation
        {
            private readonly Func<Dictionary<string, object>> answer;

            public int Attempts { get; private set; }

            public ScriptedOperation(Func<Dictionary<string, object>> answer)
            {
                this.answer = answer;
            }

            public Dictionary<string, object> SendAndReceive(string address, string parameters, string uploadToken = null)
            {
                Attempts++;
                return answer();
            }
        }

        [Fact]
        public void DoUploadTuple_RetriesOnlyThrownSendsAndNeedsAnId()
        {
            ScriptedOperation throwing = new ScriptedOperation(() => { throw new InvalidOperationException(); });
            ScriptedOperation noId = new ScriptedOperation(() => new Dictionary<string, object>());
            ScriptedOperation withId = new ScriptedOperation(() => new Dictionary<string, object> { ["id"] = "tuple-1" });

            // A throwing send is tried three times and yields 1. An answer without "id" is not
            // retried and also yields 1. Only an answer with an id yields 0.
            Assert.Equal(1, new UploadClient("site", throwing).DoUploadTuple("{}"));
            Assert.Equal(3, throwing.Attempts);
            Assert.Equal(1, new UploadClient("site", noId).DoUploadTuple("{}"));
            Assert.Equal(1, noId.Attempts);
            Assert.Equal(0, new UploadClient("site", withId).DoUploadTuple("{}"));
        }

        [Fact]
        public void SendAndReceive_PostsTheTupleAndReturnsTheAnswer()
        {
            using (FeedSite site = new FeedSite($"http://127.0.0.1:{LoopbackServer.FreePort()}/"))
            {
                Dictionary<string, object> answer = new HttpUploadOperation().SendAndReceive(site.Prefix + "feeds/api/tuple/", "{\"setting\": \"1\"}", "key-1");

                Assert.Equal("tuple-1", answer["id"]);
                Assert.Equal(new[] { "{\"setting\": \"1\"}" }, site.Tuples);
                Assert.Contains("key-1", site.Authorizations[0]);
            }
        }

        [Fact]
        public void SendAndReceive_BadInputOrRefusalGivesAnEmptyResult()
        {
            using (FeedSite site = new FeedSite($"http://127.0.0.1:{LoopbackServer.FreePort()}/"))
            {
                HttpUploadOperation operation = new HttpUploadOperation();
                string address = site.Prefix + "feeds/api/tuple/";

                Assert.Empty(operation.SendAndReceive(address, "not json", "key-1"));
                Assert.Empty(operation.SendAndReceive(address, "{}", null));
                Assert.Empty(site.Tuples);
            }
        }
    }
}
