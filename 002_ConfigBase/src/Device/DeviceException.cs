using System;

namespace ConfigBase.Device
{
    /// <summary>
    /// A failure of the instrument or of the connection to it.
    /// </summary>
    public class DeviceException : Exception
    {
    }
}
