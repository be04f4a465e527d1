/*
 * Resolves a location code for the machine: first from a web API chosen by region, then from the
 * CN endpoint, then from the OS region settings. Both web methods share one static SemaphoreSlim
 * of count 1 and a cached last answer. A caller that finds the semaphore taken waits for it and
 * returns the cache instead of sending its own request. The authorised HttpClient is created once
 * in the constructor and reused, with its Basic authorization header rewritten before each
 * request.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Net.Http;
using GiftBox.Common;

namespace GiftBox.Core.GeoIPDBData {
    public class IP2LanguageHelper : SingletonBase<IP2LanguageHelper> {
        private static readonly String classname = "IP2LanguageHelper";
        private String _currentLangCode = String.Empty;
        /// <summary>
        /// Static, so every request path shares one gate; a count of 1 allows a single request at a
        /// time.
        /// </summary>
        private static SemaphoreSlim _langCodeRequestSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Last code returned by a completed request; waiting callers read it, and it stays empty
        /// until a request succeeds.
        /// </summary>
        private String _langCodeCache = String.Empty;
        private HttpClient public_httpclient = null;
        private HttpClient public_httpclient_with_authorization = null;

        private IP2LanguageHelper() {
            this.public_httpclient = new HttpClient();
            this.public_httpclient_with_authorization = new HttpClient();
        }

        public async Task<String> GetLanguage(String region = "") {
            _currentLangCode = await GetLanguageCodeFromWebAPIV2(region);
            // Empty, "-" and "TEST" count as no answer; the CN retry is skipped when
            // ServerRouter4AppDeals.IsChineseRegion reports true for region.
            if (String.IsNullOrEmpty(_currentLangCode) || _currentLangCode == "-" || _currentLangCode == "TEST") {
                if (!ServerRouter4AppDeals.IsChineseRegion(region)) {
                    _currentLangCode = await GetLanguageCodeFromWebAPIV2("CN");
                }
            }
            if (String.IsNullOrEmpty(_currentLangCode) || _currentLangCode == "-" || _currentLangCode == "TEST") {
                _currentLangCode = GetLanguageCodeFromOS();
            }
            return _currentLangCode;
        }

        private async Task<String> GetLanguageCodeFromWebAPI() {
            string lang = String.Empty;
            var url = Constants.GetAPI_WebAPIQueryLanguageCode3();
            var timeout = 50000;
            var acquired = false;
            try {
                // CurrentCount is only a snapshot, so a caller that sees 1 can still wait if
                // another caller takes the semaphore first; it then sends its own request.
                var cur = _langCodeRequestSemaphore.CurrentCount;
                GiftBoxCore.LogCriticalStatic(classname, string.Format("semaphore_count={0}", cur));
                if (cur <= 0) {
                    GiftBoxCore.LogCriticalStatic(classname, "Merge getting language code request!");
                    // Waits at most 50000 ms (50 s); on timeout acquired stays false, the cache is
                    // still returned, and finally releases nothing.
                    acquired = await _langCodeRequestSemaphore.WaitAsync(timeout);
                    lang = this._langCodeCache;
                } else {
                    GiftBoxCore.LogCriticalStatic(classname, "Try to get language code!");
                    acquired = await _langCodeRequestSemaphore.WaitAsync(timeout);
                    var httpclient = (this.public_httpclient_with_authorization != null) ? this.public_httpclient_with_authorization : new HttpClient();
                    // Set on the shared client's default headers, so it applies to every later
                    // request through that client.
                    httpclient.DefaultRequestHeaders.Authorization =
                        new System.Net.Http.Headers.AuthenticationHeaderValue("Basic",
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(Constants.GetAPI_WebBaCode())));

                    var response_dat = await httpclient.GetStringAsync(url);

                    GiftBoxCore.LogCriticalStatic(classname, "response = " + response_dat);
                    var data = JsonSerializer.DeserializeJSon<GeoIPDBData2>(response_dat);
                    lang = this._langCodeCache = data.language_code;
                }
            } catch (Exception ex) {
                // Any failure, such as a non-success HTTP status or a null deserialized result, is
                // logged and leaves lang empty on the request path.
                GiftBoxCore.LogCriticalStatic(classname, ex.Message);
            } finally {
                // Release runs on every path that acquired the semaphore, including the waiting path
                // and the exception path.
                if (acquired) {
                    _langCodeRequestSemaphore.Release();
                }
            }
            return lang;
        }

        private async Task<String> GetLanguageCodeFromWebAPIV2(String region = "") {
            String lang = String.Empty;
            var url = ServerRouter4AppDeals.GetAPI_WebAPIQueryLanguageCode3(region);
            var timeout = 50000;
            var acquired = false;
            try {
                var cur = _langCodeRequestSemaphore.CurrentCount;
                GiftBoxCore.LogCriticalStatic(classname, string.Format("semaphore_count={0}", cur));
                if (cur <= 0) {
                    GiftBoxCore.LogCriticalStatic(classname, "Merge getting language code request!");
                    acquired = await _langCodeRequestSemaphore.WaitAsync(timeout);
                    lang = this._langCodeCache;
                } else {
                    GiftBoxCore.LogCriticalStatic(classname, "Try to get language code!");
                    // On timeout the request is still sent without holding the semaphore, and
                    // acquired stays false, so finally releases nothing.
                    acquired = await _langCodeRequestSemaphore.WaitAsync(timeout);
                    var httpclient = (this.public_httpclient_with_authorization != null) ? this.public_httpclient_with_authorization : new HttpClient();
                    httpclient.DefaultRequestHeaders.Authorization =
                        new System.Net.Http.Headers.AuthenticationHeaderValue("Basic",
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(Constants.GetAPI_WebBaCode())));

                    var response_dat = await httpclient.GetStringAsync(url);

                    GiftBoxCore.LogCriticalStatic(classname, "response = " + response_dat);
                    // The V2 body is Base64 text, decoded to UTF-8 JSON before deserialising;
                    // location_code is both returned and cached. Invalid Base64 throws and is
                    // logged by the catch below.
                    var data = JsonSerializer.DeserializeJSon<GeoIPDBData2V2>(Encoding.UTF8.GetString(Convert.FromBase64String(response_dat)));
                    lang = this._langCodeCache = data.location_code;
                }
            } catch (Exception ex) {
                GiftBoxCore.LogCriticalStatic(classname, ex.Message);
            } finally {
                if (acquired) {
                    _langCodeRequestSemaphore.Release();
                }
            }
            return lang;
        }


        private String GetLanguageCodeFromOS() {
            // ISO 3166 two-letter region of the current OS settings, used when no web attempt gave
            // a usable code.
            return System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }
    }
}
