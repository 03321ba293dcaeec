using System;
using System.Collections.Generic;

namespace Renridor.CardioGX.Engine.OnlineMode
{
    /// <summary>
    /// The order in which transmitter status values are added to the enum value determines the relative priority of those status values.
    ///
    /// Earlier values in the enum have lower "weight" relative to later values and will be overwritten by those codes if the later value
    /// occurs. For instance, transmitter status OK will always take a lower priority than memory full
    /// </summary>
    public class TransmitterOnlineStatus
    {
        /// <summary>
        /// Online transmitter status
        /// </summary>
        [Flags]
        public enum State
        {
            /// <summary>
            /// All transmitter hardware functions configured correctly
            /// </summary>
            OK = 0x00,

            /// <summary>
            /// Battery status is okay but not optimal
            /// </summary>
            BatteryLow = 0x01,

            /// <summary>
            /// Transmitter memory is getting full
            /// </summary>
            MemoryLow = 0x02,

            /// <summary>
            /// No pulse rate received from the device affixed to the user's thoracic cavity
            /// </summary>
            OutOfRange = 0x04,

            /// <summary>
            /// Transitter battery completely discharged, will likely need to be replaced soon
            /// </summary>
            BatteryCritical = 0x08,

            /// <summary>
            /// Transmitter memory either full or corrupted
            /// </summary>
            MemoryFull = 0x10,

            /// <summary>
            /// Pulse sensor device sending data but indicating poor or no pulse
            /// </summary>
            NoPulse = 0x20


        }

        /// <summary>
        /// Holds any mix of the State flags. OK is zero, so the status reads OK only when no flag
        /// is set.
        /// </summary>
        private State _state;               // State flags of online transmitter status
        private int _batteryLifePercent = 100;// Percent battery life remaining

        /// <summary>
        /// A new status starts with no flags set, and BatteryLifePercent starts at 100 from its
        /// field initializer.
        /// </summary>
        public TransmitterOnlineStatus()
        {
            _state = State.OK;
        }

        /// <summary>
        /// Bitwise operator (represents high priority to low priority).
        /// </summary>
        public State Status
        {
            get
            {
                return _state;
            }
        }

        /// <summary>
        /// No range check is made here, so values outside 0 to 100 are stored as given.
        /// </summary>
        public int BatteryLifePercent
        {
            get
            {
                return _batteryLifePercent;
            }
            set
            {
                _batteryLifePercent = value;
            }
        }

        // -----------------------------------------------------------------------------
        // We return a bool rather than an enum because it's a super obvious calculation
        // and returning an enum would make the code messy.
        // -----------------------------------------------------------------------------
        public Boolean BatteryLow
        {
            get
            {
                // The masked compare tests one flag and ignores whatever else is set. For example,
                // with BatteryLow and OutOfRange both set (0x05), this returns true.
                return (_state & State.BatteryLow) == State.BatteryLow;
            }

            set
            {
                if (value)
                {
                    _state |= State.BatteryLow;
                }
                else
                {
                    _state &= ~State.BatteryLow;
                }
            }
        }
        
        // -----------------------------------------------------------------------------
        // We return a bool rather than an enum because it's a super obvious calculation
        // and returning an enum would make the code messy.
        // -----------------------------------------------------------------------------
        public Boolean BatteryCritical
        {
            get
            {
                return (_state & State.BatteryCritical) == State.BatteryCritical;
            }

            set
            {
                if (value)
                {
                    _state |= State.BatteryCritical;
                    // Setting BatteryCritical clears BatteryLow, so only the more serious battery
                    // state is reported. Clearing BatteryCritical does not bring BatteryLow back;
                    // that flag stays off until it is set again.
                    _state &= ~State.BatteryLow ;
                }
                else
                {
                    _state &= ~State.BatteryCritical;
                }
            }
        }
        
