using System;
using System.Windows.Forms;

namespace Talon
{
    /// <summary>
    /// Derived classes performs adjustment from obove LevelAdjustment functionality.
    /// </summary>
    public interface ILevelAdjustmentOwner
    {
        /// <summary>
        /// Gets current level for given level adjustment type.
        /// </summary>
        /// <param name="type">Type of level adjustment from get level.</param>
        /// <returns>Current level for given adjusment type.</returns>
        int GetCurrentLevel(LevelAdjustmentTypeEnum type);

        /// <summary>
        /// Event occurs when owner should start level adjustment for given control object.
        /// </summary>
        event Action<bool> LevelAdjustmentNeededEvent;

        /// <summary>
        /// Raise event when level was changed.
        /// </summary>
        /// <param name="type">Adjusting type which was changed.</param>
        /// <param name="newValue">New value.</param>
        void LevelsChanged(LevelAdjustmentTypeEnum type, int newValue);

        /// <summary>
        /// Send key up event to owner.
        /// </summary>
        void SendKeyUp(KeyEventArgs e);
    }
}
