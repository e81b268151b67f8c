/*
 * Checks the GsiAudConfiguration data class. Its XML serialization round-trips nested lists and
 * values exactly. The default DevSettings.xml in the test output loads and holds consistent
 * values. An alternate login policy spelling maps to an enum value. Property change events fire
 * only on real changes. Unparseable XML gives a false return and a null result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ShelbyConfigData;
using Xunit;

namespace Tests.ConfigBase
{
    public class GsiAudConfigurationTests
    {
        [Fact]
        public void FilledConfigurationComesBackEqualThroughUtf8Xml()
        {
            var config = new GsiAudConfiguration();
            config.Security.Users.Add(new UserType { UserName = "Ann", Password = "hash", IsAdmin = true, UniqueID = "id1" });
            config.AudTestProtocol.SpeechSettings.WordListFavorites.Add(
                new SpeechFavoriteTypeFavorite { CD = "CD 1", WordList = "List 2", Test = SpeechTestType2.WRS });
            config.AudTestProtocol.ToneSettings.PtaAcFrequencies.AddRange(new[] { 500, 1000, 2000 });
            config.AudTestProtocol.ToneSettings.PtaAcFrequencyWeights.AddRange(new[] { 1.0, 0.5, 1.5 });
            config.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve.Add(new XYDataListXYData { X = -10, Y = 2.5 });

            // Serializing with UTF-8 must declare utf-8 in the XML header.
            var xml = config.Serialize(Encoding.UTF8);

            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"utf-8\"?>", xml, StringComparison.Ordinal);
            Assert.True(GsiAudConfiguration.Deserialize(xml, out var back));
            // Serializing the parsed copy must give the identical string, so nothing is lost or
            // reordered.
            Assert.Equal(xml, back.Serialize(Encoding.UTF8));
            Assert.Equal("Ann", back.Security.Users.Single().UserName);
            Assert.Equal(SpeechTestType2.WRS, back.AudTestProtocol.SpeechSettings.WordListFavorites.Single().Test);
            Assert.Equal(new[] { 1.0, 0.5, 1.5 }, back.AudTestProtocol.ToneSettings.PtaAcFrequencyWeights);
            Assert.Equal(2.5, back.AudTestProtocol.SpeechSettings.NormCurves.FFSingleCurve.Single().Y);
        }

        [Fact]
        public void ShippedDefaultFileLoadsAndPassesTheSaveChecks()
        {
            // The file is looked up in the folder the tests run from.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DevSettings.xml");

            Assert.True(GsiAudConfiguration.LoadFromFile(path, out var config));
            // The default free-field routing must be positive.
            Assert.True(config.DeviceSettings.FreeField.FreeFieldRoutingDefault > 0);
            var wave = config.AudTestProtocol.SpeechSettings.SpeechWaveSettings;
            // The selected word limit must be the first entry of the comma-separated list of
            // limits.
            Assert.Equal(0, wave.SpeechWordLimits.Split(',').ToList().IndexOf(wave.SpeechWordLimit));
        }

        [Fact]
        public void LoginPolicySpellingsReadBackAsTheSamePolicy()
        {
            // The text LoginIdOnly must read back as LoginPolicyEnum.Examiner.
            const string xml = "<GsiAudConfiguration><Security><LoginPolicy>LoginIdOnly</LoginPolicy></Security></GsiAudConfiguration>";
            Assert.True(GsiAudConfiguration.Deserialize(xml, out var typed));
            Assert.Equal(LoginPolicyEnum.Examiner, typed.Security.LoginPolicy);
        }

        [Fact]
        public void NestedChangeRaisesPropertyChangedOnceAndSameValueNone()
        {
            // FreeField is reached through DeviceSettings; the handler listens on FreeField
            // itself.
            var freeField = new GsiAudConfiguration().DeviceSettings.FreeField;
            var names = new List<string>();
            freeField.PropertyChanged += (s, e) => names.Add(e.PropertyName);

            freeField.FreeFieldRoutingDefault = 0x21;
            // Assigning the same value again must not raise a second event.
            freeField.FreeFieldRoutingDefault = 0x21;

            Assert.Equal(new[] { "FreeFieldRoutingDefault" }, names);
        }

        [Fact]
        public void MalformedXmlIsRefused()
        {
            // The root element is left unclosed; on failure the out value is null.
            Assert.False(GsiAudConfiguration.Deserialize("<GsiAudConfiguration><Security>", out var config));
            Assert.Null(config);
        }
    }
}
