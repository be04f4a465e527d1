using System;

namespace GiftBox.Core.GeoIPDBData {
    /// <summary>
    /// The reply of the language-code service, read by IP2LanguageHelper.
    /// </summary>
    internal class GeoIPDBData2 {
        public String language_code;
    }

    /// <summary>
    /// The reply of the V2 language-code service, read by IP2LanguageHelper.
    /// </summary>
    internal class GeoIPDBData2V2 {
        public String location_code;
    }
}
