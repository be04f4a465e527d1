/*
 * Checks that GiftBoxLog in file mode appends to BriveriaSoftwareManager.log in the GiftBox folder
 * under FilePath, that the core's static critical log puts the module in parentheses before the
 * text, and that AntivirusDetector writes its init failure only while its logging is enabled.
 */
namespace GiftBox.Tests
{
    using System;
    using System.IO;
    using Xunit;

    using GiftBox.Core;
    using GiftBox.Core.Detector;

    public class LogTests
    {
        static string NewLogFile()
        {
            // Each test gets a new random folder, so lines from earlier tests never reach the file
            // it reads; GiftBoxLog's settings are static, so every test sets them again.
            GiftBoxLog.FilePath = Path.Combine(Path.GetTempPath(), "giftbox-log-" + Guid.NewGuid().ToString("N"));
            GiftBoxLog.file_output_mode = true;
            return GiftBoxLog.FilePath + GiftBoxCore.CoreCommonDataPath + "BriveriaSoftwareManager.log";
        }

        static string ReadLog(string file)
        {
            // A file that was never created reads as empty, so DoesNotContain passes when nothing
            // was logged.
            return File.Exists(file) ? File.ReadAllText(file) : String.Empty;
        }

        [Fact]
        public void FileModeAppendsToTheLogFile()
        {
            string file = NewLogFile();
            GiftBoxLog.Write(2, "first line");
            GiftBoxLog.Write(1, "second line");

            string text = ReadLog(file);
            Assert.Contains("first line", text);
            Assert.Contains("second line", text);
        }

        [Fact]
        public void CoreLogWritesModuleAndMessage()
        {
            string file = NewLogFile();
            GiftBoxCore.LogCriticalStatic("Module", "critical text");
            Assert.Contains("(Module), critical text", ReadLog(file));
        }

        [Fact]
        public void AntivirusDetectorLogsOnlyWhenEnabled()
        {
            string file = NewLogFile();
            AntivirusDetector.Instance.setEnableLog(false);
            AntivirusDetector.Instance.Init();
            Assert.DoesNotContain("Can't register callback event!", ReadLog(file));

            AntivirusDetector.Instance.setEnableLog(true);
            AntivirusDetector.Instance.Init();
            Assert.Contains("(Core.Detector), Can't register callback event!", ReadLog(file));
        }
    }
}
