// Stands in for the ZALNERO.Common.UsbCommunication library: the USB link to an instrument.
// The link finds the instrument stand-in (Stubs.Instrument.FolderInstrument) instead of a device.
namespace ZALNERO.Common.UsbCommunication
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    using Stubs.Instrument;

    using ZALNERO.Common.StandardCommunication;

    /// <summary>
    /// A link to the attached instrument, which is the folder named by SPIRIT_INSTRUMENT_DIR.
    /// </summary>
    public class UsbCommunication : IStandardCommunication
    {
        /// <param name="pid">The product id the link looks for; the stand-in instrument answers any.</param>
        /// <param name="flag">Not used by the stand-in.</param>
        public UsbCommunication(int pid, bool flag)
        {
        }

        public event Action SurpriseRemoved = () => { };

        public Func<WaitHandle, bool> TimeoutHandler { get; set; }

        public int SlowestTransferRate { get; set; }

        public int MinimalBulkSize { get; set; }

        /// <summary>
        /// The connected instrument, or null.
        /// </summary>
        public FolderInstrument Instrument { get; private set; }

        public ProductInformation ProductInformation => new ProductInformation(this.Instrument?.ProductName);

        /// <summary>
        /// The serial of the connected instrument, 0 when not connected.
        /// </summary>
        public long Serial => this.Instrument?.Serial ?? 0;

        public bool Connected => this.Instrument != null;

        public IList<long> FindDevices()
        {
            var instrument = FolderInstrument.Find();
            return instrument == null ? new List<long>() : new List<long> { instrument.Serial };
        }

        /// <summary>
        /// Connects to the attached instrument when serial is 0 or its serial.
        /// </summary>
        public bool Connect(long serial)
        {
            var instrument = FolderInstrument.Find();

            if (instrument == null || (serial != 0 && serial != instrument.Serial))
            {
                return false;
            }

            this.Instrument = instrument;
            return true;
        }

        public void Disconnect()
        {
            this.Instrument = null;
        }

        /// <summary>
        /// The stand-in instrument raises no events, so no receiver is ever called.
        /// </summary>
        public void SetEventReceiver(int id, EventReceiver receiver)
        {
        }

        /// <summary>
        /// The stand-in instrument carries out no raw commands, so each one fails.
        /// </summary>
        public void SendCommand(int id, ref Parameters parms, Stream data, int dataSize)
        {
            if (!this.Connected)
            {
                throw new InvalidOperationException("Not connected");
            }

            throw new CommandFailedException($"Command 0x{id:X} is not supported");
        }
    }

    /// <summary>
    /// The USB description of the connected device.
    /// </summary>
    public class ProductInformation
    {
        public ProductInformation(string product)
        {
            this.Product = product;
        }

        public string Product { get; }
    }
}
