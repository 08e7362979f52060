/*
 * Writes messages to the Windows Application event log. Each call creates, writes with and closes
 * its own EventLog, so calls share no state.
 */
using System.Collections.Generic;

namespace Common
{
    public static class EventLogWriter
    {
        private const string AppName = "FilterProDT. ";

        public static void WriteToELog(string header, string body)
        {
            System.Diagnostics.EventLog eventLog = new System.Diagnostics.EventLog();
            eventLog.Log = "Application";

            // Headers over 210 characters are cut to their first 160, e.g. 300 becomes 160, while
            // 200 stays whole.
            if (header.Length > 210)
            {
                header = header.Remove(160);
            }
            eventLog.Source = AppName;
            eventLog.WriteEntry(header + System.Environment.NewLine + body);
            eventLog.Close();
        }

        public static void WriteToELog(string header)
        {
            System.Diagnostics.EventLog eventLog = new System.Diagnostics.EventLog();
            eventLog.Log = "Application";

            if (header.Length > 210)
            {
                header = header.Remove(160);
            }
            // The source name includes the header, so each distinct header writes under its own
            // source.
            eventLog.Source = AppName + header;
            eventLog.WriteEntry(header);
            eventLog.Close();
        }
    }
}
