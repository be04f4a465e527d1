/*
 * Builds a new folder holding an InstallAll.ini and empty installer files, makes it the current
 * folder while a LocalPackageManager is constructed, and then checks which ini items the manager
 * lists and finds, and which states it reports for an ini file that is missing or malformed.
 */
namespace GiftBox.Tests
{
    using System;
    using System.IO;
    using Xunit;

    using GiftBox.Core;

    // Under Mono the manager's Windows paths name files of that literal name in the current folder.
    public class LocalPackageManagerTests
    {
        const string IniFile = @"C:\eSupport\eDriver\LIB\InstallAll.ini";

        static LocalPackageManager ManagerIn(string ini, params string[] installFiles)
        {
            string folder = Path.Combine(Path.GetTempPath(), "giftbox-packages-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            if (ini != null)
            {
                File.WriteAllText(Path.Combine(folder, IniFile), ini);
            }
            foreach (string installFile in installFiles)
            {
                // Each installer file is named by the manager's repo path followed by the item's
                // command path, such as \one.exe.
                File.WriteAllText(Path.Combine(folder, LocalPackageManager.GetFileRepoPath() + installFile), "");
            }

            string previous = Directory.GetCurrentDirectory();
            // The constructor reads its files relative to the current folder, so it must run while
            // that folder is current; finally puts the earlier folder back even if construction
            // throws.
            Directory.SetCurrentDirectory(folder);
            try
            {
                return new LocalPackageManager();
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }
        }

        [Fact]
        public void GoodItemsAreListedAndFound()
        {
            // Items 1 and 2 have installer files, and item 2 uses lowercase section and key names
            // and spaces around '='; item 3 has no Title_ENG and reuses one.exe; item 4's file is
            // never written. Only 1 and 2 are expected in the list.
            string ini = "[Items]\nItem_Quantity=4\n"
                + "[Item_1]\nTitle_ENG=App One\nSlient_Install_Cmd=\\one.exe%%/S\nAPP_ID=101\n"
                + "[item_2]\ntitle_eng = App Two\nSlient_Install_Cmd=\\two.exe\nAPP_ID=102\nExecute_Path=C:\\Two\\two.exe\n"
                + "[Item_3]\nSlient_Install_Cmd=\\one.exe\nAPP_ID=103\n"
                + "[Item_4]\nTitle_ENG=Missing\nSlient_Install_Cmd=\\missing.exe\nAPP_ID=104\n";
            var manager = ManagerIn(ini, @"\one.exe", @"\two.exe");

            Assert.Equal(LocalPackageManagerState.ReadyStage, manager.GetState());
            Assert.Equal(2, manager.GetList().Count);
            Assert.Equal("101", manager.SearchLocalPackage("App One").appid);
            // The text after %% in Slient_Install_Cmd is expected as install_argument, so
            // "\one.exe%%/S" gives "/S".
            Assert.Equal("/S", manager.SearchLocalPackage("App One").install_argument);
            Assert.Equal(@"C:\Two\two.exe", manager.SearchLocalPackage(102).execute_path);
            Assert.Null(manager.SearchLocalPackage("Missing"));
            Assert.Null(manager.SearchLocalPackage(103));
        }

        [Fact]
        public void BadIniFilesAreReported()
        {
            Assert.Equal(LocalPackageManagerState.BadIniFile, ManagerIn(null).GetState());
            Assert.Equal(LocalPackageManagerState.BadQuantity, ManagerIn("[Items]\nItem_Quantity=many\n").GetState());
        }
    }
}
