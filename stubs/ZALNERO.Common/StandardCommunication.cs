// Stands in for the ZALNERO.Common.StandardCommunication library: the transport contract that
// SpiritHardware and DratelioCommunication talk to the instrument through.
namespace ZALNERO.Common.StandardCommunication
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Receives an event the instrument raises.
    /// </summary>
    public delegate void EventReceiver(int type, Parameters parms, Stream stream, int dataSize);

    /// <summary>
    /// A link to one instrument.
    /// </summary>
    public interface IStandardCommunication
    {
        event Action SurpriseRemoved;

        long Serial { get; }

        bool Connected { get; }

        IList<long> FindDevices();

        bool Connect(long serial);

        void Disconnect();

        void SetEventReceiver(int id, EventReceiver receiver);

        void SendCommand(int id, ref Parameters parms, Stream data, int dataSize);
    }

    /// <summary>
    /// The integer parameters of a command, in the order they were written.
    /// </summary>
    public class Parameters
    {
        private readonly List<int> values = new List<int>();

        public void Write(int value)
        {
            this.values.Add(value);
        }
    }

    /// <summary>
    /// The instrument did not carry out a command.
    /// </summary>
    public class CommandFailedException : Exception
    {
        public CommandFailedException(string message) : base(message)
        {
        }
    }
}

namespace ZALNERO.Common.StandardCommunication.Tools
{
    using ZALNERO.Common.StandardCommunication;

    /// <summary>
    /// The link and the channel number a tool uses on it; the stand-in's tools keep neither.
    /// </summary>
    public class CommunicationHelper
    {
        public CommunicationHelper(int channel, IStandardCommunication communication)
        {
        }
    }
}
