/*
 * Points GIFTBOX_AGENT_STATE at a temp file of agent lines, then checks that AcpiWmiManager reads
 * device status and device presence from that file and appends its requests to it, and that
 * AluIndexVerify rejects both an index file and a signature.
 */
namespace GiftBox.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using Xunit;

    using GiftBox.Core;

    public class ServiceAgentTests
    {
        static string NewAgentState(params string[] lines)
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, lines);
            Environment.SetEnvironmentVariable("GIFTBOX_AGENT_STATE", file);
            return file;
        }

        [Fact]
        public void DeviceStatusAndPresenceComeFromTheAgent()
        {
            // A status line gives an id and a value: id 5 is expected to give true with 7, id 8
            // with value 0 to give false, and id 6, which has no line, to give false.
            NewAgentState("status 5 7", "status 8 0", @"device ACPI\ATK4002");
            UInt32 result = 0;

            Assert.True(AcpiWmiManager.Instance.GetNBDeviceStatus(5, ref result));
            Assert.Equal(7u, result);
            Assert.False(AcpiWmiManager.Instance.GetNBDeviceStatus(8, ref result));
            Assert.False(AcpiWmiManager.Instance.GetNBDeviceStatus(6, ref result));

            Assert.True(AcpiWmiManager.Instance.CheckDeviceIsExist(@"ACPI\ATK4002"));
            Assert.False(AcpiWmiManager.Instance.CheckDeviceIsExist(@"ACPI\ATK4003"));
        }

        [Fact]
        public void AgentRequestSendsItsBytes()
        {
            string file = NewAgentState();
            UInt32 result;

            Assert.True(AcpiWmiManager.Instance.AgentRequest(3, new byte[] { 0x01, 0xAB, 0xFF }, out result));
            // The request is expected as the last line: its id, then its bytes as lowercase hex
            // with no separators.
            Assert.Equal("request 3 01abff", File.ReadAllLines(file).Last());
        }

        [Fact]
        public void VerificationTrustsNothing()
        {
            Assert.False(AluIndexVerify.IndexFileVerification("index.xml"));
            Assert.False(AluIndexVerify.SigVerification(new byte[] { 1 }, new byte[] { 2 }, 0));
        }
    }
}
