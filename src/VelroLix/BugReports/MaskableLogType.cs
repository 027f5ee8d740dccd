using System;

namespace VelroLix.BugReports
{
    /// <summary>
    /// Unity's log types as flags, so BugReport's inspector mask can pick the ones that open the report.
    /// </summary>
    [Flags]
    public enum MaskableLogType
    {
        None = 0,
        Error = 1,
        Assert = 2,
        Warning = 4,
        Log = 8,
        Exception = 16,
    }
}
