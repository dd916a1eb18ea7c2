/*
 * Presents the channel positions of one antenna array as a bindable list of per-channel view
 * models, writing all edits straight through to the wrapped configuration. Item subscriptions are
 * kept in step with insertions, removals and clears, so that any channel X change is re-raised as
 * a WidthBetweenOuterChannels change. The placement type, receiver id and receiver count setters
 * pull per-receiver defaults from CoreService to adjust the channel separation. SetReceiverCount
 * adds or removes channels in pairs and re-spaces them. In Mixed placement this list holds only
 * the even-indexed channels, while the wrapped configuration holds all of them.
 */
using System;
using QuadaLor.Core;
using RaptorData;
using System.ComponentModel;
using System.Linq;


namespace Talon.ViewModels
{
    /// <summary>
    /// used in channel configuration grid in the antenna settings panel
    /// </summary>
    public class ChannelConfigListViewModel : BindingList<ChannelConfigViewModel>, INotifyPropertyChanged
    {
        /// <summary>
        /// Wrapped configuration: the source of every value here, and the list that
        /// SetReceiverCount and SetPrismOffsetFromCenter index directly.
        /// </summary>
        private readonly IChannelConfigurationForArray baseList;

        public event PropertyChangedEventHandler? PropertyChanged;

        protected override void InsertItem(int index, ChannelConfigViewModel item)
        {
            base.InsertItem(index, item);
            // Subscribing after insertion keeps one handler per contained item; RemoveItem and
            // ClearItems undo it.
            item.PropertyChanged += Item_PropertyChanged;
        }

        protected override void RemoveItem(int index)
        {
            // Unsubscribed before removal because the item can no longer be reached by index
            // afterwards, and a removed item must stop raising list events.
            this[index].PropertyChanged -= Item_PropertyChanged;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var vm in this)
            {
                vm.PropertyChanged -= Item_PropertyChanged;
            }
            base.ClearItems();
        }

