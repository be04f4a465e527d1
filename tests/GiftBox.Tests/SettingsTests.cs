/*
 * Checks that CommonConfigureManager keeps sections of string and XML values in Config.Common.dat
 * in the common application data GiftBox folder, encrypted on disk, and that values, deletions and
 * concurrent writes survive a fresh load. Each test uses a section named with a new Guid and
 * deletes it at the end, because every run shares the file.
 */
namespace GiftBox.Tests
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Xunit;

    using GiftBox.Core;

    public class SettingsTests
    {
        static readonly string ConfigFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), GiftBoxCore.CoreCommonDataPath2, "Config.Common.dat");

        // A manager that has not read the file yet, as after a restart.
        static CommonConfigureManager Restarted()
        {
            // The nonpublic constructor is called through reflection to get an instance apart from
            // the singleton, one that has to read the file anew.
            return (CommonConfigureManager)Activator.CreateInstance(typeof(CommonConfigureManager), true);
        }

        [Fact]
        public void SettingPersistsEncryptedAcrossLoads()
        {
            string section = "Test" + Guid.NewGuid().ToString("N");
            CommonConfigureManager.Instance.SetConfig(section, "Name", "plain value");

            Assert.DoesNotContain("plain value", File.ReadAllText(ConfigFile));
            Assert.Equal("plain value", Restarted().GetConfig(section, "Name"));
            // A key that was never set reads as an empty string, not null.
            Assert.Equal(String.Empty, Restarted().GetConfig(section, "Never"));

            CommonConfigureManager.Instance.DeleteConfig(section);
        }

        [Fact]
        public void SectionsAndKeysAreReadAndDeleted()
        {
            string section = "Test" + Guid.NewGuid().ToString("N");
            var settings = CommonConfigureManager.Instance;
            settings.SetConfig(section, "A", "1");
            settings.SetConfig(section, "B", "2");
            settings.SetConfigXml(section, "X", new XElement("Item", new XAttribute("id", "7")));

            var all = Restarted().GetConfig(section);
            Assert.Equal("1", all["A"]);
            Assert.Equal("2", all["B"]);
            Assert.Equal("7", (string)Restarted().GetConfigXml(section, "X").Attribute("id"));

            settings.DeleteConfig(section, "A");
            Assert.Equal(String.Empty, Restarted().GetConfig(section, "A"));
            Assert.Equal("2", Restarted().GetConfig(section, "B"));

            settings.DeleteConfig(section);
            // Once a whole section is deleted, GetConfig(section) returns an empty collection, not
            // null.
            Assert.Empty(Restarted().GetConfig(section));
        }

        [Fact]
        public void SettingsWrittenFromTwoThreadsAreAllKept()
        {
            string section = "Test" + Guid.NewGuid().ToString("N");
            var settings = CommonConfigureManager.Instance;
            // Forty SetConfig calls run at once on pool threads; all forty keys must reach the
            // file, so no write may drop another's.
            Parallel.For(0, 40, i => settings.SetConfig(section, "K" + i, i.ToString()));

            Assert.Equal(40, Restarted().GetConfig(section).Count);

            settings.DeleteConfig(section);
        }
    }
}
