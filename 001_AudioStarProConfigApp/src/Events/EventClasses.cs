using ConfigBase.Events;

namespace AudioStarProConfigApp.Events.EventClasses
{
    /// <summary>
    /// Published when a device operation starts; the message is added below the wait text.
    /// </summary>
    public class StartOperation
    {
        public StartOperation(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }

    /// <summary>
    /// Published when a device operation ends, with its result.
    /// </summary>
    public class StopOperation
    {
        public MessageEventArgs MessageEventArgs { get; set; }
    }

    /// <summary>
    /// Sent when the configuration has been replaced, so every page reloads it.
    /// </summary>
    public class ReloadConfigMessage
    {
        public bool ReloadReliability { get; set; }
    }

    /// <summary>
    /// Asks the main window to open the named window.
    /// </summary>
    public class ShowWindowMessage
    {
        public string WindowName { get; set; }

        public bool ShowAsDialog { get; set; }
    }
}