        private void Item_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Only XposRelative changes are relayed, as WidthBetweenOuterChannels; every other
            // property name is ignored.
            if (e.PropertyName == "XposRelative")
            {
                OnPropertyChanged("WidthBetweenOuterChannels");
            }
        }


        /// <summary>
        /// based on existing channelDef configuration
        /// </summary>
        public ChannelConfigListViewModel(IChannelConfigurationForArray list)
        {
            this.baseList = list;
            int chIndex = 0;
            // A uint.MaxValue receiver id always forces Mixed placement, here and in the
            // ReceiverId setter.
            if (list.ReceiverId == uint.MaxValue)
            {
                list.ArrayPlacementType = ArrayPlacementTypeEnum.Mixed;
            }

            foreach (var p in list)
            {
                // In Mixed mode only even-indexed channels (0, 2, 4, ...) stay active and get
                // a view model. So this list holds half of the underlying channels, e.g. 3 of 6.
                if (list.ArrayPlacementType != ArrayPlacementTypeEnum.Mixed || chIndex % 2 == 0)
                {
                    // Active is written for every channel, so construction also resets any earlier
                    // active flags to match the placement type.
                    p.Active = true;
                    Add(new ChannelConfigViewModel(p));
                }
                else
                {
                    p.Active = false;
                }

                chIndex++;
            }
        }

        public double AntennaSeparation
        {
            get { return this.baseList.RxTxSeparation; }
            set { this.baseList.RxTxSeparation = value; }
        }

        public ArrayPlacementTypeEnum ArrayPlacementType
        {
            get
            {
                return this.baseList.ArrayPlacementType;
            }
            set
            {
                if (this.baseList.ArrayPlacementType != value)
                {
                    // Defaults are looked up before the type is changed, because oldProp must come
                    // from the current placement type. newSeparation stays 0, leaving the
                    // separation as it is, when no separation is set or no defaults exist.
                    double newSeparation = 0;

                    if (this.ChannelSeparation > 0)
                    {
                        var defViewModel = CoreService.GetDefaultsForReceiverType(this.ReceiverId);

                        if (defViewModel != null)
                        {
                            var oldProp = defViewModel[this.baseList.ArrayPlacementType];
                            var newProp = defViewModel[value];
                            if (oldProp != null && newProp != null)
                            {
                                newSeparation = ChannelSeparationForNewSettings(oldProp, newProp);
                            }
                        }
                    }

                    this.baseList.ArrayPlacementType = value;

                    if (newSeparation > 0)
                    {
                        // Assigned through the property so that ChannelSeparation listeners are
                        // notified.
                        ChannelSeparation = newSeparation;
                    }
                }
            }
        }

        /// <summary>
        /// in meters
        /// </summary>
        public double ChannelSeparation
        {
            get { return this.baseList.ChannelSeparation; }
            set
            {
                if (value != this.baseList.ChannelSeparation)
                {
                    this.baseList.ChannelSeparation = value;
                    OnPropertyChanged("ChannelSeparation");
                }
            }
        }

        /// <summary>
        /// Negates the first channel's X plus half the outer width, rounded to 3 decimals. For
        /// example, a first channel at -0.75 and a width of 1.5 give 0, and a first channel at 0
        /// and a width of 1.0 give -0.5. An empty list gives 0.
        /// </summary>
        public double CentreX { get { if (this.Count == 0) { return 0; } return -Math.Round(this[0].XposRelative + this.WidthBetweenOuterChannels / 2, 3); } }

        public IChannelConfigurationForArray InnerList { get { return this.baseList; } }

        public string Name { get { return this.baseList.Name; } set { this.baseList.Name = value; } }

        public double PhysicalWidth
        {
            get
            {
                double chSep;

                if (this.ChannelSeparation == 0)
                {
                    chSep = 0;
                }
                else
                {
                    chSep = this.ChannelSeparation;
                }

                // Two separations per receiver plus two more, e.g. separation 0.25 with 3
                // receivers gives 0.25 * 8 = 2.0; a zero separation gives 0.
                return chSep * ((ReceiverCount + 1) * 2);
            }
        }

        /// <summary>
        /// Uses First(), so at least one channel must exist; the Y is negated as in
        /// SetPrismOffsetFromCenter.
        /// </summary>
        public PointD PrismOffsetFromCentre { get { return new PointD(this.CentreX, -this.baseList.First().YposRelative); } }

        public int ReceiverCount { get { return this.baseList.ReceiverCount; } }

        public uint ReceiverId
        {
            get { return this.baseList.ReceiverId; }
            set
            {
                if (this.baseList.ReceiverId != value)
                {
                    double newSeparation = 0;

                    //if user leaves the simulation receiver type, switch placement type away from only center
                    if (value != uint.MaxValue && ArrayPlacementType == ArrayPlacementTypeEnum.Mixed)
                    {
                        // Assigned through the property, so the placement setter may also adjust
                        // the separation from the defaults of the receiver id still in place.
                        ArrayPlacementType = ArrayPlacementTypeEnum.EvenlySpaced;
                    }

                    // Receiver defaults are applied only to placement types other than EvenlySpaced
                    // and Mixed, and only when a separation is already set.
                    if (this.ChannelSeparation > 0 && this.baseList.ArrayPlacementType != ArrayPlacementTypeEnum.EvenlySpaced && this.baseList.ArrayPlacementType != ArrayPlacementTypeEnum.Mixed)
                    {
                        var defViewModel = CoreService.GetDefaultsForReceiverType(value);

                        if (defViewModel != null)
                        {
                            var prop = defViewModel[this.baseList.ArrayPlacementType];

                            if (prop != null)
                            {
                                newSeparation = prop.ChannelWidth;
                                this.AntennaSeparation = prop.AntennaSeparation;
                            }
                        }
                    }

                    // Stored before forcing Mixed, so that the placement setter looks up defaults
                    // for the new receiver id.
                    this.baseList.ReceiverId = value;

                    if (value == uint.MaxValue)
                    {
                        ArrayPlacementType = ArrayPlacementTypeEnum.Mixed;
                    }

                    if (newSeparation > 0)
                    {
                        ChannelSeparation = newSeparation;
                    }
                }
            }
        }

        public double WidthBetweenOuterChannels { get { return this.baseList.WidthBetweenOuterChannels; } }

        public double YposRelative
        {
            get
            {
                if (this.baseList.Count > 0)
                {
                    // All channels share one Y, so the first one stands for the array; an empty
                    // configuration reports 0.
                    return this.baseList[0].YposRelative;
                }
                return 0;
            }
            set
            {
                for (int i = 0; i < this.baseList.Count; i++)
                {
                    this.baseList[i].YposRelative = value;
                }
            }
        }

        /// <summary>
        /// sets default values in antenna settings according to selected receiver type and also sets default channel separation
        /// </summary>
        public void SetDefaultValuesForChannelType()
        {
            // If the current placement type has no defaults, falls back to the entry for the
            // enum's default value; either way it then sets the antenna separation directly.
            var defViewModel = CoreService.GetDefaultsForReceiverType(this.baseList.ReceiverId);

            if (defViewModel != null)
            {
                double defaultChannelWidth;
                var placeType = defViewModel[this.ArrayPlacementType];

                if (placeType != null)
                {
                    defaultChannelWidth = placeType.ChannelWidth;
                    this.baseList.RxTxSeparation = (double)placeType.AntennaSeparation;
                }
                else
                {
                    defaultChannelWidth = defViewModel[default(ArrayPlacementTypeEnum)].ChannelWidth;
                    this.baseList.RxTxSeparation = (double)defViewModel[default(ArrayPlacementTypeEnum)].AntennaSeparation;
                }
                // The separation is only raised, never lowered. With a default of 0.3, a current
                // 0.4 stays and a current 0.2 becomes 0.3; a zero default changes nothing.
                if (defaultChannelWidth != 0 && this.ChannelSeparation < defaultChannelWidth)
                {
                    this.ChannelSeparation = defaultChannelWidth;
                }
            }
        }

        public void SetPrismOffsetFromCenter(double x, double y)
        {
            if (this.baseList.Count > 0)
            {

                if (x != this.CentreX)
                {
                    // Shifting every channel by the difference moves CentreX onto x. With CentreX
                    // 0 and x 0.2, each X drops by 0.2, so CentreX becomes 0.2 as long as the
                    // outer width is unchanged by the shift. Positions are rounded to 4 decimals.
                    double diff = x - this.CentreX;
                    foreach (var ch in this.baseList)
                    {
                        ch.XposRelative -= diff;
                        ch.XposRelative = Math.Round(ch.XposRelative, 4);
                    }
                }

                var yPosRelative = this.baseList[0].YposRelative;

                // The offset's y is the negated channel Y, so every channel gets -y; an empty
                // configuration is left untouched.
                if (y != -yPosRelative)
                {
                    foreach (var ch in this.baseList)
                    {
                        ch.YposRelative = -y;
                    }
                }
            }
        }


        public void SetReceiverCount(int receiverCount)
        {
            bool symmetricArray = false;

            // Whether the array is symmetric about 0 is decided before any change. Zero or one
            // listed channel counts as symmetric; otherwise the first X, rounded to 3 decimals,
            // must mirror the last, e.g. -0.375 and 0.375.
            if (this.Count <= 1 || (this.Count > 1 && -Math.Round(this.baseList[0].XposRelative, 3) == Math.Round(this.baseList[this.Count - 1].XposRelative, 3)))
            {
                symmetricArray = true;
            }
            else if (this.Count == 1 && this.baseList[0].XposRelative == 0)
            {
                symmetricArray = true;
            }



            if (this.baseList.ReceiverCount < receiverCount)
            {
                // Remembers the old count so that, for an asymmetric array, only the channels
                // added after it are positioned.
                int chSepraIndex = this.Count;

                double chSepra = 0;

                // Spacing for new channels is the current separation if set. Otherwise it comes
                // from the receiver defaults for this placement type or the default enum entry, or
                // else the average spacing of the existing channels, and it is 0.25 when all of
                // these give 0.
                if (this.ChannelSeparation == 0)
                {
                    var vm = CoreService.GetDefaultsForReceiverType(this.ReceiverId);

                    if (vm != null)
                    {
                        var placeType = vm[this.ArrayPlacementType];
                        if (placeType != null)
                        {
                            chSepra = placeType.ChannelWidth;
                        }
                        else
                        {
                            chSepra = vm[default(ArrayPlacementTypeEnum)].ChannelWidth;
                        }
                    }
                    else
                    {
                        if (this.Count > 1)
                        {
                            chSepra = (this.baseList[this.Count - 1].XposRelative - this.baseList[0].XposRelative) / (this.Count - 1);
                        }
                    }

                    if (chSepra == 0)
                    {
                        chSepra = 0.25;
                    }
                }
                else
                {
                    chSepra = this.ChannelSeparation;
                }

                // Each receiver adds two channels to both the wrapped list and this list, until
                // ReceiverCount equals receiverCount; each new view model wraps the entry just
                // added.
                while (this.baseList.ReceiverCount < receiverCount)
                {
                    this.baseList.Add(new RaptorData.ChannelPositionsInfo(0, 0));
                    Add(new ChannelConfigViewModel(this.baseList[this.baseList.Count - 1]));

                    this.baseList.Add(new RaptorData.ChannelPositionsInfo(0, 0));
                    Add(new ChannelConfigViewModel(this.baseList[this.baseList.Count - 1]));

                    this.baseList.ReceiverCount++;
                }

                if (this.Count > 1)
                {
                    if (symmetricArray)
                    {
                        // Symmetric arrays are re-spaced evenly around 0. With spacing 0.25 and 4
                        // channels, the first sits at -0.375 and the rest at -0.125, 0.125 and
                        // 0.375.
                        this.baseList[0].XposRelative = -(chSepra / 2) * (this.Count - 1);

                        for (int i = 1; i < this.Count; i++)
                        {
                            this.baseList[i].XposRelative = this.baseList[i - 1].XposRelative + chSepra;
                        }
                    }
                    else
                    {
                        for (int i = chSepraIndex; i < this.Count; i++)
                        {
                            // Asymmetric arrays keep their existing positions and continue from
                            // the last old channel in steps of the spacing.
                            this.baseList[i].XposRelative = this.baseList[i - 1].XposRelative + chSepra;
                        }
                    }
                }
            }

            if (this.Count > receiverCount * 2)
            {
                // Spacing is taken from the current outer spread before removal, e.g. 6 channels
                // from -0.625 to 0.625 give 1.25 / 5 = 0.25.
                double chSepra = (this.baseList[this.Count - 1].XposRelative - this.baseList[0].XposRelative) / (this.Count - 1);
                int removeChCount = this.Count - (receiverCount * 2);
                // Channels from index receiverCount * 2 onward are removed from both lists.
                // RemoveAt is repeated at the same index because later items shift down.
                this.baseList.RemoveRange(receiverCount * 2, removeChCount);

                while (removeChCount > 0)
                {
                    this.RemoveAt(receiverCount * 2);
                    removeChCount--;
                }

                if (this.Count > 1)
                {
                    if (symmetricArray)
                    {
                        // Re-centring the previous example down to 2 receivers leaves 4 channels
                        // at -0.375, -0.125, 0.125 and 0.375.
                        this.baseList[0].XposRelative = -(chSepra / 2) * (this.Count - 1);

                        for (int i = 1; i < this.Count; i++)
                        {
                            this.baseList[i].XposRelative = this.baseList[i - 1].XposRelative + chSepra;
                        }
                    }
                }

                this.baseList.ReceiverCount = receiverCount;
            }
        }

        void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private double ChannelSeparationForNewSettings(DefaultsPerReceiverId.PropertyPerPlacementType oldProp, DefaultsPerReceiverId.PropertyPerPlacementType newProp)
        {
            // Rounding to 5 decimals lets a separation still equal to the old default be
            // recognised.
            var currentSepRounded = Math.Round(this.ChannelSeparation, 5);

            // Returns the new default when the old default was in use or the new one is wider,
            // e.g. old 0.3, new 0.5 and current 0.3 give 0.5. It also returns the new default when
            // the current value is below the old default, e.g. old 0.6, new 0.2 and current 0.4
            // give 0.2. A custom value above both, such as 0.8, yields 0, which callers treat as
            // keep.
            if (currentSepRounded == oldProp.ChannelWidth || newProp.ChannelWidth > this.ChannelSeparation)
            {
                return newProp.ChannelWidth;
            }
            else
            {
                if(this.ChannelSeparation < oldProp.ChannelWidth)
                {
                    return newProp.ChannelWidth;
                }
            }

            return 0;
        }
    }
}
