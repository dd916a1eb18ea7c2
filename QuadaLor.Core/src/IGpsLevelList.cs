using System.Collections.Generic;
using System.ComponentModel;

namespace QuadaLor.Core
{
    /// <summary>
    /// Eight switches selecting which GPS fix levels are accepted for positioning.
    /// </summary>
    public interface IGpsLevelList : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the value presenting if levels are include in positioning or not
        /// </summary>
        /// <value>True if accept this level, False if not</value>
        bool Level1 { get; set; }

        /// <summary>
        /// Gets or sets the value presenting if levels are include in positioning or not
        /// </summary>
        /// <value>True if accept this level, False if not</value>
        bool Level2 { get; set; }

        /// <summary>
        /// Gets or sets the value presenting if levels are include in positioning or not
        /// </summary>
        /// <value>True if accept this level, False if not</value>
        bool Level3 { get; set; }

        /// <summary>
        /// Gets or sets the value presenting if levels are include in positioning or not
        /// </summary>
        /// <value>True if accept this level, False if not</value>
        bool Level4 { get; set; }

        /// <summary>
        /// Gets or sets the value presenting if levels are include in positioning or not
        /// </summary>
        /// <value>True if accept this level, False if not</value>
        bool Level5 { get; set; }

        /// <summary>
        /// Gets or sets the value presenting if levels are include in positioning or not
        /// </summary>
        /// <value>True if accept this level, False if not</value>
        bool Level6 { get; set; }

        /// <summary>
        /// Gets or sets the value presenting if levels are include in positioning or not
        /// </summary>
        /// <value>True if accept this level, False if not</value>
        bool Level7 { get; set; }

        /// <summary>
        /// Gets or sets the value presenting if levels are include in positioning or not
        /// </summary>
        /// <value>True if accept this level, False if not</value>
        bool Level8 { get; set; }

        /// <summary>
        /// Returns the eight level flags in order Level1 to Level8, so index 0 corresponds to
        /// Level1.
        /// </summary>
        IList<bool> GetSettings();
    }
}
