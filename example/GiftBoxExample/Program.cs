/*
 * Runs each library feature once from the command line: file logging into a temp folder, the
 * network check, the language lookup for the region, the date-window check, a protobuf round trip
 * of a country filter, and a line count for each log file written.
 */
namespace GiftBoxExample
{
    using System;
    using System.IO;
    using ProtoBuf;

    using GiftBox.Backend.ProtoBufSerializer;
    using GiftBox.Core;
    using GiftBox.Core.CompareDate;
    using GiftBox.Core.GeoIPDBData;

    /// <summary>
    /// A host program's use of the libraries: GiftBoxExample.exe [region] [effective date] [expire date]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            string region = args.Length > 0 ? args[0] : "TW";
            // Missing dates default to today and to seven days later, both written as yyyy-MM-dd,
            // the form DifferenceDateTime is given in the tests too.
            string effective = args.Length > 1 ? args[1] : DateTime.Today.ToString("yyyy-MM-dd");
            string expire = args.Length > 2 ? args[2] : DateTime.Today.AddDays(7).ToString("yyyy-MM-dd");

            GiftBoxLog.file_output_mode = true;
            GiftBoxLog.FilePath = Path.Combine(Path.GetTempPath(), "GiftBoxExample");
            GiftBoxLog.Write(2, "example started, region " + region);

            Console.WriteLine("IsConnected: " + NetworkUtils.IsConnected);
            // .Result blocks this thread until the lookup ends; a console program has no
            // synchronization context, so the lookup's continuations can run on pool threads in
            // the meantime.
            Console.WriteLine("GetLanguage(" + region + "): " + IP2LanguageHelper.Instance.GetLanguage(region).Result);

            using (var window = new DifferenceDateTime(effective, expire))
            {
                Console.WriteLine("NeedRemoveAppFromListByDateTime(" + effective + ", " + expire + "): " + window.NeedRemoveAppFromListByDateTime());
            }

            var filter = new country();
            filter.include.Add("TW");
            filter.include.Add("JP");
            filter.exclude.Add("CN");
            var stream = new MemoryStream();
            Serializer.Serialize(stream, filter);
            // Rewinds the stream so Deserialize reads from the first byte Serialize wrote.
            stream.Position = 0;
            var read = Serializer.Deserialize<country>(stream);
            Console.WriteLine("country (" + stream.Length + " bytes): include " + String.Join(",", read.include) + ", exclude " + String.Join(",", read.exclude) + ", myFormatVer " + read.myFormatVer);

            // Subfolders are searched because the log file is written inside a GiftBox folder
            // under FilePath, not in FilePath itself.
            foreach (string log in Directory.GetFiles(GiftBoxLog.FilePath, "*.log", SearchOption.AllDirectories))
            {
                Console.WriteLine("log file " + log + ": " + File.ReadAllLines(log).Length + " lines");
            }
        }
    }
}
