/*
 * Converts X/Y positions measured from one total station setup into the frame of another, using
 * the points that both setups share by ID. TransformPositionBetweenTotalStationSetups builds a 2D
 * rotation, uniform scale and shift from the first two shared points. It caches that transform by
 * source and destination index and applies it through
 * TotalStationTransformPositionInfo.ConvertPosition. CanConversionBeDoneBetweenSetups only checks
 * whether a transform is cached or could be built; it does not build or cache one.
 */
using QuadaLor.Core.Model;
using QuadaLor.Core.Processes.Utils;
using NORVERIO.Mobile.Controls.Classes.Calibration;
using System;
using System.Collections.Generic;
using System.Linq;
using static DevExpress.XtraMap.MapItemStyle;
using static RaptorData.Storage;
using static RaptorData.TotalStationSetup;

namespace RaptorData
{
    [Serializable()]
    public class TotalStationSetupList : List<TotalStationSetup>
    {
        /// <summary>
        /// Guards each read and write of CalculatedTransformHelpers; the transform itself is
        /// computed outside the lock.
        /// </summary>
        private object TransformCheckLock = new object();

        /// <summary>
        /// Keyed by source setup index, with one entry per destination index already computed.
        /// Entries are only added, never removed or replaced.
        /// </summary>
        private Dictionary<int, List<TotalStationTransformPositionInfo>> CalculatedTransformHelpers = new Dictionary<int, List<TotalStationTransformPositionInfo>>();

        /// <summary>
        /// Returns true when the indices are equal, when a transform is cached, or when the setups
        /// share at least two point IDs. A negative source index sets error and is treated as 0,
        /// but does not by itself make the result false.
        /// </summary>
        public bool CanConversionBeDoneBetweenSetups(int sourceTotalStationSetupIndex, int destTotalStationSetupIndex, out string error)
        {
            // Get transform information needed to convert from source to destination
            error = null;
            if (sourceTotalStationSetupIndex != destTotalStationSetupIndex)
            {
                TotalStationTransformPositionInfo transformInfo = null;

                if (sourceTotalStationSetupIndex < 0)
                {
                    error = $"A total station setup index of {sourceTotalStationSetupIndex} is invalid! First index will be used.";
                    sourceTotalStationSetupIndex = 0;
                }

                lock (TransformCheckLock)
                {
                    if (CalculatedTransformHelpers.ContainsKey(sourceTotalStationSetupIndex))
                    {
                        transformInfo = CalculatedTransformHelpers[sourceTotalStationSetupIndex].FirstOrDefault(o => o.DestinationIndex == destTotalStationSetupIndex);
                    }
                }
                if (transformInfo == null)
                {
                    // Only the source index is range-checked; an out-of-range source gives false.
                    if (sourceTotalStationSetupIndex < this.Count)
                    {
                        // Join pairs each source point with every destination point of equal ID,
                        // in source order, so a duplicated ID yields several pairs.
                        var commonPoints = this[sourceTotalStationSetupIndex].Join(this[destTotalStationSetupIndex], 
                            o1 => o1.ID, 
                            o2 => o2.ID,
                            (o1, o2) => new { First = o1, Second = o2 }).Where(o => o.First.ID == o.Second.ID).ToList();
						// Two shared points are needed here, as
						// TransformPositionBetweenTotalStationSetups needs two to build a
						// transform.
						if (commonPoints == null || commonPoints.Count() < 2)
						{
						    return false;
						}
					}
                    else
                    {
						return false;
                    }
				}
            }
            return true;
        }

