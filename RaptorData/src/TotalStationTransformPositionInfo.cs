/*
 * Holds a chain of planar transform steps and applies them in order: each step turns X and Y by an
 * angle given as sine and cosine, then shifts them by FactorA and FactorB. An empty chain leaves
 * positions unchanged.
 */
using QuadaLor.Core;
using System.Collections.Generic;

namespace RaptorData
{
    public class TotalStationTransformPositionInfoList : List<TotalStationTransformPositionInfo>
    {

        /// <summary>
        /// Index of the final setup in the chain; the cache lookup matches on it.
        /// </summary>
        public int DestinationIndex;
        /// <summary>
        /// Defaults to Possible; the search sets NotPossible itself before it starts.
        /// </summary>
        public TransformStatusEnum TransformStatus = TransformStatusEnum.Possible;
        public TotalStationTransformPositionInfoList(int destIndex)
        {
            DestinationIndex = destIndex;
        }

        public void ConvertPosition(Position3D pos)
        {
            for (int i = 0; i < Count; i += 1)
            {
                this[i].ConvertPosition(pos);
            }
        }

        public QuadaLor.Core.NET.Coord ConvertPosition(QuadaLor.Core.NET.Coord pos)
        {
            var newPos = pos;
            for (int i = 0; i < Count; i += 1)
            {
                newPos = this[i].ConvertPosition(newPos);
            }
            return newPos;
        }

        public enum TransformStatusEnum { NotPossible, Possible }
    }

    public class TotalStationTransformPositionInfo
    {

        /// <summary>
        /// Index of the setup this single step maps into.
        /// </summary>
        public int DestinationIndex;

        public double SinAlfa, CosAlfa, FactorA, FactorB;

        public TotalStationTransformPositionInfo(int destIndex)
        {
            DestinationIndex = destIndex;
        }

        public void ConvertPosition(Position3D pos)
        {
            double oldX = pos.X;
            double oldY = pos.Y;
            // Example: SinAlfa 1, CosAlfa 0, FactorA 5, FactorB 3 maps (2,0) to (5,5); oldX and
            // oldY keep the X input from being overwritten before Y uses it.
            pos.X = (oldX * CosAlfa) - (oldY * SinAlfa) + FactorA;
            pos.Y = (oldX * SinAlfa) + (oldY * CosAlfa) + FactorB;
        }

        public QuadaLor.Core.NET.Coord ConvertPosition(QuadaLor.Core.NET.Coord pos)
        {
            double oldX = pos.XLongitude;
            double oldY = pos.YLatitude;
            return new QuadaLor.Core.NET.Coord((oldX * CosAlfa) - (oldY * SinAlfa) + FactorA, (oldX * SinAlfa) + (oldY * CosAlfa) + FactorB);
        }
    }
}
