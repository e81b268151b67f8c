/*
 * Tests how DeviceConnectionBase opens an instrument. It asks an IAuthorizationHandler for
 * permission, based on the security settings found on the instrument. While open it holds the
 * instrument in PC control, and on dispose it returns it to Independent. It reads settings,
 * language markers and export files from the instrument's folder. Each test gets a fresh temporary
 * instrument folder with an SD/User folder. Connection fixes the base arguments, Handler records
 * each request and grants or refuses as told, and UnpluggedWhileAuthorizing hides the instrument
 * during authorization only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConfigBase.Device;
using ConfigBase.Interface;
using ConfigBase.Model;
using ShelbyConfigData;
using Stubs.Instrument;
using Xunit;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using RemoteMode = ZALNERO.Common.InterfaceRemoteControl.PcControlMode;

namespace Tests.ConfigBase
{
    /// <summary>
    /// Opens the connection as the program does (handler and clear-password flag), over a
    /// temporary instrument folder.
    /// </summary>
    [Collection("Instrument")]
    public class DeviceConnectionBaseTests : InstrumentFolderTest
    {
        /// <summary>
        /// The instrument's SD/User folder, where tests write the settings file and where language
        /// marker files appear.
        /// </summary>
        private readonly string user;

        public DeviceConnectionBaseTests()
        {
            this.user = Path.Combine(this.Folder, "SD", "User");
            Directory.CreateDirectory(this.user);
        }

        [Fact]
        public void OpenSetsPcModeAndAsksTheHandlerWithNoAdmins()
        {
            // A granting handler; with no settings file there are no admin users, so the single
            // request carries an empty admin list.
            var handler = new Handler(true);
            using (var device = new Connection(handler, false))
            {
                Assert.True(device.IsOpen);
                Assert.Equal(RemoteMode.Pc, FolderInstrument.Find().PcControlMode);
                Assert.Empty(handler.Asked.Single().Admins);
                // No settings file exists yet, so ReadSettings returns null.
                Assert.Null(device.ReadSettings());
            }

            // Disposing the connection has handed control back to the instrument.
            Assert.Equal(RemoteMode.Independent, FolderInstrument.Find().PcControlMode);
        }

        [Fact]
        public void RequiredPasswordIsRefusedUnlessClearPasswordIsSet()
        {
            // Password login with one admin and one non-admin user; the request sent to the
            // handler is expected to list only the admin.
            var config = new GsiAudConfiguration();
            config.Security.LoginPolicy = LoginPolicyEnum.LoginIdAndPassword;
            config.Security.Users.Add(new UserType { UserName = "Ann", Password = "hash", IsAdmin = true });
            config.Security.Users.Add(new UserType { UserName = "Bob", Password = "other" });
            File.WriteAllText(Path.Combine(this.user, FileNames.DevSettings), config.Serialize());
            // This handler refuses, so the first connection stays closed.
            var handler = new Handler(false);

            using (var device = new Connection(handler, false))
            {
                Assert.False(device.IsOpen);
                var asked = handler.Asked.Single();
                // The file's password policy reaches the handler as RequireAuthentication.
                Assert.Equal(LoginPolicyEnum.RequireAuthentication, asked.AuthorizationType);
                Assert.Equal(new[] { "Ann" }, asked.Admins.Select(a => a.userName));
            }

            // With clearPW true the connection opens without asking the same handler again (still
            // one request), and it reads the settings file back.
            using (var device = new Connection(handler, true))
            {
                Assert.True(device.IsOpen);
                Assert.Single(handler.Asked);
                Assert.Equal("GsiAudConfiguration", device.ReadSettings().DocumentElement.Name);
            }
        }

        [Fact]
        public void WithoutInstrumentTheConnectionIsNotOpen()
        {
            // With the folder setting cleared no instrument is found, so the connection stays
            // closed; the base class Dispose restores the setting.
            Environment.SetEnvironmentVariable(FolderInstrument.FolderSetting, null);
            using (var device = new Connection(new Handler(true), false))
            {
                Assert.False(device.IsOpen);
            }
        }

        [Fact]
        public void OpenKeepsTheRequestedModeAfterAFailedConnectWhileAuthorizing()
        {
            // Authorization runs with the instrument hidden, yet the connection must still open
            // and end in PC mode afterwards.
            using (var device = new UnpluggedWhileAuthorizing(new Handler(true)))
            {
                Assert.True(device.IsOpen);
                Assert.Equal(RemoteMode.Pc, FolderInstrument.Find().PcControlMode);
            }
        }

        [Fact]
        public void SettingsAreFoundInEachInstrumentsCurrentApplicationFolder()
        {
            // A second instrument folder outside this test's folder, so the finally must delete it
            // separately.
            var other = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                using (var device = new Connection(new Handler(true), false))
                {
                    Assert.Null(device.ReadSettings());
                    // Installing after the connection opened shows that ReadSettings looks up the
                    // current application on each call.
                    InstallApplication(this.Folder, "Aud");
                    Assert.Equal("GsiAudConfiguration", device.ReadSettings()?.DocumentElement.Name);
                }

                // A different instrument folder with a differently named application; a new
                // connection must find its settings there.
                InstallApplication(other, "Other");
                Environment.SetEnvironmentVariable(FolderInstrument.FolderSetting, other);
                using (var device = new Connection(new Handler(true), false))
                {
                    Assert.Equal("GsiAudConfiguration", device.ReadSettings()?.DocumentElement.Name);
                }
            }
            finally
            {
                Directory.Delete(other, true);
            }
        }

        [Fact]
        public void LanguageMarkersAreReplacedAndTheHiddenOneWins()
        {
            using (var device = new Connection(new Handler(true), false))
            {
                // With no marker files the language reads as US English.
                Assert.Equal(GsiCultureInfo.EnglishUs, device.GetLanguageSettings());
                device.SetLanguageSettings(GsiCultureInfo.ThaiHidden, true);
                // Setting a hidden language and then a visible one leaves only the single
                // LanguageSetting file for French, so each set replaces the earlier marker.
                device.SetLanguageSettings(GsiCultureInfo.French, false);

                Assert.Equal(new[] { "LanguageSetting.1036" }, Directory.GetFiles(this.user).Select(Path.GetFileName));
                Assert.Equal(GsiCultureInfo.French, device.GetLanguageSettings());

                // A LanguageHide marker added beside the LanguageSetting file takes precedence
                // when reading.
                File.WriteAllText(Path.Combine(this.user, "LanguageHide.1081"), string.Empty);
                Assert.Equal(GsiCultureInfo.HindiHidden, device.GetLanguageSettings());
            }
        }

        [Fact]
        public void ExportFileNamesAndDeviceFilesComeFromTheFolder()
        {
            // Files in SD and a nested SD/Logs folder; export names are paths from the instrument
            // root with backslashes, the Logs file listed first.
            Directory.CreateDirectory(Path.Combine(this.Folder, "SD", "Logs"));
            File.WriteAllText(Path.Combine(this.Folder, "SD", "Logs", "app.log"), "log");
            File.WriteAllText(Path.Combine(this.Folder, "SD", "info.txt"), "info");

            using (var device = new Connection(new Handler(true), false))
            {
                var names = device.GetExportFileNames();
                Assert.Equal(new[] { @"\SD\Logs\app.log", @"\SD\info.txt" }, names);

                // The names from GetExportFileNames are the keys of the returned file contents.
                var files = device.GetDeviceFiles(names);
                Assert.Equal("log", System.Text.Encoding.UTF8.GetString(files[@"\SD\Logs\app.log"]));
                Assert.Equal("info", System.Text.Encoding.UTF8.GetString(files[@"\SD\info.txt"]));
            }
        }

        /// <summary>
        /// Names the application folder in CurrentApplication.txt and puts a settings file there.
        /// </summary>
        private static void InstallApplication(string folder, string name)
        {
            var app = Path.Combine(folder, "SD", "APP", name);
            Directory.CreateDirectory(app);
            // Exe path from the instrument root; the empty first part gives it a leading
            // separator, and the platform separator is used.
            var exe = string.Join(Path.DirectorySeparatorChar.ToString(), "", "SD", "APP", name, name + ".exe");
            File.WriteAllText(Path.Combine(folder, "SD", "APP", "CurrentApplication.txt"), new ShelbyApplications { CurrentApplication = exe }.Serialize());
            // A default configuration is enough for ReadSettings to return a document whose root
            // element is GsiAudConfiguration.
            File.WriteAllText(Path.Combine(app, FileNames.DevSettings), new GsiAudConfiguration().Serialize());
        }
    }

    /// <summary>
    /// A connection made with the arguments the program passes.
    /// </summary>
    internal class Connection : DeviceConnectionBase
    {
        /// <summary>
        /// Passes Pc mode and AudioStarPro2 for both device-type arguments; only the handler and
        /// clearPW vary between tests.
        /// </summary>
        public Connection(IAuthorizationHandler authorizer, bool clearPW)
            : base(authorizer, PcControlMode.Pc, true, IxtadorDeviceType.AudioStarPro2, IxtadorDeviceType.AudioStarPro2, clearPW)
        {
        }
    }

    /// <summary>
    /// A connection whose authorization reads the settings while no instrument is attached.
    /// </summary>
    internal class UnpluggedWhileAuthorizing : Connection
    {
        public UnpluggedWhileAuthorizing(IAuthorizationHandler authorizer)
            : base(authorizer, false)
        {
        }

        protected override bool Authorize()
        {
            // Clears the instrument folder setting for the base authorization only, then restores
            // it so the rest of opening sees the instrument again.
            var folder = Environment.GetEnvironmentVariable(FolderInstrument.FolderSetting);
            Environment.SetEnvironmentVariable(FolderInstrument.FolderSetting, null);
            var authorized = base.Authorize();
            Environment.SetEnvironmentVariable(FolderInstrument.FolderSetting, folder);
            return authorized;
        }
    }

    internal class Handler : IAuthorizationHandler
    {
        /// <summary>
        /// Whether requests are granted; the same value fills both boolean arguments of each
        /// result.
        /// </summary>
        private readonly bool grant;

        public Handler(bool grant)
        {
            this.grant = grant;
        }

        /// <summary>
        /// Each requirements object passed in, in order, so tests can count requests and inspect
        /// them.
        /// </summary>
        public List<AuthorizationRequirements> Asked { get; } = new List<AuthorizationRequirements>();

        public AuthorizationResult CurrentAuthorization { get; private set; }

        public AuthorizationResult Authorize(AuthenticationInfo current, AuthorizationRequirements requirements)
        {
            Asked.Add(requirements);
            CurrentAuthorization = new AuthorizationResult(current, grant, grant);
            return CurrentAuthorization;
        }
    }
}
