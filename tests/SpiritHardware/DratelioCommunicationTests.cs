/*
 * Tests how hardware created with id 0x100F connects. Over the default link the instrument
 * connects. Over LinkWithoutObjects, which reports one serial on discovery but serves no remote
 * objects, Connect(0) returns false, the link ends up disconnected and no command is sent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZALNERO.Common.StandardCommunication;
using ZALNERO.Spirit.SpiritHardware;

namespace Tests.SpiritHardware
{
    [Collection("Instrument")]
    public class DratelioCommunicationTests : InstrumentFolderTest
    {
        private const int Ma4x = 0x100F;

        [Fact]
        public void InstrumentAnsweringItsObjectsIsNotInDratelioModeAndConnects()
        {
            Assert.True(Connected(SpiritHardwareFactory.CreateHardware(Ma4x)).Connected);
        }

        [Fact]
        public void DratelioModeOutsideTheDomainIsRefusedWithoutACommand()
        {
            var link = new LinkWithoutObjects();

            Assert.False(SpiritHardwareFactory.CreateHardware(Ma4x, null, link).Connect(0));
            Assert.False(link.Connected);
            Assert.Equal(0, link.Commands);
        }

        /// <summary>
        /// A link to a device that answers no remote objects, as a device in Dratelio mode does.
        /// </summary>
        private class LinkWithoutObjects : IStandardCommunication
        {
            /// <summary>
            /// Nothing raises this event, so subscriptions are simply dropped.
            /// </summary>
            public event Action SurpriseRemoved
            {
                add { }
                remove { }
            }

            /// <summary>
            /// SendCommand only increments this count, so zero proves that no command of any kind
            /// went out.
            /// </summary>
            public int Commands { get; private set; }

            public long Serial => 5;

            public bool Connected { get; private set; }

            public IList<long> FindDevices() => new List<long> { this.Serial };

            /// <summary>
            /// Connecting the link always succeeds, so the refusal must come from the hardware
            /// layer above it.
            /// </summary>
            public bool Connect(long serial) => this.Connected = true;

            public void Disconnect() => this.Connected = false;

            public void SetEventReceiver(int id, EventReceiver receiver)
            {
            }

            public void SendCommand(int id, ref Parameters parms, Stream data, int dataSize) => this.Commands++;
        }
    }
}
