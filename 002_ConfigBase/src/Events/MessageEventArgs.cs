using System;

namespace ConfigBase.Events
{
    /// <summary>
    /// The outcome of an operation, and the message to show for it.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public string Message { get; set; }

        public bool Successful { get; set; }

        /// <summary>
        /// Whether the message is shown to the user.
        /// </summary>
        public bool ShowMessage { get; set; }
    }
}
