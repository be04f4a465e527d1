/*
 * Reports whether WinINet sees an internet connection, either directly or on a thread-pool task.
 */
namespace GiftBox.Core
{
	using System.Threading.Tasks;
	using System.Runtime.InteropServices;
	
	public static class NetworkUtils
	{
        #region Method
        [DllImport("wininet.dll")]
        public extern static bool InternetGetConnectedState(out int Description, int ReservedValue);
        #endregion Method

        /// <summary>
        /// Any exception from the native call, such as a missing wininet.dll, is reported as not
        /// connected. The connection-type flags returned in the out value are discarded.
        /// </summary>
        public static bool IsConnected
        {
            get
            {
                bool rc = false;
                try
                {
                    int i = 0;
                    rc = InternetGetConnectedState(out i, 0);
                }
                catch
                {
                    rc = false;
                }
                return rc;
            }
        }

        /// <summary>
        /// Each read of this property starts a new task rather than reusing an earlier result.
        /// </summary>
        public static Task<bool> IsConnectedAsync
        {
            get
            {
                return Task<bool>.Factory.StartNew(() =>
                {
                    return IsConnected;
                });
            }
        }
    }
}
