/*
 * Reads a fixed INI file of installable items into LocalPackage objects, once, in the constructor,
 * and then answers lookups by name or by numeric app id. Sections Item_1 up to Item_Quantity are
 * read with GetPrivateProfileString. A section with no title or no install command, or whose
 * install file is absent under the repository folder, goes to bad_item_list instead of the list.
 * State records how far loading got.
 */
namespace GiftBox.Core
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Text;
    using System.Runtime.InteropServices;

    using GiftBox.Common;

    internal class LocalPackageManager
    {
        #region Property
        /// <summary>
        /// Keeps the enum's default value when Item_Quantity is absent or empty, because neither
        /// the error branches nor ReadyStage are reached in that case.
        /// </summary>
        LocalPackageManagerState State;
        List<LocalPackage> localpackage_list = new List<LocalPackage>();
        /// <summary>
        /// Section names such as "Item_3" of the entries that were skipped while loading.
        /// </summary>
        private List<string> bad_item_list = new List<string>();

        static readonly string FileRepoPath = @"C:\eSupport\eDriver";
        static readonly string IniFilePath = @"C:\eSupport\eDriver\LIB\InstallAll.ini";

        [DllImport( "kernel32", CharSet = CharSet.Unicode )]
        private static extern int GetPrivateProfileString(String Section, String Key, String Default, StringBuilder RetVal, int Size, String FilePath);
        #endregion Property

        #region public
        public LocalPackageManager()
        {
            if( !File.Exists( IniFilePath ) )
            {
                State = LocalPackageManagerState.BadIniFile;
                return;
            }

            // One 255-character buffer is reused for every read. The return value, the number of
            // characters copied, decides whether a key had a value, so an empty value counts as
            // missing.
            StringBuilder buf = new StringBuilder(255);
            int quantity = 0;
            if( GetPrivateProfileString( "Items", "Item_Quantity", "", buf, 255, IniFilePath ) > 0 )
            {
                if( !int.TryParse( buf.ToString(), out quantity ) )
                {
                    State = LocalPackageManagerState.BadQuantity;
                    return;
                }

                // A quantity of 3 reads Item_1, Item_2 and Item_3; zero or a negative number reads
                // none but still reaches ReadyStage.
                for( int i = 1; i <= quantity; i++ )
                {
                    string section = "Item_" + i.ToString();
                    String name = String.Empty;
                    if( GetPrivateProfileString( section, "Title_ENG", "", buf, 255, IniFilePath ) > 0 )
                    {
                        name = buf.ToString();
                    }
                    else
                    {
                        this.bad_item_list.Add( section );
                        continue;
                    }

                    String silent_install_cmd, install_file, install_argument;
                    if( GetPrivateProfileString( section, "Slient_Install_Cmd", "", buf, 255, IniFilePath ) > 0 )
                    {
                        String[] sperator = { "%%" };
						silent_install_cmd = buf.ToString();
						// Splits on "%%" and drops empty pieces: "\Setup\a.exe%%/s%%" gives file
						// "\Setup\a.exe" and argument "/s". Any pieces after the second are
						// ignored.
						String[] argv = silent_install_cmd.Split( sperator, StringSplitOptions.RemoveEmptyEntries );
                        if( argv.Length >= 1 )
                        {
                            install_file = argv[0];
                            // Joined to FileRepoPath by plain concatenation, so install_file needs
                            // its own leading backslash to resolve inside the repository.
                            if( !File.Exists( FileRepoPath + install_file ) )
                            {
                                this.bad_item_list.Add( section );
                                continue;
                            }
                            else
                            {
                                if( argv.Length >= 2 )
                                {
                                    install_argument = argv[1];
                                }
                                else
                                {
                                    install_argument = String.Empty;
                                }
                            }
                        }
                        else
                        {
                            // A command made only of "%%" separators splits to nothing; the item
                            // is still kept, with an empty file and argument.
                            install_file = String.Empty;
                            install_argument = String.Empty;
                        }
                    }
                    else
                    {
                        this.bad_item_list.Add( section );
                        continue;
                    }

                    String appid;
                    // APP_ID and Execute_Path are optional and default to empty strings.
                    if( GetPrivateProfileString( section, "APP_ID", "", buf, 255, IniFilePath ) > 0 )
                    {
                        appid = buf.ToString();
                    }
                    else
                    {
                        appid = String.Empty;
                    }

                    String execute_path;
                    if( GetPrivateProfileString( section, "Execute_Path", "", buf, 255, IniFilePath ) > 0 )
                    {
                        execute_path = buf.ToString();
                    }
                    else
                    {
                        execute_path = String.Empty;
                    }
                    LocalPackage package = new LocalPackage( name, silent_install_cmd, install_file, install_argument, appid, execute_path );
                    localpackage_list.Add( package );
                }

                State = LocalPackageManagerState.ReadyStage;
            }
        }

        public static string GetFileRepoPath()
        {
            return FileRepoPath;
        }

        public ReadOnlyCollection<LocalPackage> GetList()
        {
            // Wraps the list without copying it; the list only changes during the constructor.
            return new ReadOnlyCollection<LocalPackage>( this.localpackage_list );
        }

        public LocalPackage SearchLocalPackage( String name )
        {
            foreach( var app in localpackage_list )
            {
                // Exact, case-sensitive match; when titles repeat, the first one loaded wins.
                if( app.name == name )
                {
                    return app;
                }
            }

            return null;
        }

        /// <summary>
        /// Compares numerically, so an APP_ID of "007" matches id 7; entries whose id is empty or
        /// not a number are skipped.
        /// </summary>
        public LocalPackage SearchLocalPackage(int id)
        {
            foreach ( var app in localpackage_list )
            {
				Int32 app_id;
                if( (app.appid != String.Empty) && Int32.TryParse( app.appid, out app_id ) && app_id == id )
                {
                    return app;
                }
            }

            return null;
        }

        public LocalPackageManagerState GetState()
        {
            return State;
        }
        #endregion public
    }
}
