/*
 * Checks NetworkUtils.IsConnected and IsConnectedAsync against the interfaces listed in
 * /sys/class/net, so these tests need Linux.
 */
namespace GiftBox.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using Xunit;

    using GiftBox.Core;

    public class NetworkTests
    {
        // An interface other than loopback that is up (IFF_UP) and running (operstate up or unknown).
        static bool MachineHasLink()
        {
            return Directory.GetDirectories("/sys/class/net").Any(dir =>
            {
                int flags = Convert.ToInt32(File.ReadAllText(Path.Combine(dir, "flags")).Trim(), 16);
                string state = File.ReadAllText(Path.Combine(dir, "operstate")).Trim();
                // flags is hex text, where 0x1 is IFF_UP and 0x8 is IFF_LOOPBACK: 0x1003 counts as
                // up and not loopback, while 0x9 is left out as loopback.
                return (flags & 0x1) != 0 && (flags & 0x8) == 0 && (state == "up" || state == "unknown");
            });
        }

        [Fact]
        public void IsConnectedAgreesWithTheInterfaces()
        {
            bool expected = MachineHasLink();
            Assert.Equal(expected, NetworkUtils.IsConnected);
            Assert.Equal(expected, NetworkUtils.IsConnectedAsync.Result);
        }
    }
}
