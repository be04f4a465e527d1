/*
 * Starts StubServer on the port of the WebAPIQueryLanguageCode3 URL, using the WebBaCode
 * credential and the stub's accounts file, then checks sign-in, the region lookup and its
 * fallback, and that two lookups awaited on one thread both finish. Each test disposes its server,
 * so the port is free for the next test.
 */
namespace GiftBox.Tests
{
    using System;
    using System.Collections.Concurrent;
    using System.Configuration;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Xunit;

    using GiftBox.Core;
    using GiftBox.Core.GeoIPDBData;
    using GiftBoxStubServer;

    // The sign-in and region lookup stand-in, started at the address of this project's App.config.
    public class ServerTests
    {
        /// <summary>
        /// accounts.txt and ranges.txt are read from the folder that holds the stub's assembly.
        /// </summary>
        static readonly string StubFolder = Path.GetDirectoryName(typeof(StubServer).Assembly.Location);

        static StubServer Start(string rangesFile)
        {
            // The port comes from the same appSettings key that Constants reads, so the library's
            // lookup reaches this stub.
            var server = new StubServer(new Uri(ConfigurationManager.AppSettings["WebAPIQueryLanguageCode3"]).Port,
                ConfigurationManager.AppSettings["WebBaCode"], Path.Combine(StubFolder, "accounts.txt"), rangesFile);
            server.Start();
            return server;
        }

        [Fact]
        public void LoginGivesTheAccountsCustomerIdAndATicket()
        {
            using (Start(Path.Combine(StubFolder, "ranges.txt")))
            {
                string cus_id = "", ticket = "";
                Assert.True(new ASUSIDManager().Login("alice@example.com", "alice-password", ref cus_id, ref ticket));
                Assert.Equal("100001", cus_id);
                Assert.NotEmpty(ticket);

                cus_id = "";
                // cus_id is cleared first, so the check shows that a refused login leaves it
                // empty.
                Assert.False(new ASUSIDManager().Login("alice@example.com", "wrong", ref cus_id, ref ticket));
                Assert.Equal("", cus_id);
            }
        }

        [Fact]
        public void RegionComesFromTheRangesFileElseTheOS()
        {
            using (Start(Path.Combine(StubFolder, "ranges.txt")))
            {
                Assert.Equal("TW", IP2LanguageHelper.Instance.GetLanguage("TW").Result);
            }

            string noRange = Path.GetTempFileName();
            File.WriteAllText(noRange, "10.0.0.0 10.255.255.255 JP\n");
            using (Start(noRange))
            {
                Assert.Equal(RegionInfo.CurrentRegion.TwoLetterISORegionName, IP2LanguageHelper.Instance.GetLanguage("TW").Result);
            }
        }

        [Fact]
        public void TwoLookupsOnOneThreadBothFinishWithoutStalling()
        {
            using (Start(Path.Combine(StubFolder, "ranges.txt")))
            {
                string[] codes = null;
                var watch = Stopwatch.StartNew();
                // Both lookups start on this thread and their continuations are posted back to it;
                // the test fails if they block each other or take 20 seconds or more.
                new SingleThreadContext().Run(async () => codes = await Task.WhenAll(
                    IP2LanguageHelper.Instance.GetLanguage("TW"), IP2LanguageHelper.Instance.GetLanguage("TW")));

                Assert.Equal(new[] { "TW", "TW" }, codes);
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), watch.Elapsed.ToString());
            }
        }

        // Runs every continuation on the one thread that calls Run, as a window's message loop does.
        class SingleThreadContext : SynchronizationContext
        {
            readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Add(() => d(state));
            }

            /// <summary>
            /// Makes itself the current context, starts the work, runs posted actions on this
            /// thread until the queue is closed, and then restores the earlier context.
            /// </summary>
            public void Run(Func<Task> start)
            {
                var previous = Current;
                SetSynchronizationContext(this);
                // The completion runs on the thread pool, not through Post, because the loop that
                // would run it is the same loop waiting to be told to stop.
                start().ContinueWith(t => queue.CompleteAdding(), TaskScheduler.Default);
                foreach (var action in queue.GetConsumingEnumerable())
                {
                    action();
                }
                SetSynchronizationContext(previous);
            }
        }
    }
}
