/*
 * Checks that a new country filter has empty include and exclude lists, and that a protobuf-net
 * round trip in memory keeps both lists in order along with myFormatVer.
 */
namespace GiftBox.Tests
{
    using System.IO;
    using ProtoBuf;
    using Xunit;

    using GiftBox.Backend.ProtoBufSerializer;

    public class CountryTests
    {
        [Fact]
        public void CountryFilterSurvivesProtobufRoundTrip()
        {
            var filter = new country();
            Assert.Empty(filter.include);
            Assert.Empty(filter.exclude);

            filter.include.Add("TW");
            filter.include.Add("JP");
            filter.exclude.Add("CN");
            filter.myFormatVer = 3;

            var stream = new MemoryStream();
            Serializer.Serialize(stream, filter);
            // Rewinds the stream so Deserialize starts at the first byte Serialize wrote.
            stream.Position = 0;
            var read = Serializer.Deserialize<country>(stream);

            Assert.Equal(new[] { "TW", "JP" }, read.include);
            Assert.Equal(new[] { "CN" }, read.exclude);
            Assert.Equal(3, read.myFormatVer);
        }
    }
}
