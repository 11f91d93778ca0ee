// Stand-in for the host's utility library (AutoMate.Utilities.v11): the product edition and its
// help. The host opens help topics in a browser; this stand-in writes the topic to the trace.
using System.Diagnostics;

namespace AutoMate.Utilities.v11
{
    /// <summary>
    /// The help topics that the trigger's editor opens.
    /// </summary>
    public enum HelpTopics
    {
        TriggerEdit_EmailTrigger,
        EmailEditFilter
    }

    /// <summary>
    /// Tells which edition of the host is running.
    /// </summary>
    public static class InfoManager
    {
        /// <summary>
        /// True when the host is the BPA edition. The host sets it at start.
        /// </summary>
        public static bool IsBPA { get; set; }
    }

    public static class HelpManager
    {
        /// <summary>
        /// Opens the help topic; here it is written to the trace.
        /// </summary>
        public static void OpenTopic(HelpTopics topic)
        {
            Trace.WriteLine("Help topic: " + topic);
        }
    }
}
