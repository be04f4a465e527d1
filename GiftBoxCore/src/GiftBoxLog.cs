/*
 * Static logger that sends each message to native trace exports in GiftBoxServiceAgent.dll. When
 * file_output_mode is set, it also appends a timestamped line to a log file. Write formats the
 * message, chooses the critical or normal trace export by level, and does both outputs under one
 * lock so lines from different threads do not interleave. No exception reaches the caller.
 */
namespace GiftBox.Core
{
	using System;
	using System.IO;
	using System.Text;
	using System.Diagnostics.Tracing;
	using System.Runtime.InteropServices;

	public static class GiftBoxLog
	{
		static object _thisLock = new object();

		public static Boolean enablelog = true;
		
		public static Boolean file_output_mode = false;
		public static String FilePath { get; set; }

		/// <summary>
		/// Messages are UTF-16 encoded; anything over 10 KB of bytes (about 5,120 characters) is
		/// dropped without notice. The pinned buffer is freed even if the native call throws.
		/// </summary>
		public static void TraceOut(String msg)
		{
			try
			{
				byte[] buf = Encoding.Unicode.GetBytes(msg);
				if (buf.Length > 10*1024)
					return;
				var handle = GCHandle.Alloc(buf, GCHandleType.Pinned);
				try
				{
					IntPtr rpc_buf = handle.AddrOfPinnedObject();
					TraceOutput(buf.Length, rpc_buf);
				}
				finally
				{
					handle.Free();
				}
			}
			catch
			{
			}
		}
		
		public static void TraceOutCritical(String msg)
		{
			try
			{
				byte[] buf = Encoding.Unicode.GetBytes(msg);
				if (buf.Length > 10*1024)
					return;
				var handle = GCHandle.Alloc(buf, GCHandleType.Pinned);
				try
				{
					IntPtr rpc_buf = handle.AddrOfPinnedObject();
					TraceOutputCritical(buf.Length, rpc_buf);
				}
				finally
				{
					handle.Free();
				}
			}
			catch
			{
			}
		}

		static GiftBoxLog()
		{
		}

		#region Writer
		[DllImport("GiftBoxServiceAgent.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TraceOutput")]
		static extern void TraceOutput(Int32 len, IntPtr ptr);
		
		[DllImport("GiftBoxServiceAgent.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "TraceOutputCritical")]
		static extern void TraceOutputCritical(Int32 len, IntPtr ptr);

		


		/// <summary>
		/// This overload uses level 1, which routes every message to the critical trace.
		/// </summary>
		public static void Write(string format, params object[] arg)
		{
			Write(1, String.Format(format, arg));
		}

		public static void Write(int level, string format, params object[] arg)
		{
			Write(level, String.Format(format, arg));
		}

		public static void Write(int level, string message)
		{
			if (enablelog)
			{
				try
				{
					string filepath = "";
					string text = "";
					string logContext = "";

					if (file_output_mode)
					{
						if (String.IsNullOrEmpty(FilePath))
						{
							FilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
						}

						// Plain string concatenation rather than Path.Combine, so any separator
						// has to be part of the two path strings.
						filepath = FilePath + GiftBoxCore.CoreCommonDataPath + "BriveriaSoftwareManager.log";
						FileInfo info = new FileInfo(filepath);
						if (!info.Directory.Exists)
						{
							info.Directory.Create();
						}

						logContext = String.Format("{0:yyyy/MM/dd HH:mm:ss.fff} {1}", DateTime.Now, message) + Environment.NewLine;
					}
					text = String.Format("{0}", message);

					lock (_thisLock)
					{
						if (file_output_mode)
						{
							File.AppendAllText(filepath, logContext, Encoding.UTF8);
						}

						if (level == 1)
						{
							TraceOutCritical(text);
						}
						else
						{
							TraceOut(text);
						}
					}
				}
				catch (Exception ex)
				{
					System.Diagnostics.Trace.WriteLine(ex.Message);
				}
			}
		}
		#endregion Writer
	}
}
