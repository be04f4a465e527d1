namespace GiftBox.Core
{
    using System;
    using System.Configuration;

    /// <summary>
    /// Picks the China server for a Chinese region and the global server otherwise.
    /// </summary>
    internal static class ServerRouter4AppDeals
    {
        public static bool IsChineseRegion(String region)
        {
            return region == "CN";
        }

        public static String GetAPI_WebAPIQueryLanguageCode3(String region)
        {
            return IsChineseRegion(region) ? ConfigurationManager.AppSettings["WebAPIQueryLanguageCode3CN"] : Constants.GetAPI_WebAPIQueryLanguageCode3();
        }
    }
}
