/*
 * Switches a device into calibration mode over the standard communication channel and then
 * restores the USB link. StartCalibrationMode sends one command carrying a small binary package
 * built by GetDataPackage, then waits for the device to answer with a shutdown event. The event
 * receiver registered in the constructor signals gotShutdownEvent, which is the state shared
 * between the callback thread and the waiting caller. After that signal the channel is closed and
 * reopened to the same serial number, retrying for about ten seconds. IsDratelioMode probes the
 * remote-control client to see whether a remote root object is available.
 */
namespace ZALNERO.Spirit.SpiritHardware
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Text;
    using System.Threading;

    using ZALNERO.Common.CommonTools.CollectionTools;
    using ZALNERO.Common.CommonTools.ExceptionTools;
    using ZALNERO.Common.StandardCommunication;
    using ZALNERO.Common.AutoRemoteStub;

    using Parameters = ZALNERO.Common.StandardCommunication.Parameters;

    /// <summary>
    /// Switches a Dratelio device into calibration mode and restores the USB link after the device
    /// restarts.
    /// </summary>
    internal class DratelioCommunication
    {
        private readonly IStandardCommunication communication;
        private readonly RemoteControlClientSide remoteControlClient;

        /// <summary>
        /// Starts unsignalled. It is set by the 0xA70B event callback and reset at the start of
        /// each calibration attempt, so StartCalibrationMode only sees signals from its own
        /// attempt.
        /// </summary>
        private readonly ManualResetEvent gotShutdownEvent = new ManualResetEvent(false);

        public DratelioCommunication(IStandardCommunication communication, RemoteControlClientSide remoteControlClient)
        {
            this.communication = communication;
            this.remoteControlClient = remoteControlClient;

            // Registered once per instance and left in place. Every 0xA70B event from the device,
            // whenever it arrives, sets the shutdown signal; the event's parameters and payload
            // are ignored.
            communication.SetEventReceiver(0xA70B, (type, parms, stream, dataSize) =>
                                                       {
                                                           this.gotShutdownEvent.Set();
                                                           Trace.WriteLine("Got 0xA70B at " + DateTime.Now.ToLongTimeString());
                                                       });
        }

        public bool StartCalibrationMode()
        {
            // Returns false without sending anything unless the machine's DNS domain name ends
            // with a fixed suffix. The comparison ignores case.
            if (!IPGlobalProperties.GetIPGlobalProperties().DomainName.EndsWith(".corp.example", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Reset before sending, so a signal left over from an earlier attempt cannot end the
            // wait below early.
            this.gotShutdownEvent.Reset();
            var buf = GetDataPackage();
            var dataSize = buf.Length;

            var parms = new Parameters();
            parms.Write(dataSize);
            using (var dataStream = new System.IO.MemoryStream(buf))
            {
                this.communication.SendCommand(0xA706, ref parms, dataStream, dataSize);
            }

            Trace.WriteLine("DratelioCommunication: Sent CalibrationInitialize message " + DateTime.Now.ToLongTimeString());
            // The serial number is read before Disconnect, so the reconnect loop targets the same
            // device after it restarts.
            var serialNumber = this.communication.Serial;

            // Waits up to 20 seconds for the device's 0xA70B event. A timeout returns false and
            // leaves the channel connected.
            if (!this.gotShutdownEvent.WaitOne(20000))
            {
                return false;
            }

            Trace.WriteLine("DratelioCommunication: Disconnecting " + DateTime.Now.ToLongTimeString());

            this.communication.Disconnect();
            // Up to ten attempts, each after a one-second pause, so reconnecting is given about
            // ten seconds. The first successful Connect returns true.
            for (var i = 0; i < 10; i++)
            {
                Thread.Sleep(1000);
                Trace.WriteLine("DratelioCommunication: Trying to connect");
                if (this.communication.Connect(serialNumber))
                {
                    return true;
                }
            }

            Trace.WriteLine("DratelioCommunication: No conection");
            return false;
        }

        private static byte[] GetDataPackage()
        {
            const string RemoteCommand = @"<CalibrationInitialize/>";
            const byte Reserved = 0x00;

            // The header's size field counts the whole package: 24 characters in the command + 4
            // bytes for the int + 1 reserved byte = 29. The command is ASCII, so its character
            // count equals its UTF-8 byte count.
            var structSize = RemoteCommand.Length + sizeof(int) + sizeof(byte);

            // Layout: the 4-byte size from BitConverter (in machine byte order), one zero byte,
            // then the UTF-8 command text. That gives 29 bytes in total, matching structSize.
            var data = EnumerableTools.Concat(BitConverter.GetBytes(structSize),
                                               new[] { Reserved },
                                               Encoding.UTF8.GetBytes(RemoteCommand));

            return data.ToArray();
        }

        /// <summary>
        /// Gives true when the remote-control client returns a null root object. Through
        /// ExceptionHelper, true is also the result supplied when a CommandFailedException occurs.
        /// </summary>
        internal bool IsDratelioMode()
        {
            return ExceptionHelper.TryCatchFinally<bool, CommandFailedException>(
                () => this.remoteControlClient.GetRootObject() == null,
                () => true,
                null);
        }
    }
}
