using System;

namespace ValbeLia.ObdeVo.Framework
{
    /// <summary>
    /// A failure of the framework, with a message for the user.
    /// </summary>
    public class FrameworkException : Exception
    {
        public FrameworkException(string message)
            : base(message)
        {
        }

        public FrameworkException(string message, string description)
            : base(message)
        {
        }
    }
}
