/*
 * Remembers whether one platform feature was enabled, switches it off, and later restores the
 * remembered state. The two delegate properties hand out these steps as Action<IPlatformSettings>
 * values for combining.
 */
using System;
using ZALNERO.Common.GeneralHardware.Auxiliary;

namespace ZALNERO.Spirit.SpiritHardware.PlatformSettings
{
    public class PlatformFeatureDisableRestore
    {
        private readonly PlatformFeature feature;
        /// <summary>
        /// Written by Disable and read by Restore; a Restore before any Disable re-applies false.
        /// </summary>
        private bool featureEnabled;

        public PlatformFeatureDisableRestore(PlatformFeature feature)
        {
            this.feature = feature;
        }

        public Delegate ConnectedDelegate
        {
            get { return new Action<IPlatformSettings>(Disable); }
        }
        public Delegate DisconnectingDelegate
        {
            get { return new Action<IPlatformSettings>(Restore); }
        }

        public void Disable(IPlatformSettings platformSettings)
        {
            // With null settings the saved state becomes false and nothing is switched off.
            featureEnabled = platformSettings?.IsEnabled(feature) ?? false;
            if (platformSettings != null) platformSettings.EnableFeature(feature, false);
        }

        public void Restore(IPlatformSettings platformSettings)
        {
            if (platformSettings != null) platformSettings.EnableFeature(feature, featureEnabled);
        }
    }
}
