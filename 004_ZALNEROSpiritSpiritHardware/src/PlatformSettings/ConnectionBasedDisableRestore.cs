/*
 * Ties a set of platform features to the hardware connection. On connect, each feature's current
 * enabled state is recorded and the feature is switched off. When the hardware starts
 * disconnecting, each feature is set back to its recorded state. Register builds the instance and
 * drops the reference, leaving it reachable through the handlers it attaches to the hardware
 * model.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using ZALNERO.Common.CommonTools.MvvmTools;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Auxiliary;

namespace ZALNERO.Spirit.SpiritHardware.PlatformSettings
{
    public class ConnectionBasedDisableRestore
    {
        private readonly IHardwareModel hardwareModel;

        private IPlatformSettings platformSettings;
        private readonly Action<IPlatformSettings> connectedAction;
        private readonly Action<IPlatformSettings> disconnectingAction;

        private ConnectionBasedDisableRestore(IHardwareModel hardwareModel, params PlatformFeature[] features)
        {
            this.hardwareModel = hardwareModel;
            // ToArray builds each handler object once, so a feature's saved state is shared by its
            // connect and disconnect delegates.
            var handlers = features.Select(feature => new PlatformFeatureDisableRestore(feature)).ToArray();
            // Delegate.Combine chains the per-feature actions into one multicast delegate that
            // runs them in feature order.
            connectedAction = (Action<IPlatformSettings>)Delegate.Combine(handlers.Select(disabler => disabler.ConnectedDelegate).ToArray());
            disconnectingAction = (Action<IPlatformSettings>)Delegate.Combine(handlers.Select(disabler => disabler.DisconnectingDelegate).ToArray());

            hardwareModel.Subscribe(() => hardwareModel.IsConnected, true, Connected, true);
            hardwareModel.Disconnecting += Disconnecting;
        }

        private void Connected()
        {
            // Fetched anew on each connect and kept, so the disconnect step restores through the
            // same settings object.
            platformSettings = hardwareModel.GetInterface<IPlatformSettings>();
            connectedAction(platformSettings);
        }

        private void Disconnecting()
        {
            // Uses the settings from the last connect, which can be null when the hardware had no
            // IPlatformSettings; each feature handler checks for null.
            disconnectingAction(platformSettings);
        }

        public static void Register(IHardwareModel hardwareModel, params PlatformFeature[] features)
        {
            new ConnectionBasedDisableRestore(hardwareModel, features);
        }

    }
}
