/*
 * Describes hardware: MCU, voltage and ADC revision lists, named configurations that pair a
 * voltage revision with an MCU revision, and known antenna types by ID.
 */
using System.Collections.Generic;

namespace QuadaLor.Core.NET
{
    public class AntennaTypeInfo
    {
        public int ID { get; set; }
        public string TypeName { get; set; }
    }

    public class HardwareInfo
    {
        /// <summary>
        /// None of these lists is initialized here, so each stays null until assigned.
        /// </summary>
        public List<RevisionInfo> McuRevisions { get; set; }
        public List<RevisionInfo> VoltageRevisions { get; set; }
        public List<RevisionInfo> AdcRevisions { get; set; }

        public List<HardwareConfiguration> HardwareConfigurations { get; set; }

        public List<AntennaTypeInfo> AntennaTypes;
    }

    public class RevisionInfo
    {
        public int Revision { get; set; }
        public string RevisionName { get; set; }
        /// <summary>
        /// CompatibleWithRevision is a plain public field, unlike the properties beside it.
        /// </summary>
        public int CompatibleWithRevision;
    }

    public class HardwareConfiguration
    {
        public string Name { get; set; }
        public int VoltageRevision { get; set; }
        public int McuRevision { get; set; }
    }
}
