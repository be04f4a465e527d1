/*
 * Enumerations mirroring Windows Security Center values: provider health, product state, signature
 * status and provider kinds. AntivirusDetector fills AntivirusInfo.productstate and
 * signaturestatus from the parsed WMI productState digits, and asks for provider health by
 * WSC_SECURITY_PROVIDER.
 */
using System;

#pragma warning disable CS1591

namespace GiftBox.Core.Detector {
    [Flags]
    public enum WSC_SECURITY_PROVIDER_HEALTH {
        WSC_SECURITY_PROVIDER_HEALTH_GOOD = 0,
        WSC_SECURITY_PROVIDER_HEALTH_NOTMONITORED = 1,
        WSC_SECURITY_PROVIDER_HEALTH_POOR = 2,
        WSC_SECURITY_PROVIDER_HEALTH_SNOOZE = 3,
        WSC_SECURITY_PROVIDER_HEALTH_UNKNOWN = 4,    //default unk.
        WSC_SECURITY_PROVIDER_HEALTH_ERROR = 5
    }

    [Flags]
    public enum WSC_SECURITY_PRODUCT_STATE {
        WSC_SECURITY_PRODUCT_STATE_ON = 0,
        WSC_SECURITY_PRODUCT_STATE_OFF = 1,
        WSC_SECURITY_PRODUCT_STATE_SNOOZED = 2,
        WSC_SECURITY_PRODUCT_STATE_EXPIRED = 3,
        WSC_SECURITY_PRODUCT_STATE_UNKNOWN = 4
    }

    [Flags]
    public enum WSC_SECURITY_SIGNATURE_STATUS {
        /// <summary>
        /// OUT_OF_DATE is zero, so it is the value a WSC_SECURITY_SIGNATURE_STATUS field holds
        /// before anything is assigned.
        /// </summary>
        WSC_SECURITY_PRODUCT_OUT_OF_DATE = 0,
        WSC_SECURITY_PRODUCT_UP_TO_DATE = 1 << 0,
        WSC_SECURITY_PRODUCT_UNKNOWN = 1 << 1
    }

    /// <summary>
    /// Each provider kind is its own bit, so kinds can be combined with |.
    /// </summary>
    [Flags]
    public enum WSC_SECURITY_PROVIDER {
        WSC_SECURITY_PROVIDER_FIREWALL = 1 << 0,
        WSC_SECURITY_PROVIDER_AUTOUPDATE_SETTINGS = 1 << 1,
        WSC_SECURITY_PROVIDER_ANTIVIRUS = 1 << 2,
        WSC_SECURITY_PROVIDER_ANTISPYWARE = 1 << 3,
        WSC_SECURITY_PROVIDER_INTERNET_SETTINGS = 1 << 4,
        WSC_SECURITY_PROVIDER_USER_ACCOUNT_CONTROL = 1 << 5,
        WSC_SECURITY_PROVIDER_SERVICE = 1 << 6,
        WSC_SECURITY_PROVIDER_NONE = 0,
        /// <summary>
        /// ALL is the OR of the seven single-bit kinds, 1 through 64, which totals 127 (0x7F).
        /// </summary>
        WSC_SECURITY_PROVIDER_ALL =
                    WSC_SECURITY_PROVIDER_FIREWALL
                    | WSC_SECURITY_PROVIDER_AUTOUPDATE_SETTINGS
                    | WSC_SECURITY_PROVIDER_ANTIVIRUS
                    | WSC_SECURITY_PROVIDER_ANTISPYWARE
                    | WSC_SECURITY_PROVIDER_INTERNET_SETTINGS
                    | WSC_SECURITY_PROVIDER_USER_ACCOUNT_CONTROL
                    | WSC_SECURITY_PROVIDER_SERVICE
    }

}
