// Stand-in for Enterprise Library Logging's LogEntry (not served by any registry here):
// only the members the shared library uses.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    public class LogEntry
    {
        public string Message { get; set; }
        public DateTime TimeStamp { get; set; }
        public int Priority { get; set; }
        public TraceEventType Severity { get; set; }
        public ICollection<string> Categories { get; set; } = new List<string>();
        public Guid ActivityId { get; set; }
    }
}
