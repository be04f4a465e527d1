/*
 * Plain record for one installable item read from the install INI. It holds a display name, the
 * raw silent-install command, the file and argument split out of that command, an app id kept as
 * text, and an execute path. Clone returns a new object holding the same field values.
 */
namespace GiftBox.Core
{
    using System;

    internal class LocalPackage
    {
        public String name;
        public String silent_install_cmd;
        public String install_file;
        public String install_argument;
        public String appid;
        public String execute_path;

        public LocalPackage( String obj_name, String obj_silent_install_cmd, String obj_install_file, String obj_install_argument, String obj_appid, String obj_execute_path )
        {
            name = obj_name;
            silent_install_cmd = obj_silent_install_cmd;
            install_file = obj_install_file;
            install_argument = obj_install_argument;
            appid = obj_appid;
            execute_path = obj_execute_path;
        }

        public LocalPackage Clone()
        {
            return new LocalPackage( name, 
                                     silent_install_cmd, 
                                     install_file, 
                                     install_argument, 
                                     appid, 
                                     execute_path );
        }
    }
}
