/*
 * Keeps the total station setups and, for a source and destination setup, finds a chain of setups
 * that share reference points, turning each link into a 2D rotation plus shift.
 * CanConversionBeDoneBetweenSetups must run first: it searches breadth-first, computes the chain's
 * transforms and caches them under the source index. The two
 * TransformPositionBetweenTotalStationSetups overloads only read that cache and hand back the
 * input when nothing is cached. A global lock guards the cache and the back-links, and a
 * per-source lock makes callers for the same source wait for each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuadaLor.Core.NET;
using static RaptorData.TotalStationTransformPositionInfoList;

namespace RaptorData
{
    public class TotalStationSetupList : List<TotalStationSetup>, ITotalStationSetupList
    {
        /// <summary>
        /// A new list holding the same setup objects; adding or removing entries there leaves this
        /// list unchanged.
        /// </summary>
        public IList<ITotalStationSetup> TheList { get { return new List<ITotalStationSetup>(GetRange(0, Count)); } }

        /// <summary>
        /// Hides the base indexer and yields the interface type, so the search casts back to
        /// TotalStationSetup where it needs PreviousIndexWhenChained.
        /// </summary>
        public new ITotalStationSetup this[int index] { get => base[index]; }

        private readonly object TransformCheckLock = new object();
        /// <summary>
        /// One lock object per source index, created on demand under TransformCheckLock.
        /// </summary>
        private readonly Dictionary<int, object> locksForTSindexes = new Dictionary<int, object>();
        /// <summary>
        /// Cache of computed chains keyed by source index; each entry holds one chain per
        /// destination, matched by DestinationIndex.
        /// </summary>
        private readonly Dictionary<int, List<TotalStationTransformPositionInfoList>> CalculatedTransformHelpers = new Dictionary<int, List<TotalStationTransformPositionInfoList>>();

        /// <summary>
        /// Breadth-first search where two setups are neighbours when their points match on at least
        /// two IDs; returns a chain marked NotPossible if the destination is never reached, and
        /// caches only Possible results.
        /// </summary>
        private TotalStationTransformPositionInfoList CreateAndCalculateTransformBetweenSetups(int sourceTotalStationSetupIndex, int destTotalStationSetupIndex)
        {
            TotalStationTransformPositionInfoList transforms = new TotalStationTransformPositionInfoList(destTotalStationSetupIndex);
            List<TotalStationSetup> FrontierNodes = new List<TotalStationSetup>() { base[sourceTotalStationSetupIndex] };
            List<TotalStationSetup> VisitedNodes = new List<TotalStationSetup>();
            TotalStationSetup currentNode = null;

            lock (TransformCheckLock)
            {
                foreach (TotalStationSetup setup in this)
                {
                    // Back-links from an earlier search must be cleared: -1 marks a setup not yet
                    // reached, and the source keeps -1 so the path walk stops there.
                    setup.PreviousIndexWhenChained = -1;
                }

                // Starts as NotPossible; only reaching the destination sets Possible.
                transforms.TransformStatus = TransformStatusEnum.NotPossible;
                while (FrontierNodes.Count > 0)
                {
                    // Taking from the front makes the search breadth-first, so the chain found has
                    // the fewest links.
                    currentNode = FrontierNodes[0];
                    FrontierNodes.RemoveAt(0);
                    VisitedNodes.Add(currentNode);

                    if (currentNode == this[destTotalStationSetupIndex])
                    {
                        transforms.TransformStatus = TransformStatusEnum.Possible;
                        break;
                    }

                    // Joins the current setup's points by ID with those of every setup, the
                    // current one included; that one is skipped below because it is already
                    // visited.
                    foreach (var p in this.Select((o, i) => 
                    new { Index = i, EqualTieIn = 
                        currentNode.Join(o, o1 => ((ITotalStationReferencePoint)o1).ID, 
                        o2 => ((ITotalStationReferencePoint)o2).ID, (o1, o2) => new { First = o1 as ITotalStationReferencePoint, Second = o2  as ITotalStationReferencePoint }).ToList() 
                    }).Where(o1 => o1.EqualTieIn.Count >= 2).ToList())
                    {
                        // Only the first discovery sets the back-link, so each setup points to the
                        // setup that reached it earliest.
                        if (!VisitedNodes.Contains(this[p.Index]) && ((TotalStationSetup)this[p.Index]).PreviousIndexWhenChained == -1)
                        {
                            ((TotalStationSetup)this[p.Index]).PreviousIndexWhenChained = IndexOf(currentNode);
                            if (!FrontierNodes.Contains(this[p.Index]))
                            {
                                FrontierNodes.Add(base[p.Index]);
                            }
                        }
                    }
                }

                if (transforms.TransformStatus == TransformStatusEnum.Possible)
                {
                    List<TotalStationSetup> ConversionPathSetups = new List<TotalStationSetup>();
                    // After the break, currentNode is the destination setup.
                    TotalStationSetup ts = currentNode;
                    // Walks the back-links from the destination to the source; each setup except
                    // the source gets one step, so transforms[k] maps ConversionPathSetups[k] into
                    // ConversionPathSetups[k+1].
                    while (ts != null)
                    {
                        ConversionPathSetups.Insert(0, ts);
                        if (ts.PreviousIndexWhenChained >= 0)
                        {
                            // Each step is tagged with the index of the setup it maps into.
                            var newTransform = new TotalStationTransformPositionInfo(IndexOf(ts));
                            transforms.Insert(0, newTransform);
                            ts = base[ts.PreviousIndexWhenChained];
                        }
                        else
                        {
                            ts = null;
                        }
                    }

                    //verify equal reference points
                    var equalRefCheck = ((TotalStationSetup)this[sourceTotalStationSetupIndex]).Join(base[destTotalStationSetupIndex], 
                        o1 => ((ITotalStationReferencePoint)o1).ID, o2 => ((ITotalStationReferencePoint)o2).ID, (o1, o2) => new { First = o1 as ITotalStationReferencePoint, Second = o2 as ITotalStationReferencePoint }).Where(o => o.First.ID == o.Second.ID).ToList();
                     
                    // Each consecutive pair of setups on the path fits its step from the first two
                    // of its shared points, in join order.
                    for (int partNdx = 1; partNdx < ConversionPathSetups.Count; partNdx += 1)
                    {
                        var equalRefs = ConversionPathSetups[partNdx - 1].ToList().Join(ConversionPathSetups[partNdx], o1 => o1.ID, o2 => o2.ID, (o1, o2) => new { First = o1, Second = o2 }).Where(o => o.First.ID == o.Second.ID).ToList();

                        if (equalRefs != null && equalRefs.Count() > 1)
                        {
                            var firstRefs = equalRefs[0];
                            var secondRefs = equalRefs[1];
                            // dX1, dY1 is the vector between the two points in the earlier setup;
                            // dX2, dY2 is the same vector in the later one.
                            double dX1 = secondRefs.First.X - firstRefs.First.X;
                            double dY1 = secondRefs.First.Y - firstRefs.First.Y;
                            double dX2 = secondRefs.Second.X - firstRefs.Second.X;
                            double dY2 = secondRefs.Second.Y - firstRefs.Second.Y;

                            TotalStationTransformPositionInfo transform = transforms[partNdx - 1];

                            // Sine and cosine of the turn from vector 1 to vector 2, each divided
                            // by its squared length, so a length difference is folded in; v1 =
                            // (1,0), v2 = (0,1) gives SinAlfa 1, CosAlfa 0, a 90° turn. If both
                            // points share X and Y the divisor is zero.
                            transform.SinAlfa = ((dY2 * dX1) - (dX2 * dY1)) / ((dX1 * dX1) + (dY1 * dY1));
                            transform.CosAlfa = ((dY2 * dY1) + (dX2 * dX1)) / ((dX1 * dX1) + (dY1 * dY1));
                            // The shift that moves the rotated first point onto its place in the
                            // later setup: with the 90° turn, (2,0) rotates to (0,2), and a target
                            // of (5,5) gives FactorA 5, FactorB 3.
                            transform.FactorA = firstRefs.Second.X - ((firstRefs.First.X * transform.CosAlfa) - (firstRefs.First.Y * transform.SinAlfa));
                            transform.FactorB = firstRefs.Second.Y - ((firstRefs.First.X * transform.SinAlfa) + (firstRefs.First.Y * transform.CosAlfa));
                        }
                    }

                    // The caller holds this source's lock and has found no chain to this
                    // destination, so it is appended under the existing entry.
                    if (CalculatedTransformHelpers.ContainsKey(sourceTotalStationSetupIndex))
                    {
                        CalculatedTransformHelpers[sourceTotalStationSetupIndex].Add(transforms);
                    }
                    else
                    {
                        CalculatedTransformHelpers.Add(sourceTotalStationSetupIndex, new List<TotalStationTransformPositionInfoList>() { transforms });
                    }
                }
            }
            // Returned even when NotPossible, so callers read TransformStatus.
            return transforms;
        }

        /// <summary>
        /// Reports whether positions can be carried from the source setup to the destination setup,
        /// computing and caching the chain when needed. Equal indexes and already-cached pairs
        /// return true without a search.
        /// </summary>
        public bool CanConversionBeDoneBetweenSetups(int sourceTotalStationSetupIndex, int destTotalStationSetupIndex, out string error)
        {
            error = null;
            // A negative source index falls back to the first setup.
            if (sourceTotalStationSetupIndex < 0)
            {
                sourceTotalStationSetupIndex = 0;
            }

            if (sourceTotalStationSetupIndex != destTotalStationSetupIndex)
            {
                TotalStationTransformPositionInfoList transforms = null;
                if (sourceTotalStationSetupIndex < 0)
                {
                    error = string.Format("A total station setup index of {0} is invalid! First index will be used.", sourceTotalStationSetupIndex);
                    sourceTotalStationSetupIndex = 0;
                }

                // The lock table is shared by all sources, so adding to it needs the global lock.
                lock (TransformCheckLock)
                {
                    if (!locksForTSindexes.ContainsKey(sourceTotalStationSetupIndex))
                    {
                        locksForTSindexes.Add(sourceTotalStationSetupIndex, new object());
                    }
                }

                // Holding the per-source lock across lookup and compute stops two threads from
                // caching the same chain twice.
                lock (locksForTSindexes[sourceTotalStationSetupIndex])
                {
                    transforms = GetCachedTransforms(sourceTotalStationSetupIndex, destTotalStationSetupIndex);

                    if (transforms == null)
                    {
                        // A source index at or past Count gives false without a search.
                        if (sourceTotalStationSetupIndex < Count)
                        {
                            transforms = CreateAndCalculateTransformBetweenSetups(sourceTotalStationSetupIndex, destTotalStationSetupIndex);
                            // A NotPossible result is not cached, so later calls for that pair
                            // search again.
                            return transforms.TransformStatus == TransformStatusEnum.Possible;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }

            // Reached when the indexes are equal or a chain is already cached.
            return true;
        }

        /// <summary>
        /// The cached transform from source to destination, or null. Read under the global lock,
        /// since another source's transform may be cached meanwhile.
        /// </summary>
        private TotalStationTransformPositionInfoList GetCachedTransforms(int sourceTotalStationSetupIndex, int destTotalStationSetupIndex)
        {
            lock (TransformCheckLock)
            {
                if (CalculatedTransformHelpers.ContainsKey(sourceTotalStationSetupIndex))
                {
                    // Returns the first chain for this destination, or null if there is none.
                    return CalculatedTransformHelpers[sourceTotalStationSetupIndex].FirstOrDefault(o => o.DestinationIndex == destTotalStationSetupIndex);
                }
            }
            return null;
        }

        /// <summary>
        /// Needs CanConversionBeDoneBetweenSetups to have cached the chain; gives a converted
        /// position, or pos itself when the indexes match or no chain is cached. The steps change
        /// only X and Y.
        /// </summary>
        public QuadaLor.Core.Position3D TransformPositionBetweenTotalStationSetups(QuadaLor.Core.Position3D pos, int sourceTotalStationSetupIndex, int destTotalStationSetupIndex)
        {
            if (sourceTotalStationSetupIndex < 0)
            {
                sourceTotalStationSetupIndex = 0;
            }

            if (sourceTotalStationSetupIndex != destTotalStationSetupIndex)
            {
                TotalStationTransformPositionInfoList transforms = GetCachedTransforms(sourceTotalStationSetupIndex, destTotalStationSetupIndex);

                if (transforms != null)
                {
                    // The steps rewrite X and Y in place, so they run on a new object built from
                    // pos rather than on pos itself.
                    var p = new QuadaLor.Core.Position3D(pos);
                    transforms.ConvertPosition(p);
                    return p;
                }
            }
            return pos;
        }


        /// <summary>
        /// Same as the Position3D overload, but each step builds a new Coord from the converted X
        /// and Y.
        /// </summary>
        public QuadaLor.Core.NET.Coord TransformPositionBetweenTotalStationSetups(QuadaLor.Core.NET.Coord pos, int sourceTotalStationSetupIndex, int destTotalStationSetupIndex)
        {
            if (sourceTotalStationSetupIndex < 0)
            {
                sourceTotalStationSetupIndex = 0;
            }

            if (sourceTotalStationSetupIndex != destTotalStationSetupIndex)
            {
                TotalStationTransformPositionInfoList transforms = GetCachedTransforms(sourceTotalStationSetupIndex, destTotalStationSetupIndex);

                if (transforms != null)
                {
                    var p = new QuadaLor.Core.NET.Coord(pos);
                    p = transforms.ConvertPosition(p);
                    return p;
                }
            }
            return pos;
        }

        /// <summary>
        /// Returns a new empty setup without adding it to this list.
        /// </summary>
        public ITotalStationSetup AddNewSetup()
        {
            return new TotalStationSetup();
        }
    }
}
