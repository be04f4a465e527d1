/*
 * Reads the installed antivirus products from the Windows Security Center WMI namespace and keeps
 * them as AntivirusInfo entries, with product and signature states decoded from the raw
 * productState. The singleton is set up through Init, which wraps OnStateChange in a stdcall
 * delegate and passes it to RegisterForWscChange. OnStateChange refreshes the table through
 * UpdateAntivirusInformation. Log output reaches GiftBoxLog only after setEnableLog(true).
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Management;

namespace GiftBox.Core.Detector {
    /// <summary>
    /// One antivirus product as reported by WMI; state holds the raw productState, and the two enum
    /// fields hold the values decoded from it.
    /// </summary>
    public class AntivirusInfo {
        public string guid = string.Empty;
        public string displayname = string.Empty;
        public UInt32 state = 0;
        public WSC_SECURITY_PRODUCT_STATE productstate;
        public WSC_SECURITY_SIGNATURE_STATUS signaturestatus;
    }

    public class AntivirusDetector : GiftBox.Common.SingletonBase<AntivirusDetector> {

        /// <summary>
        /// Delegate shape for a native stdcall callback that takes and returns a 32-bit value;
        /// OnStateChange matches it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate UInt32 LPTHREAD_START_ROUTINE(UInt32 lpParam);


        private static readonly string classname = "Core.Detector";
        IntPtr regHandler = IntPtr.Zero;
        LPTHREAD_START_ROUTINE callback = null;
        /// <summary>
        /// Rebuilt from scratch on every UpdateAntivirusInformation call, so it reflects only the
        /// latest WMI query.
        /// </summary>
        List<AntivirusInfo> AntivirusInfoTable = new List<AntivirusInfo>();
        private bool enablelog = false;

        private AntivirusDetector() {
        }

        ~AntivirusDetector() {
            if (regHandler != IntPtr.Zero) {
                UnRegisterForWscChange();
            }
            if (callback != null) {
                callback = null;
            }
        }

        /// <summary>
        /// The delegate is kept in a field so it stays referenced after registration; if
        /// registration fails it is dropped and the failure is logged.
        /// </summary>
        public void Init() {
            callback = new LPTHREAD_START_ROUTINE(this.OnStateChange);
            if (false == RegisterForWscChange(callback)) {
                callback = null;
                Log(classname, "Can't register callback event!");
                return;
            }
        }

        public void setEnableLog(bool on) {
            this.enablelog = on;
        }

        private void UpdateAntivirusInformation() {

            // Queries the local machine's root\SecurityCenter2 namespace for every
            // AntiVirusProduct instance.
            ManagementScope scope = new ManagementScope("\\\\.\\ROOT\\SecurityCenter2");
            ObjectQuery objQuery = new ObjectQuery("SELECT * FROM AntiVirusProduct");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, objQuery);
            ManagementObjectCollection coll = searcher.Get();


            // Cleared before the loop, so an empty query result leaves an empty table.
            AntivirusInfoTable.Clear();
            foreach (ManagementObject virusChecker in coll) {

                AntivirusInfo info = new AntivirusInfo();
                info.guid = (string)virusChecker["instanceGUID"];//GUID
                info.displayname = (string)virusChecker["displayName"];//名稱
                info.state = (UInt32)virusChecker["productState"];//狀態

                // productState is rendered as upper-case hex padded to six digits; digits 3-4 give
                // the product state and digits 5-6 the signature status. For 0x61000 the string is
                // "061000", giving "10" (ON) and "00" (UP_TO_DATE).
                string result = info.state.ToString("X").PadLeft(6, '0');

                string wscproductstate = result.Substring(2, 2);
                string signaturestatus = result.Substring(4, 2);

                // Only the exact pairs listed match; any other pair, such as one containing a
                // letter digit, falls to UNKNOWN.
                switch (wscproductstate) {
                    case "00":
                        wscproductstate = "OFF";
                        info.productstate = WSC_SECURITY_PRODUCT_STATE.WSC_SECURITY_PRODUCT_STATE_OFF;
                        break;
                    case "01":
                        wscproductstate = "EXPIRED";
                        info.productstate = WSC_SECURITY_PRODUCT_STATE.WSC_SECURITY_PRODUCT_STATE_EXPIRED;
                        break;
                    case "10":
                        wscproductstate = "ON";
                        info.productstate = WSC_SECURITY_PRODUCT_STATE.WSC_SECURITY_PRODUCT_STATE_ON;
                        break;
                    case "11":
                        wscproductstate = "SNOOZED";
                        info.productstate = WSC_SECURITY_PRODUCT_STATE.WSC_SECURITY_PRODUCT_STATE_SNOOZED;
                        break;
                    default:
                        wscproductstate = "UNKNOWN";
                        info.productstate = WSC_SECURITY_PRODUCT_STATE.WSC_SECURITY_PRODUCT_STATE_UNKNOWN;
                        break;
                }
                // Only "00" and "01" are recognised for the signature digits; every other pair
                // maps to UNKNOWN.
                switch (signaturestatus) {
                    case "00":
                        signaturestatus = "UP_TO_DATE";
                        info.signaturestatus = WSC_SECURITY_SIGNATURE_STATUS.WSC_SECURITY_PRODUCT_UP_TO_DATE;
                        break;
                    case "01":
                        signaturestatus = "OUT_OF_DATE";
                        info.signaturestatus = WSC_SECURITY_SIGNATURE_STATUS.WSC_SECURITY_PRODUCT_OUT_OF_DATE;
                        break;
                    default:
                        signaturestatus = "UNKNOWN";
                        info.signaturestatus = WSC_SECURITY_SIGNATURE_STATUS.WSC_SECURITY_PRODUCT_UNKNOWN;
                        break;
                }


                AntivirusInfoTable.Add(info);
            }
        }


        private bool RegisterForWscChange(LPTHREAD_START_ROUTINE handler) {
            return false;
        }

        private bool UnRegisterForWscChange() {
            return false;
        }

        private WSC_SECURITY_PROVIDER_HEALTH GetSecurityProviderHealth(WSC_SECURITY_PROVIDER provider) {
            return WSC_SECURITY_PROVIDER_HEALTH.WSC_SECURITY_PROVIDER_HEALTH_UNKNOWN;
        }


        UInt32 OnStateChange(UInt32 lpParam) {
            WSC_SECURITY_PROVIDER_HEALTH status = this.GetSecurityProviderHealth(WSC_SECURITY_PROVIDER.WSC_SECURITY_PROVIDER_ANTIVIRUS);
            this.UpdateAntivirusInformation();
            if (this.AntivirusInfoTable.Count == 0) {
                return 0;
            }

            if ((this.AntivirusInfoTable.Count == 1) && (this.AntivirusInfoTable[0].displayname == "Windows Defender")) {
                return 0;
            }

            return 0;
        }


        /// <summary>
        /// CallerLineNumber fills in the caller's source line, so entries read "(module), message:
        /// line".
        /// </summary>
        private void Log(string module, string message, [CallerLineNumber] int lineNumber = 0) {
            if (enablelog)
                GiftBoxLog.Write("(" + module + "), " + message + ": " + lineNumber.ToString());
        }
    }
}