        // -----------------------------------------------------------------------------
        // We return a bool rather than an enum because it's a super obvious calculation
        // and returning an enum would make the code messy.
        // -----------------------------------------------------------------------------
        public Boolean MemoryLow
        {
            get
            {
                return (_state & State.MemoryLow) == State.MemoryLow;
            }

            set
            {
                if (value)
                {
                    _state |= State.MemoryLow;
                }
                else
                {
                    _state &= ~State.MemoryLow;
                }
            }
        }
        
        // -----------------------------------------------------------------------------
        // We return a bool rather than an enum because it's a super obvious calculation
        // and returning an enum would make the code messy.
        // -----------------------------------------------------------------------------
        public Boolean MemoryFull
        {
            get
            {
                return (_state & State.MemoryFull) == State.MemoryFull;
            }

            set
            {
                if (value)
                {
                    _state |= State.MemoryFull;
                    // Setting MemoryFull clears MemoryLow so the milder memory warning does not
                    // stay alongside it. Clearing MemoryFull later leaves MemoryLow off.
                    _state &= ~State.MemoryLow;
                }
                else
                {
                    _state &= ~State.MemoryFull;
                }
            }
        }
        
        // -----------------------------------------------------------------------------
        // We return a bool rather than an enum because it's a super obvious calculation
        // and returning an enum would make the code messy.
        // -----------------------------------------------------------------------------
        public Boolean OutOfRange
        {
            get
            {
                return (_state & State.OutOfRange) == State.OutOfRange;
            }

            set
            {
                if (value)
                {
                    _state |= State.OutOfRange;
                }
                else
                {
                    _state &= ~State.OutOfRange;
                }
            }
        }

        // -----------------------------------------------------------------------------
        // We return a bool rather than an enum because it's a super obvious calculation
        // and returning an enum would make the code messy.
        // -----------------------------------------------------------------------------
        public Boolean NoPulse
        {
            get
            {
                return (_state & State.NoPulse) == State.NoPulse;
            }

            set
            {
                if (value)
                {
                    _state |= State.NoPulse;
                    // Setting NoPulse clears OutOfRange, so the two never show together after this
                    // setter runs. Setting OutOfRange afterwards does not clear NoPulse, so both
                    // can end up set if that order is used.
                    _state &= ~State.OutOfRange;
                }
                else
                {
                    _state &= ~State.NoPulse;
                }
            }
        }
    }
    
    /// <summary>
    /// Information about a marker in an online training session
    /// </summary>
    public class OnlineExerciseMarker
    {
        protected DateTime _trainingTime;    // Time it was marked
        protected String _note;                 // Note associated with marker

        /// <summary>
        /// Private default constructor
        /// </summary>
        private OnlineExerciseMarker()
        {
        }

        /// <summary>
        /// Construct an online marker
        /// </summary>
        /// <param name="markerTime">time marker placed in online session</param>
        /// <param name="markerNote">note associated with marker</param>
        public OnlineExerciseMarker(DateTime markerTime, String markerNote)
        {
            // We cut of the datetime here so we can never have a comparison failure later
            _trainingTime = Common.CutDateTime(markerTime, Common.TimeCutThreshold.Milliseconds);
            _note = markerNote;
        }

        /// <summary>
        /// Note associated with marker
        /// </summary>
        public String Note
        {
            get
            {
                return _note;
            }
            set
            {
                _note = value;
            }
        }

        /// <summary>
        /// Time marker placed in online exercise session
        /// </summary>
        public DateTime MarkerTime
        {
            get
            {
                return _trainingTime;
            }
            set
            {
                // The time is cut here as well as in the constructor, so MarkerTime always holds a
                // cut value whichever way it was set.
                _trainingTime = Common.CutDateTime(value, Common.TimeCutThreshold.Milliseconds);
            }
        }

        /// <summary>
        /// Return whether this marker and another exercise marker are the same.
        /// </summary>
        /// <param name="obj">other exercise</param>
        /// <returns>Whether the two exercises are the same (at the recording level of detail)</returns>
        public override Boolean Equals(Object obj)
        {
            OnlineExerciseMarker onlineMarker = obj as OnlineExerciseMarker;

            // Two markers are equal when their times match after the cut to milliseconds. The note
            // is not compared, so markers at the same time with different notes count as equal.
            if ((onlineMarker != null) && (_trainingTime.Equals(onlineMarker._trainingTime)))
            {
                return true;
            }

            return false;
        }


