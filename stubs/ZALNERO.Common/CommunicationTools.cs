// Stands in for the ZALNERO.Common.CommunicationTools library: the trace logger SpiritHardware
// switches on for each link.
namespace ZALNERO.Common.CommunicationTools
{
    using ZALNERO.Common.StandardCommunication.Tools;

    public static class LoggerManager
    {
        public static TraceLogger CreateTraceLogger(string name, CommunicationHelper helper)
        {
            return new TraceLogger();
        }
    }

    /// <summary>
    /// The trace logger of one link. The instrument stand-in sends no trace output, so only the
    /// switch is kept.
    /// </summary>
    public class TraceLogger
    {
        public bool EnableLogging { get; set; }
    }
}