        /// <summary>
        /// If pos was collected using a TotalStation unit on one set up, then you have to compensate
        /// this value for the calibration position differences towards the current TotalStation set up.
        /// </summary>
        public Position3D TransformPositionBetweenTotalStationSetups(Position3D pos, int sourceTotalStationSetupIndex, int destTotalStationSetupIndex)
        {
            // Get transform information needed to convert from source to destination
            if (sourceTotalStationSetupIndex != destTotalStationSetupIndex)
            {
                TotalStationTransformPositionInfo transformInfo = null;

                lock (TransformCheckLock)
                {
                    if (CalculatedTransformHelpers.ContainsKey(sourceTotalStationSetupIndex))
                    {
                        transformInfo = CalculatedTransformHelpers[sourceTotalStationSetupIndex].FirstOrDefault(o => o.DestinationIndex == destTotalStationSetupIndex);
                    }
                }
                // With nothing cached for this pair, the transform is built from the first two
                // shared points, or transformInfo stays null when fewer than two exist.
                if (transformInfo == null)
                {
                    var commonPoints = this[sourceTotalStationSetupIndex].Join(this[destTotalStationSetupIndex],
                            o1 => o1.ID,
                            o2 => o2.ID,
                            (o1, o2) => new { First = o1, Second = o2 }).Where(o => o.First.ID == o.Second.ID).ToList();

                    if (commonPoints != null && commonPoints.Count() > 1)
                    {
                        var firstCommonPoint = commonPoints[0];
                        var secondCommonPoint = commonPoints[1];

                        // These are the vectors from the first to the second shared point, in
                        // source (First) and destination (Second) coordinates.
                        double xDiff1 = secondCommonPoint.First.X - firstCommonPoint.First.X;
                        double yDiff1 = secondCommonPoint.First.Y - firstCommonPoint.First.Y;
                        double xDiff2 = secondCommonPoint.Second.X - firstCommonPoint.Second.X;
                        double yDiff2 = secondCommonPoint.Second.Y - firstCommonPoint.Second.Y;

                        // Cos and sin are the dot and cross products of the two vectors divided by
                        // the squared source length, so they carry the scale ratio as well as the
                        // rotation. If both source points coincide, the divisor is zero and the
                        // results are NaN or infinite. Example: source (0,0),(1,0) and destination
                        // (10,10),(10,11) give SinAlfa 1 and CosAlfa 0.
                        transformInfo = new TotalStationTransformPositionInfo(destTotalStationSetupIndex)
                        {
                            SinAlfa = (yDiff2 * xDiff1 - xDiff2 * yDiff1) / (xDiff1 * xDiff1 + yDiff1 * yDiff1),
                            CosAlfa = (yDiff2 * yDiff1 + xDiff2 * xDiff1) / (xDiff1 * xDiff1 + yDiff1 * yDiff1)
                        };

                        // The shift makes the first shared point land exactly on its destination
                        // coordinates. In the example, FactorA and FactorB are both 10, so source
                        // (1,0) maps to (10,11).
                        transformInfo.FactorA = firstCommonPoint.Second.X - (firstCommonPoint.First.X * transformInfo.CosAlfa - firstCommonPoint.First.Y * transformInfo.SinAlfa);
                        transformInfo.FactorB = firstCommonPoint.Second.Y - (firstCommonPoint.First.X * transformInfo.SinAlfa + firstCommonPoint.First.Y * transformInfo.CosAlfa);

                        // Two threads may both add an entry for the same pair.
                        lock (TransformCheckLock)
                        {
                            if (CalculatedTransformHelpers.ContainsKey(sourceTotalStationSetupIndex))
                            {
                                CalculatedTransformHelpers[sourceTotalStationSetupIndex].Add(transformInfo);
                            }
                            else
                            {
                                CalculatedTransformHelpers.Add(sourceTotalStationSetupIndex, new List<TotalStationTransformPositionInfo>() { transformInfo });
                            }
                        }
                    }
                 }

                if (transformInfo != null)
                {
                    // The transform runs on a new object, so the caller's pos is left untouched.
                    // When no transform exists, pos itself is returned.
                    Position3D newPos = new Position3D(pos);

                    transformInfo.ConvertPosition(newPos);

                    return newPos;
                }
            }

            return pos;
        }
    }

    /// <summary>
    /// Holds one cached transform toward DestinationIndex; the source index is the dictionary key
    /// it is stored under.
    /// </summary>
    public class TotalStationTransformPositionInfo
    {
        public int DestinationIndex;
        public double SinAlfa;
        public double CosAlfa;
        public double FactorA;
        public double FactorB;

        public TotalStationTransformPositionInfo(int destIndex)
        {
            DestinationIndex = destIndex;
        }

        public void ConvertPosition (Position3D pos)
        {
            // The old X is kept because pos.X is overwritten before pos.Y is computed from it;
            // only X and Y of pos change.
            double x1 = pos.X;
            double y1 = pos.Y;

            pos.X = x1 * CosAlfa - y1 * SinAlfa + FactorA;
            pos.Y = x1 * SinAlfa + y1 * CosAlfa + FactorB;
        }
    }
}
