/*
 * Named EventSource whose WriteLog emits a message, with null sent as an empty string.
 */
namespace GiftBox.Core
{
    using System.Diagnostics.Tracing;

    internal class ETWLog : EventSource
    {
        public ETWLog(string name)
            : base(name) { }

		public void WriteLog(string msg)
		{
			Write(msg ?? "");
		}
    }
}
