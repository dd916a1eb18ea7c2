/*
 * Holds one GnssConfig per GNSS system together with three byte header values. GetGnssConfig finds
 * a system's entry or creates and adds one, so repeated calls return the same instance and changes
 * to it persist in the list. A GnssConfig stores its enabled state in bit 0 of Flags.
 */
using System.Collections.Generic;
using System.Linq;

namespace QuadaLor.Core.NET
{
    public class GnssConfigurations
    {
        public GnssConfig GetGnssConfig(GnssSystemEnum system)
        {
            var c = Configurations.FirstOrDefault(o => o.GnssSystem == system);

            // A missing system is added on first request. A lookup therefore never returns null,
            // but it grows the list.
            if (c == null)
            {
                Configurations.Add(c = new GnssConfig() { GnssSystem = system });
            }

            return c;
        }

        public byte msgVer { get; set; }
        public byte numTrkChUse { get; set; }
        public byte numTrkChHw { get; set; }

        public List<GnssConfig> Configurations { get; set; } = new List<GnssConfig>();
    }

    public class GnssConfig
    {
        public GnssSystemEnum GnssSystem { get; set; }

        public bool IsEnabled
        {
            get { return (Flags & (1 << 0)) != 0; }
            set
            {
                // The setter clears bit 0, then ORs in 1 or 0, leaving the other bits alone. For
                // example, Flags 0b110 set to true becomes 0b111, and set to false stays 0b110.
                Flags &= ~(1 << 0);
                Flags = Flags |= (value ? 1 : 0) << 0;
            }
        }

        public byte MaxTrkCh { get; set; }
        public byte ResTrkCh { get; set; }
        public byte Reserved1 { get; set; }
        public int Flags { get; set; }
    }
}
