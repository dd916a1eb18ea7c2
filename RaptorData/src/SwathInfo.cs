/*
 * A numbered swath that can be switched off through Use; its name comes from ToString as "Swath
 * n", and only the constructor sets the number.
 */
using QuadaLor.Core;

namespace RaptorData
{
    public class SwathInfo : ISwath
    {
        public bool Use { get; set; } = true;
        public long DataSize;
        public int TotalStationSetupIndex;

        public SwathInfo(int swathNumber)
        {
            SwathNumber = swathNumber;
        }

        public double LengthOfSwath { get; set; }
        public string Length { get; set; }
        public string Name => this.ToString();
        public int SwathNumber { get; private set; }

        public override string ToString()
        {
            return string.Format("Swath {0}", SwathNumber);
        }
    }
}