        public override String ToString()
        {
            return "OnlineExerciseMarker: TrainingTime: " + _trainingTime + " Note: " + _note + "\n";
        }

        public override Int32 GetHashCode()
        {
            // The hash comes from object identity and not from the marker time. Two markers that
            // Equals calls equal can hash differently, so hash-based collections will not treat
            // them as the same key.
            return base.GetHashCode();
        }
    }

    // -----------------------------------------------------------------------------
    // A det of online exercise markers
    // -----------------------------------------------------------------------------
    public class OnlineExerciseMarkerCollection : List<OnlineExerciseMarker>
    {
        // -----------------------------------------------------------------------------
        // Sort the markers in ascending time order (oldest markers first)
        // -----------------------------------------------------------------------------
        protected void Sort()
        {
            // The comparison uses MarkerTime only, so markers with equal times compare as 0. List
            // sorting is not stable, so their relative order is not fixed.
            this.Sort(delegate(OnlineExerciseMarker marker1, OnlineExerciseMarker marker2)
            {
                if (marker1.MarkerTime > marker2.MarkerTime)
                    return 1;
                else if (marker1.MarkerTime < marker2.MarkerTime)
                    return -1;
                else
                    return 0;
            });
        }

        // -----------------------------------------------------------------------------
        // Add the marker to the list of markers, enforcing uniqueness in the marker list
        // and ensuring they're sorted by time.
        // -----------------------------------------------------------------------------
        public new void Add(OnlineExerciseMarker onlineMarker)
        {
            // IndexOf uses the overridden Equals, so a marker whose cut time matches one already
            // in the list is rejected whatever its note says. A null marker also gets here;
            // IndexOf finds no match for it, so it is added.
            if (this.IndexOf(onlineMarker) != -1)
            {
                throw new Team2EngineOnlineModeException("OnlineMarker with that DateTime has already exist");
            }
            else
            {
                base.Add(onlineMarker);
                // The whole list is re-sorted after every add, so insertion order never matters
                // and the list stays oldest first.
                Sort();
            }
        }

        // -----------------------------------------------------------------------------
        // Find a particular marker by its time in the training session
        // -----------------------------------------------------------------------------
        public OnlineExerciseMarker FindByDateTime(DateTime time)
        {
            List<OnlineExerciseMarker> exerciseMarkers = this.FindAll(delegate (OnlineExerciseMarker onlineExerciseMarker)
            {
                // Both sides are cut to milliseconds before comparing, so the lookup matches the
                // same way Equals does.
                return (DateTime.Compare(Common.CutDateTime(time, Common.TimeCutThreshold.Milliseconds),
                                         Common.CutDateTime(onlineExerciseMarker.MarkerTime, Common.TimeCutThreshold.Milliseconds)) == 0);
            });

            // When no marker matches, null is returned rather than throwing.
            if (exerciseMarkers.Count == 0)
            {
                return null;
            }
            else if (exerciseMarkers.Count == 1)
            {
                return exerciseMarkers[0];
            }
            else
            {
                // More than one match can only happen if markers were put in without going through
                // Add, for example by changing MarkerTime on a marker already in the list, because
                // Add refuses duplicate times.
                throw new ArgumentException("Multiple exercise found with the same id");
            }
        }

        /// <summary>
        /// This indexer looks markers up by time and returns null when none matches. The
        /// position-based indexer from List stays available for integer indexes.
        /// </summary>
        public new OnlineExerciseMarker this[DateTime time]
        {
            get
            {
                DateTime cuttime = Common.CutDateTime(time, Common.TimeCutThreshold.Milliseconds);
                return FindByDateTime(cuttime);
            }
        }
    }
    // EndClass: OnlineExerciseMarkerCollection
}
