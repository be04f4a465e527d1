/*
 * Static wrappers over two verification exports of GiftBoxServiceAgent.dll: one checks an index
 * file given its path, the other checks a signature against a hash in a caller-chosen mode.
 * Lengths are taken from the arrays themselves, and any exception is logged and reported as false.
 */
namespace GiftBox.Core
{
    using System;
    using System.Runtime.InteropServices;

    using GiftBox.Common;

    internal class AluIndexVerify
    {
        static readonly string classname = "Core.AluIndexVerify";
        
        [DllImport("GiftBoxServiceAgent.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = "BRIVERIAIndexFileVerification")]
        private static extern Boolean BRIVERIAIndexFileVerification(
            [MarshalAs(UnmanagedType.LPWStr)]
            String index_file_path);

        [DllImport("GiftBoxServiceAgent.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, EntryPoint = "BRIVERIASigVerification")]
        private static extern Boolean BRIVERIASigVerification(
            [In]
            Byte[] sig,
            Int32 sig_len,
            [In]
            Byte[] hash,
            Int32 hash_len,
            Int32 mode);            

        public static Boolean IndexFileVerification(String filepath)
        {
			Boolean rc = false;
			try
			{
				rc = BRIVERIAIndexFileVerification(filepath);
				
			}
			catch (Exception ex)
			{
				SingletonBase<GiftBoxCore>.Instance.Log(classname, ex.Message);
			}
			return rc;
        }

        /// <summary>
        /// A null sig or hash throws on .Length inside the try, so it is logged and yields false
        /// without reaching native code.
        /// </summary>
        public static Boolean SigVerification(Byte[] sig, Byte[] hash, Int32 mode)
        {
			Boolean rc = false;
			try
			{
				rc = BRIVERIASigVerification(sig, sig.Length, hash, hash.Length, mode);
			}
			catch (Exception ex)
			{
				SingletonBase<GiftBoxCore>.Instance.Log(classname, ex.Message);
			}
            return rc;
        }
    }
}
