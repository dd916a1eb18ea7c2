/*
 * Holds eight on/off flags, one per GPS fix level, and returns them as a new list in order Level1
 * to Level8.
 */
using QuadaLor.Core;
using System.Collections.Generic;
using System.ComponentModel;

namespace Talon
{
    public class GpsLevelList : IGpsLevelList, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public bool Level1 { get; set; }
        public bool Level2 { get; set; }
        public bool Level3 { get; set; }
        public bool Level4 { get; set; }
        public bool Level5 { get; set; }
        public bool Level6 { get; set; }
        public bool Level7 { get; set; }
        public bool Level8 { get; set; }

        public IList<bool> GetSettings()
        {
            // The settings service stores this list behind one leading false entry, so Level1 ends
            // up in slot 1.
            return new List<bool>() { Level1, Level2, Level3, Level4, Level5, Level6, Level7, Level8 };
        }
    }
}
