using System.Linq;
using DevExpress.XtraEditors;
using Talon.DialogBoxes;
using Talon.Properties;
using Xunit;

namespace Talon.Tests.App
{
    /// <summary>
    /// Hidden features (Ctrl+Alt+H): the password form collects the text and the features form
    /// unlocks for the configured password. (A wrong password shows a modal message box, so that
    /// branch is not run here.)
    /// </summary>
    public class HiddenFeaturesTests
    {
        [Fact]
        public void TypedPassword_UnlocksTheFeaturesForm()
        {
            var configured = Settings.Default.PasswordHash;
            try
            {
                Settings.Default["PasswordHash"] = "open sesame";
                using (var passwordForm = new PasswordForm())
                using (var featuresForm = new HiddenFeaturesConfigurationForm())
                {
                    Assert.False(featuresForm.Controls.OfType<CheckEdit>().Any(c => c.Enabled));
                    passwordForm.Controls.OfType<TextEdit>().Single().Text = "open sesame";

                    Assert.True(featuresForm.LoadData(passwordForm.SuppliedPassword));
                    Assert.True(featuresForm.Controls.OfType<CheckEdit>().All(c => c.Enabled));
                }
            }
            finally
            {
                Settings.Default["PasswordHash"] = configured;
            }
        }
    }
}
