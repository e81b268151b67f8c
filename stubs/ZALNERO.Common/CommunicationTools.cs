// Stands in for the ZALNERO.Common.CommunicationTools library: the trace logger SpiritHardware
// switches on for each link.
namespace ZALNERO.Common.CommunicationTools
{
    using ZALNERO.Common.StandardCommunication.Tools;

    public static class LoggerManager
    {
        public static TraceLogger CreateTraceLogger(string name, CommunicationHelper helper)
        {
            return new TraceLogger(name, helper);
        }
    }

    /// <summary>
    /// The trace logger of one link. The instrument stand-in sends no trace output, so only the
    /// switch is kept.
    /// </summary>
    public class TraceLogger
    {
        public TraceLogger(string name, CommunicationHelper helper)
        {
            this.Name = name;
            this.Helper = helper;
        }

        public string Name { get; }

        public CommunicationHelper Helper { get; }

        public bool EnableLogging { get; set; }
    }
}
