/*
 * Checks that the preferences control builds the caption of its private rowDepthFor45 row from the
 * per-receiver-type depth setting after LoadData. The test swaps in its own value for that shared
 * setting and puts the old one back in finally.
 */
using System.Collections.Specialized;
using System.Reflection;
using DevExpress.XtraVerticalGrid.Rows;
using Talon.Controls;
using Xunit;

namespace Talon.Tests.App
{
    /// <summary>
    /// The preferences page names the default depth of each receiver type in its row caption.
    /// </summary>
    public class PreferencesDepthCaptionTests
    {
        [Fact]
        public void DefaultDepthCaption_ShowsTheDepthOfTheReceiverType()
        {
            var settings = Properties.Settings.Default;
            var old = settings.MeasureDepthInMeterPerReceiverType;
            // The single entry "45:2" pairs receiver type 45 with depth 2, and both numbers must
            // appear in the expected caption.
            settings.MeasureDepthInMeterPerReceiverType = new StringCollection { "45:2" };
            try
            {
                using (var preferences = new PreferencesControl { ShowWindowSettings = false })
                {
                    preferences.LoadData();
                    // The row is a private field, so reflection reads it by name, and a renamed
                    // field makes GetField return null.
                    var row = (EditorRow)typeof(PreferencesControl).GetField("rowDepthFor45", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(preferences);
                    Assert.Equal("Default depth (m) for 45 MHz receivers: 2", row.Properties.Caption);
                }
            }
            finally
            {
                // Restored even when an assertion throws, because Settings.Default is a shared
                // instance that later tests read.
                settings.MeasureDepthInMeterPerReceiverType = old;
            }
        }
    }
}
