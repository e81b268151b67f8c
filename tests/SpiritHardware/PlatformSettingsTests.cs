/*
 * Tests turning platform features off for a connection and back on. HardwareModel wraps
 * AudioStarPro hardware and reports changes through PropertyChanged and Disconnecting. A feature
 * registered on it with ConnectionBasedDisableRestore is off while connected and on again after
 * disconnecting. Used alone, PlatformFeatureDisableRestore restores the state it found, so a
 * feature that was already off stays off.
 */
using System;
using System.ComponentModel;
using Xunit;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Spirit.SpiritHardware;
using ZALNERO.Spirit.SpiritHardware.PlatformSettings;

namespace Tests.SpiritHardware
{
    [Collection("Instrument")]
    public class PlatformSettingsTests : InstrumentFolderTest
    {
        private const PlatformFeature Feature = PlatformFeature.AllHardwareFeatures;

        [Fact]
        public void FeaturesAreOffWhileConnectedAndBackAfterDisconnecting()
        {
            var model = new HardwareModel();
            ConnectionBasedDisableRestore.Register(model, Feature);

            model.Connect();
            var settings = model.GetInterface<IPlatformSettings>();
            Assert.False(settings.IsEnabled(Feature));

            model.Disconnect();
            Assert.True(settings.IsEnabled(Feature));
        }

        [Fact]
        public void AFeatureAlreadyOffStaysOffAfterRestore()
        {
            var settings = Connected(SpiritHardwareFactory.CreateHardware(AudioStarPro)).GetInterface<IPlatformSettings>();
            var disableRestore = new PlatformFeatureDisableRestore(Feature);
            // The feature is off before Disable runs, so Disable records it as off and Restore
            // leaves it off.
            settings.EnableFeature(Feature, false);

            disableRestore.Disable(settings);
            disableRestore.Restore(settings);

            Assert.False(settings.IsEnabled(Feature));
        }

        /// <summary>
        /// The application's view of the connection, as the library's caller hands it in.
        /// </summary>
        private class HardwareModel : IHardwareModel
        {
            private readonly IGeneralHardware hardware = SpiritHardwareFactory.CreateHardware(AudioStarPro);

            /// <summary>
            /// The empty delegates let both events be raised without a null check when nothing has
            /// subscribed.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged = delegate { };

            public event Action Disconnecting = delegate { };

            public bool IsConnected => this.hardware.Connected;

            public T GetInterface<T>() => this.hardware.GetInterface<T>();

            public void Connect()
            {
                this.hardware.Connect(0);
                // The change is reported only after Connect, so listeners already read the new
                // IsConnected.
                this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(this.IsConnected)));
            }

            public void Disconnect()
            {
                // Disconnecting is raised while the hardware is still connected, so handlers can
                // still reach the platform settings to restore them.
                this.Disconnecting();
                this.hardware.Disconnect();
                this.PropertyChanged(this, new PropertyChangedEventArgs(nameof(this.IsConnected)));
            }
        }
    }
}
