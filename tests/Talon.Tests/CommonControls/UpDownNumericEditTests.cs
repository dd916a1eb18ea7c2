/*
 * Invokes the private up and down click handlers of UpDownNumericEdit through reflection and
 * checks that a step stops at MaxValue or Properties.MinValue instead of passing it. It also
 * checks that setting Value twice to the same number raises EditValueChanged only once.
 */
using System;
using System.Reflection;
using CommonControls;
using Xunit;

namespace Talon.Tests.CommonControls
{
    /// <summary>
    /// The limits of the up/down buttons of UpDownNumericEdit.
    /// </summary>
    public class UpDownNumericEditTests
    {
        private static void Click(UpDownNumericEdit edit, string handler)
            => typeof(UpDownNumericEdit).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(edit, new object[] { edit, EventArgs.Empty });

        [Fact]
        public void Increase_StopsAtTheMaximum()
        {
            using var edit = new UpDownNumericEdit();
            edit.SetNumericFormat(1, 1m);
            edit.MaxValue = 10m;
            // Set 0.5 below the maximum, so a whole step would pass 10; the result must stop at
            // 10.
            edit.Value = 9.5m;

            Click(edit, "SimpleButtonIncrease_Click");

            Assert.Equal(10m, edit.Value);
        }

        [Fact]
        public void Decrease_StopsAtTheMinimum()
        {
            using var edit = new UpDownNumericEdit();
            edit.SetNumericFormat(1, 1m);
            edit.MaxValue = 10m;
            edit.Properties.MinValue = 0m;
            // 0.5 above the minimum, so a whole step down would go below 0; the minimum is set on
            // Properties, not through MaxValue's counterpart.
            edit.Value = 0.5m;

            Click(edit, "SimpleButtonDecrease_Click");

            Assert.Equal(0m, edit.Value);
        }

        [Fact]
        public void Value_RaisesEditValueChangedOncePerRealChange()
        {
            using var edit = new UpDownNumericEdit();
            edit.MaxValue = 10m;
            int raised = 0;
            edit.EditValueChanged += (s, e) => raised++;

            edit.Value = 3m;
            // Assigning an equal value again must not raise the event a second time.
            edit.Value = 3m;

            Assert.Equal(1, raised);
        }
    }
}
