namespace GiftBox.Core
{
    using System;
    using System.Configuration;

    /// <summary>
    /// Server addresses and credentials, read from the host program's config file (appSettings).
    /// </summary>
    internal static class Constants
    {
        public static String GetAPI_WebAPIQueryLanguageCode3()
        {
            return ConfigurationManager.AppSettings["WebAPIQueryLanguageCode3"];
        }

        /// <summary>
        /// The "user:password" text of the Basic authorization header.
        /// </summary>
        public static String GetAPI_WebBaCode()
        {
            return ConfigurationManager.AppSettings["WebBaCode"];
        }
    }
}
