// Stand-in for Enterprise Library Logging's static Logger (not served by any registry here):
// Write hands each entry to System.Diagnostics.Trace, so the listeners an application
// configures receive it.
using System.Diagnostics;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public static class Logger
    {
        public static void Write(LogEntry log)
        {
            Trace.WriteLine(string.Format("{0:O} {1} priority {2} [{3}] activity {4}: {5}",
                log.TimeStamp, log.Severity, log.Priority, string.Join(", ", log.Categories), log.ActivityId, log.Message));
            Trace.Flush();
        }
    }
}
