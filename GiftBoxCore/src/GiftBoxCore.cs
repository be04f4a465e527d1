/*
 * A singleton that names the shared GiftBox data folder and passes log lines to GiftBoxLog with
 * the module in parentheses in front, at level 0 for Log and level 1 for the static
 * LogCriticalStatic.
 */
namespace GiftBox.Core
{
	using System;
	using System.IO;

	using GiftBox.Common;

	internal class GiftBoxCore : SingletonBase<GiftBoxCore>
	{
		#region Property
		public static readonly String CoreCommonDataPath2 = "GiftBox";
		/// <summary>
		/// With '/' as the separator this is "/GiftBox/", ready to append to a base folder, as
		/// LogTests does with GiftBoxLog.FilePath.
		/// </summary>
		public static readonly String CoreCommonDataPath = Path.DirectorySeparatorChar + CoreCommonDataPath2 + Path.DirectorySeparatorChar;
		#endregion Property

		private GiftBoxCore()
		{
		}

		#region Log
		public void Log(String module, String message)
		{
			GiftBoxLog.Write(0, "(" + module + "), " + message);
		}

		public static void LogCriticalStatic(String module, String message)
		{
			GiftBoxLog.Write(1, "(" + module + "), " + message);
		}
		#endregion Log
	}
}
