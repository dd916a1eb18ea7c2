using System.Resources;
using Talon.Properties;
using Xunit;

namespace Talon.Tests.App
{
    /// <summary>
    /// The program's settings (LocalFileSettingsProvider under Mono) and the string tables it looks up.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void SavedSetting_IsReadBackAfterAReload()
        {
            var before = Settings.Default.LastProjectDirectory;
            try
            {
                Settings.Default.LastProjectDirectory = "/tmp/talon-settings-test";
                Settings.Default.Save();
                Settings.Default.Reload();

                Assert.Equal("/tmp/talon-settings-test", new Settings().LastProjectDirectory);
                Assert.Equal("/tmp/talon-settings-test", Settings.Default["LastProjectDirectory"]);
            }
            finally
            {
                Settings.Default.LastProjectDirectory = before;
                Settings.Default.Save();
            }
        }

        [Fact]
        public void HiddenFeaturesPassword_DefaultMatchesNoTypedInput()
        {
            // HiddenFeaturesConfigurationForm.LoadData unlocks only when PasswordHash equals the
            // supplied string; an empty input must not open it.
            Assert.False(string.IsNullOrEmpty(Settings.Default.PasswordHash));
            Assert.Contains('\0', Settings.Default.PasswordHash);
        }

        [Fact]
        public void StringTables_AreFoundUnderTheBaseNamesTheCodeUses()
        {
            var talon = typeof(Settings).Assembly;

            // QuadaLor.Language.Resources and Helper.GetUnitSystemName read "Talon.Resources".
            Assert.Equal("Metric", QuadaLor.Language.Resources.UnitSystem_Metric_Text);
            Assert.Equal("Imperial", new ResourceManager("Talon.Resources", talon).GetString("UnitSystem_Imperial_Text"));
            // PositionSettingsControl reads the total station formats under "Talon.Properties.Resources".
            Assert.Equal("Trimble", new ResourceManager("Talon.Properties.Resources", talon).GetString("TotalStationOutputFormat_Trimble"));
            Assert.Equal(new System.Drawing.Size(16, 16), Resources.TALON2.Size);
        }
    }
}
