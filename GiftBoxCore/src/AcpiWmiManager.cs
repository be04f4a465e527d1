/*
 * Holds one native RPC client from GiftBoxServiceAgent.dll for the whole process, reached through
 * the singleton base. The constructor obtains the client handle once and the finalizer closes it.
 * Each query method first checks that the handle is non-zero, then calls the matching native
 * export. Native failures and managed exceptions are logged through GiftBoxCore and become a false
 * return, so callers see only a boolean plus any out value.
 */
namespace GiftBox.Core
{
    using System;
    using System.Runtime.InteropServices;

    using GiftBox.Common;

    internal class AcpiWmiManager : SingletonBase<AcpiWmiManager>
    {
        static readonly string classname = "Core.AcpiWmiManager";

		[DllImport("GiftBoxServiceAgent.dll", EntryPoint = "InitializeFunc", CallingConvention = CallingConvention.Cdecl)]
		public static extern IntPtr InitializeFunc();
				
		[DllImport("GiftBoxServiceAgent.dll", EntryPoint = "CloseRpcFunc", CallingConvention = CallingConvention.Cdecl)]
		private static extern Int64 CloseRpcFunc(IntPtr ptr);

		[DllImport("GiftBoxServiceAgent.dll", EntryPoint = "RpcGetNBDeviceStatusFunc", CallingConvention = CallingConvention.Cdecl)]
		internal static extern Boolean RpcGetNBDeviceStatusFunc(IntPtr client, UInt32 dwID, ref UInt32 dwResult, ref Boolean result);
	
		[DllImport("GiftBoxServiceAgent.dll", EntryPoint = "RpcDeviceIdExistFunc", CallingConvention = CallingConvention.Cdecl)]
		internal static extern Boolean RpcDeviceIdExistFunc(
				IntPtr client,
				[MarshalAs(UnmanagedType.LPWStr)]
				string deviceID,
				ref Boolean result);
		
		[DllImport("GiftBoxServiceAgent.dll", EntryPoint = "RpcAgentRequestFunc", CallingConvention = CallingConvention.Cdecl)]
		internal static extern Boolean RpcAgentRequestFunc(
				IntPtr ptr,
				int cmd,
				Int32 len,
				IntPtr buf,
				ref UInt32 result);

		/// <summary>
		/// Zero means InitializeFunc returned no client or the finalizer has already closed it;
		/// every method then skips the native call and returns false.
		/// </summary>
		private IntPtr RpcClient = IntPtr.Zero;
        
        public AcpiWmiManager()
		{
			RpcClient = InitializeFunc();
        }        
		
        /// <summary>
        /// True only when the native call succeeds and its flag also reports true. The native value
        /// is passed back in result, which is reset to 0 first so it has a defined value even when
        /// the client is missing.
        /// </summary>
        public bool GetNBDeviceStatus(UInt32 arg, ref UInt32 result)
        {
            Boolean status = false;
            Boolean rt = false;
            result = 0;

            try
            {
				if( RpcClient != IntPtr.Zero )
				{
					if (RpcGetNBDeviceStatusFunc(RpcClient, arg, ref result, ref rt))
					{
						status = rt;
						if (status == false)
						{
							//case 1. status = true. result = false
							SingletonBase<GiftBoxCore>.Instance.Log(classname, "WmiStatus=true, result=false");
						}
					}
					else
					{
						//case 2. status = false.
						SingletonBase<GiftBoxCore>.Instance.Log(classname, "WmiStatus=false, result=false");
					}
				}
				else
				{
					//case 3. status = false.
					SingletonBase<GiftBoxCore>.Instance.Log(classname, "WmiStatus=false");
				}
            }
            catch (Exception ex)
            {
                SingletonBase<GiftBoxCore>.Instance.Log(classname, ex.Message);
            }

            return status;
        }
		
		/// <summary>
		/// Folds both native outcomes into one boolean: false if the RPC fails, and also false if
		/// it succeeds but reports the device absent.
		/// </summary>
		public bool CheckDeviceIsExist(string deviceID)
        {
            Boolean status = false;
			Boolean bHaveDevice = false;

			try
			{
				if( RpcClient != IntPtr.Zero )
				{
					status = RpcDeviceIdExistFunc(RpcClient, deviceID, ref bHaveDevice);
					if(status)
						status = bHaveDevice;
				}
			}
			catch (Exception ex)
            {
                SingletonBase<GiftBoxCore>.Instance.Log(classname, ex.Message);
            }
			
			return status;
	    }
		
		public bool AgentRequest(int cmd, byte[] buf, out UInt32 result)
		{
			Boolean status = false;
			result = 0;

            try
            {
				if( RpcClient != IntPtr.Zero )
				{
					// The array is pinned so the garbage collector cannot move it while native
					// code reads through its address; the finally releases the pin even if the
					// native call throws.
					GCHandle pinBuf = GCHandle.Alloc(buf, GCHandleType.Pinned);
					IntPtr rpc_buf = IntPtr.Zero;
					
					try
					{
						rpc_buf = pinBuf.AddrOfPinnedObject();
						status = RpcAgentRequestFunc(RpcClient, cmd, buf.Length, rpc_buf, ref result);
					} 
					finally
					{
						rpc_buf = IntPtr.Zero;
						pinBuf.Free();
					}
				}
			}
			catch (Exception ex)
            {
                SingletonBase<GiftBoxCore>.Instance.Log(classname, ex.Message);
            }
			
			return status;	
		}

		/// <summary>
		/// Closes the native client when the singleton is collected; zeroing the field afterwards
		/// stops a second close on the same handle.
		/// </summary>
		~AcpiWmiManager()
		{
			if( RpcClient != IntPtr.Zero )
			{
				CloseRpcFunc(RpcClient);
				RpcClient = IntPtr.Zero;
			}
		}
	}
}
