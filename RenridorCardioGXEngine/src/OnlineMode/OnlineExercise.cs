using System;
using System.Collections.Generic;

using Renridor.CardioGX.Engine.Calculations;
using Renridor.CardioGX.Engine.Diagnostics;

using Renridor.CardioGX.Engine.Intervals;
using Renridor.CardioGX.Engine.Hardware;

using Renridor.Team2.Communication.Interface;
using SportZoneType = Renridor.CardioGX.Engine.DAL.SportZonesType;

namespace Renridor.CardioGX.Engine.OnlineMode
{
    /**
     * @brief Class holds data, which were sent by transmitter against the player during exercise/session. To be compatible with offline exercise delivers corresponding interface
     *
     *  This class is a container of results and readings of an Online sports exercise.
     *  The class automatically calculates all the data, like statistics and E&E.
     *
     **/
    public class OnlineExercise : ITimeIntervalReadOnly
    {
		/**
		 * @brief Used for synchronization
		 */
		private readonly object _syncRoot = new object();

		/**
		 * @brief Internally it contains zero time of exercise files where "datetime" = zero time + samples time
		 *
		 **/
		private DateTime _onlineExerciseStartTime = DateTime.MinValue;

		/**
		 * @brief Contains first data sample local PC datetime of exercise files where "datetime" = zero time + samples time
		 *
		 **/
		private DateTime _onlineDataStartTime = DateTime.MinValue;

		/**
		 * @brief Contains transmitter time of first data sample
		 *
		 **/
		private DateTime _onlineDataSessionStartTime = DateTime.MinValue;

		/**
		 * @brief Zero time of saved online exercise = "stop time" in GXD file.
		 **/
		private DateTime _onlineExerciseStopTime = DateTime.MaxValue;

		/**
		 * @brief  internal history of last received samples marker,
		 **/
		private DateTime _prevLastSampleTime = DateTime.MinValue;

		/**
		 * @brief Contains transmitter start time of current dataframe
		 *
		 * OnTransmitterOnlineData: transmitted start time, estimated by _transmitterFileStartTime from previous dataframe
		 * OnInstantData: The transmitter start time from notify message
		 */
		private DateTime _transmitterFileStartTimeEx = DateTime.MinValue;

		/**
		 * @brief Private variable to store transmitter header record time stamp.
		 *
		 */
		private DateTime _transmitterFileStartTime = DateTime.MaxValue;

		private const int MAX_HR_EXCEED_TIME_SEC = 3;

		/**
		 * @brief Time when HR is above max HR
		 *
		 */
		private DateTime _maxHRExceedTime = DateTime.MinValue;

		/**
		 * @brief Contains the time when ohr tx header is requested by using hottouch function call.
		 *
		 */
		private DateTime _txHeaderRequestTimestamp = DateTime.MinValue;

		/**
		 * @brief Time difference between session time line & real time line
		 *
		 */
		private TimeSpan _timeShiftLocal = new TimeSpan(0);

		/**
		 *  @brief Internal raw HR semi online buffer for instant data calculations and display
		 *
		 **/
		private List<int> _semiOnlineDataHR = new List<int>();

		/**
		 *  @brief Internal raw time semi online buffer for instant data calculations and display
		 *
		 **/
		private List<int> _semiOnlineDataTime = new List<int>();

		/**
		 * @brief Semi online last receive time (pc time)
		 */
		private DateTime _semiOnlineLastReceiveTime = DateTime.MinValue;
		
		/**
		 * @brief Online last dataframe receive time
		 *
		 */
		private DateTime _onlineDataLastReceiveTime = DateTime.MaxValue;

		/**
		 * @brief Session start time (dataframe time) deference between transmitter file header and session start
		 *
		 */
		private TimeSpan _transmitterHeaderTimeDiff = TimeSpan.MinValue;

		/**
		 * @brief Time shifting estimation between PC and transmitter
		 *
		 * OnTransmitterOnlineData: pc receive time &  transmitted time (estimated by _transmitterFileStartTime from previous dataframe)
		 */
		private TimeSpan _transmitterTimeDiff = TimeSpan.MinValue;

		/**
		 * @brief Last online datato UI event args
		 */
		private OnlineDataToUIEventsArgs _lastDataToUI = new OnlineDataToUIEventsArgs();
        public object SyncRoot
        {
            get { return _syncRoot; }
        }

		/**
		 * @brief Count of sent RR pairs (samples without errors!)
		 * @since 2.0.1.2
		 */
		internal int RRRawCount
		{
			get { return _rrRawCount; }
			set { _rrRawCount = value; }
		}

		/**
		 * @brief Count of erroneous readings
		 * @since 2.0.1.2
		 */
		internal int InvalidCount
		{
			get { return _invalidCount; }
			set { _invalidCount = value; }
		}

		/**
		 * @brief Count of zero HR readings
		 * @since 2.0.1.2
		 */
		internal int ZeroHRCount
		{
			get { return _zeroHRCount; }
			set { _zeroHRCount = value; }
		}

        /**
         * @brief Internal enumeration. Online exercise, receives data from H1 device.
         *
         * This type is used to select a state that can be received.
         * The device making a connection to Bodyreceiver always sends semi online packets whereas after GXD transferes starts
         * that state bloks off semi online packets
         *
         * Possible values:
         *      SemiOnline: During online exercise device has not yet tranfer GXD files
         *      Online: device transferers are OK
         *
        **/
        internal enum OnlineExerciseStates
        {
            SemiOnline,
            Online
        }

		/**
		*  @brief Internal online exercise transmitter's state variable
		*
		**/
		private OnlineExerciseStates _transmitterState;
		internal OnlineExerciseStates TransmitterState
		{
			get { return _transmitterState; }
			set
			{
				lock (_syncRoot)
				{
					_transmitterState = value;
				}
			}
		}

		/**
		 * @brief Online exercise running state
		 *
		 * This value tell if exercise status and what method or what is allow to do with exercise.
		 * Corresponds to status "ongoing" */
		public OnlineExerciseStatus OnlineExerciseStatus
		{
			get { return _status; }
		}

		/**
		 * @brief Internal to holds online curve data class instance
		 */
		private CurveData _onlineCurveData;

		/**
		 * @brief Training load calculator instance. It is not null only when maximum 1 sport zone is created and it's limits are the same as players's data.
		 * @since 2.0.1.2
		 */
		private TrainingLoadOnlineCalculator _trainingLoadCalculator = null;

		/**
		 * @brief Updating training load calculator instance with new limits of maximum 1 sport zone
		 * @since 2.0.1.2
		 */
		private void InitTrainingLoadCalculator()
		{
			if (_trainingLoadCalculator != null)
			{
				_trainingLoadCalculator.Dispose();
				_trainingLoadCalculator = null;
			}

			// The calculator is rebuilt from player data on every init. A failure leaves it null,
			// and the statistics then run without training load.
			if (_calculateEnergy)
			{
				try
				{
					_trainingLoadCalculator = new TrainingLoadOnlineCalculator(_player.Age, _player.Sex, _player.VO2Max.Value, _player.MinHR, _player.MaxHR,
						_player.Weight, ExerciseDataType.HR_1, (byte)_player.AnaerobicThreshold);
					_trainingLoadCalculator.CalculateTL(_dataToShowHR, ExerciseDataType.HR_1);
				}
				catch (Exception e)
				{
					_trainingLoadCalculator = null;
					Diagnostics.Logger.HandleException(e);
				}
			}
		}

		/**
		 * @brief Updating kcal calculator instance with new data
		 * 
		 * Note: the calculator is the cleared every time the calories are not calculated.
		 * In any other case the calculator is being initialized once but only synchronized with every data point
		 * @since 2.0.1.2
		 */
		private void InitKCalCalculator()
		{
			if (_kcalCalculator != null)
			{
				_kcalCalculator.Dispose();
				_kcalCalculator = null;
			}

			if (_calculateEnergy)
			{
				try
				{
					_kcalCalculator = new KCalOnlineCalculator(_player.Age, _player.Sex, _player.VO2Max, _player.MinHR, _player.MaxHR,
						_player.Weight, _player.Height, ExerciseDataType.HR_1);

					// The calculator is always created, but it is seeded with past HR only while a
					// session is recording.
					if (AllowKCalAndTLCalculation())
						_kcalCalculator.CalculateKCal(_dataToShowHR, ExerciseDataType.HR_1);
				}
				catch (Exception e)
				{
					_kcalCalculator = null;
					Logger.HandleException(e);
				}
			}
		}

		/**
		 * @brief Our semi online transmitter sends file header partialy. Finalize timing
		 * @since 2.0.1.2
		 */
		public OnlineDataToUIEventsArgs OnTransmitterOnlineFileHeader(DateTime transmitterFileStartTime)
		{
            // A header can arrive at any time; once Finished, it is ignored so that the stored
            // results do not change.
            lock (_syncRoot)
            {
				if (_status == OnlineExerciseStatus.Finished)
					return null;

				// The boundary values are the class's "unset" sentinels, so a header carrying
				// either one is rejected and only logged.
				if (transmitterFileStartTime > DateTime.MinValue && transmitterFileStartTime < DateTime.MaxValue)
				{
					_transmitterFileStartTime = transmitterFileStartTime;
					_is_header_time_received = true;
					// The per-frame start time only moves forward; an older header never rewinds
					// it.
					if (_transmitterFileStartTimeEx < transmitterFileStartTime)
						_transmitterFileStartTimeEx = transmitterFileStartTime;

					// The first valid header switches to Online and replays the buffered
					// semi-online samples as one frame. Clearing the buffers first stops that
					// frame from being buffered again.
					if (_transmitterState == OnlineExerciseStates.SemiOnline)
					{
						// Finalize adding
						_transmitterState = OnlineExerciseStates.Online;
						TransmitterOnlineDataEventArgs semi_e = null;
						if (_status == OnlineExerciseStatus.Ongoing && _semiOnlineDataTime.Count > 0)
						{
							int[][] read = new int[2][];
							read[0] = _semiOnlineDataTime.ToArray();
							read[1] = _semiOnlineDataHR.ToArray();
							semi_e = new TransmitterOnlineDataEventArgs(TxAddress, 0, _semiOnlineDataHR.Count, read, _semiOnlineLastReceiveTime);
						}
						_semiOnlineDataHR.Clear();
						_semiOnlineDataTime.Clear();
						_semiOnlineLastReceiveTime = DateTime.MinValue;
						// The replay goes through AddExerciseDataEx while this lock is held; the
						// lock is re-entrant, so this does not deadlock.
						if (_status == OnlineExerciseStatus.Ongoing && semi_e != null && semi_e.Count > 0)
						{
							// Do not allow semi online data after file written
							return AddExerciseDataEx(semi_e);
						}
					}
				}
				else
				{
					string logmsg = "OnTransmitterOnlineFileHeader: tx=" + TxAddress + " (" + TxAddress.ToString("X") + ")" +
						", file_start=" + transmitterFileStartTime + ", status=" + _status + ", transmitterState=" + _transmitterState;
					logmsg += ", file_start is out of DateTime range!";
					LogWriter.AddMessage(logmsg);
				}
				return null;
			}
		}

        /**
	     * @brief Return the exercise effective data in HR family types and with current sport zone limits.
	     * @return Exercise effective RR data or empty if exercise is not finished
	     * @since 2.0.1.0
	     */
        public ExerciseDataCollection EffectiveDataRR
        {
            get
            {
                // Effective data exists only after StopExercise. Before that, an empty collection
                // of the right type is returned rather than null.
                if (_status != OnlineExerciseStatus.Finished)
                    return new ExerciseDataCollection(ExerciseDataType.RR);
                return (_exerciseEffectiveDataRR ?? new ExerciseDataCollection(ExerciseDataType.RR));
            }
        }

        /**
         * @brief Return the exercise effective data in HR_1 family type and with current sport zone limits.
         * @return Exercise effective HR_1 data or empty if exercise is not finished
         * @since 2.0.1.0
         */
        public ExerciseDataCollection EffectiveDataHR1
        {
            get
            {
                if (_status != OnlineExerciseStatus.Finished)
                    return new ExerciseDataCollection(ExerciseDataType.HR_1);
                return (_exerciseEffectiveDataHR1 ?? new ExerciseDataCollection(ExerciseDataType.HR_1));
            }
        }

        /**
         * @brief Return the total exercise statistics calculated on current sport zone limits.
         * @return Total statistics data or empty if exercise is not finished
         * @since 2.0.1.0
         */
        public ExerciseStatistics TotalStatistics
        {
            get
            {
                if (_status != OnlineExerciseStatus.Finished)
                    return new ExerciseStatistics();
                return (_totalStatistics ?? new ExerciseStatistics());
            }
        }

        /**
         * @brief Exercise's transmitter status
         *
         * This value tell if transmitter is online or not and what is MemoryStatus
         */
        public TransmitterOnlineStatus TransmitterStatus
        {
            get { lock (_syncRoot) { return _transmitterStatus; } }
        }

        /**
         *   @brief Sets default values to online exercise class
         */
        public void SetDefaults()
        {
			// Resets every field to the state of a newly created exercise, including dropping the
			// player and zones; ResetExercise keeps them.
			_is_header_time_received = false;
			_isTransmitterFileStartTimeReceived = false;
			_isSetTransmitterHeaderTimeDiffAtSturtUp = false;
			_calculateEnergy = false;
			_processedSampleDropped = false;

			_player = null;
			if (_playerSportZones != null)
			{
				_playerSportZones.Clear();
				_playerSportZones = null;
			}

			if (_sessionSportZones != null)
			{
				_sessionSportZones.Clear();
				_sessionSportZones = null;
			}

			_transmitter_changed = false;
            _txAddress = 0;

            _status = OnlineExerciseStatus.Stopped;
            _transmitterState = OnlineExerciseStates.SemiOnline;
            _transmitterStatus = new TransmitterOnlineStatus();
			_transmitterHeaderTimeDiff = TimeSpan.MinValue;
			_transmitterTimeDiff = TimeSpan.MinValue;
			_transmitterFileStartTimeEx = DateTime.MinValue;
			_transmitterFileStartTime = DateTime.MaxValue;
			_txHeaderRequestTimestamp = DateTime.MinValue;

			_onlineDataStartTime = DateTime.MinValue;
			_onlineDataSessionStartTime = DateTime.MinValue;
			_onlineDataLastReceiveTime = DateTime.MaxValue;
            _onlineExerciseStartTime = DateTime.MinValue;
            _onlineExerciseStopTime = DateTime.MaxValue;
			_semiOnlineLastReceiveTime = DateTime.MinValue;

			_rrRawCount = 0;
			_invalidCount = 0;
			_lastInvalidCount = 0;
			_lastSemiSampleTime = 0;
            _prevLastSampleTime = DateTime.MinValue;
			_timeShiftLocal = new TimeSpan(0);
			_maxHRExceedTime = DateTime.MinValue;

			_onlineCurveData = new CurveData(true);
            _totalStatistics = null;
            if (_semiOnlineDataTime != null)
                _semiOnlineDataTime.Clear();
            if (_semiOnlineDataHR != null)
                _semiOnlineDataHR.Clear();
            if (_data != null)
            {
                _data.Clear();
                _data = null;
            }
            // Created with a capacity of 1000 samples to limit regrowth; the collections are keyed
            // by sample time, so a repeated time overwrites the earlier value.
            _data = new SortedList<DateTime, int>(1000, Comparer<DateTime>.Default);
            if (_dataToShowRR != null)
            {
                _dataToShowRR.Clear();
                _dataToShowRR = null;
            }
            _dataToShowRR = new SortedList<DateTime, int>(1000, Comparer<DateTime>.Default);
            if (_dataToShowHR != null)
            {
                _dataToShowHR.Clear();
                _dataToShowHR = null;
            }
            _dataToShowHR = new SortedList<DateTime, int>(1000, Comparer<DateTime>.Default);
            if (_marks != null)
            {
                _marks.Clear();
                _marks = null;
            }
            _marks = new OnlineExerciseMarkerCollection();
            if (_exerciseEffectiveDataRR != null)
                _exerciseEffectiveDataRR.Clear();
            if (_exerciseEffectiveDataHR1 != null)
                _exerciseEffectiveDataHR1.Clear();
        }

        /**
         *   @brief Removes reference to IPlayer used in online exercise, so that the exercise could be closed
         *   @since 2.0.1.7
         */
        public void ResetPlayer()
        {
            // Only the references are dropped; the zone collection is not cleared, because it may
            // be shared with the player.
            _player = null;
            _playerSportZones = null;
        }

		/**
		 * @brief Clears the exercise data only
		 * @since 2.0.1.2
		 */
		public void ResetExercise()
		{
			_is_header_time_received = false;
			_isTransmitterFileStartTimeReceived = false;
			_isSetTransmitterHeaderTimeDiffAtSturtUp = false;
			_calculateEnergy = false;
			_processedSampleDropped = false;
			_transmitter_changed = false;

			_status = OnlineExerciseStatus.Stopped;
			_transmitterState = OnlineExerciseStates.SemiOnline;
			_transmitterStatus = new TransmitterOnlineStatus();
			_transmitterHeaderTimeDiff = TimeSpan.MinValue;
			_transmitterTimeDiff = TimeSpan.MinValue;
			_transmitterFileStartTimeEx = DateTime.MinValue;
			_transmitterFileStartTime = DateTime.MaxValue;
			_txHeaderRequestTimestamp = DateTime.MinValue;

			_onlineDataStartTime = DateTime.MinValue;
			_onlineDataSessionStartTime = DateTime.MinValue;
			_onlineDataLastReceiveTime = DateTime.MaxValue;
			_onlineExerciseStartTime = DateTime.MinValue;
			_onlineExerciseStopTime = DateTime.MaxValue;
			// These assignments are replaced again below. Together they leave fresh, empty
			// collections.
			_data = new SortedList<DateTime, int>(1000, Comparer<DateTime>.Default);
			_dataToShowRR = new SortedList<DateTime, int>(1000, Comparer<DateTime>.Default);
			_dataToShowHR = new SortedList<DateTime, int>(1000, Comparer<DateTime>.Default);
			_semiOnlineLastReceiveTime = DateTime.MinValue;

			_rrRawCount = 0;
			_invalidCount = 0;
			_lastInvalidCount = 0;
			_lastSemiSampleTime = 0;
			_prevLastSampleTime = DateTime.MinValue;
			_timeShiftLocal = new TimeSpan(0);
			_maxHRExceedTime = DateTime.MinValue;

			_onlineCurveData = new CurveData(true);
			_totalStatistics = null;
			if (_semiOnlineDataTime != null)
				_semiOnlineDataTime.Clear();
			if (_semiOnlineDataHR != null)
				_semiOnlineDataHR.Clear();
			if (_data != null)
			{
				_data.Clear();
				_data = null;
			}
			_data = new SortedList<DateTime, int>(1000, Comparer<DateTime>.Default);
			if (_dataToShowRR != null)
			{
				_dataToShowRR.Clear();
				_dataToShowRR = null;
			}
			_dataToShowRR = new SortedList<DateTime, int>(1000, Comparer<DateTime>.Default);
			if (_dataToShowHR != null)
			{
				_dataToShowHR.Clear();
				_dataToShowHR = null;
			}
			_dataToShowHR = new SortedList<DateTime, int>(1000, Comparer<DateTime>.Default);
			if (_marks != null)
			{
				_marks.Clear();
				_marks = null;
			}
			_marks = new OnlineExerciseMarkerCollection();
			if (_exerciseEffectiveDataRR != null)
				_exerciseEffectiveDataRR.Clear();
			if (_exerciseEffectiveDataHR1 != null)
				_exerciseEffectiveDataHR1.Clear();
		}

		/**
		 * 	 @brief Copies the exercise session to the current exercise, not the player or sport zones!
		 * 	 @since 2.0.1.7
		 */
		public void CopyOnlineExercise(OnlineExercise onlineExercise)
		{
			try
			{
				this._calculateEnergy = onlineExercise._calculateEnergy;

				// Entries are merged into this exercise's collections, and incoming keys overwrite
				// equal keys. Calculators and status objects are shared by reference with the
				// source, not copied.
				foreach (DateTime key in onlineExercise._data.Keys)
				{
					this._data[key] = onlineExercise._data[key];
				}

				foreach (DateTime key in onlineExercise._dataToShowHR.Keys)
				{
					this._dataToShowHR[key] = onlineExercise._dataToShowHR[key];
				}

				foreach (DateTime key in onlineExercise._dataToShowRR.Keys)
				{
					this._dataToShowRR[key] = onlineExercise._dataToShowRR[key];
				}

				if (onlineExercise._exerciseEffectiveDataHR1 != null)
				{
					if (this._exerciseEffectiveDataHR1 == null)
						this._exerciseEffectiveDataHR1 = new ExerciseDataCollection(ExerciseDataType.HR_1);
					this._exerciseEffectiveDataHR1.AddRange(onlineExercise._exerciseEffectiveDataHR1);
				}

				if (onlineExercise._exerciseEffectiveDataRR != null)
				{
					if (this._exerciseEffectiveDataRR == null)
						this._exerciseEffectiveDataRR = new ExerciseDataCollection(ExerciseDataType.RR);
					this._exerciseEffectiveDataRR.AddRange(onlineExercise._exerciseEffectiveDataRR);
				}

				this._isSetTransmitterHeaderTimeDiffAtSturtUp = onlineExercise._isSetTransmitterHeaderTimeDiffAtSturtUp;
				this._isTransmitterFileStartTimeReceived = onlineExercise._isTransmitterFileStartTimeReceived;

				this._kcalCalculator = onlineExercise._kcalCalculator;
				this._lastDataToUI = onlineExercise._lastDataToUI;

				if (onlineExercise._marks != null)
					this._marks.AddRange(onlineExercise._marks);

				this._maxHRExceedTime = onlineExercise._maxHRExceedTime;
				this._onlineCurveData.CopyCurveData(onlineExercise._onlineCurveData);

				this._onlineExerciseStartTime = onlineExercise._onlineExerciseStartTime;
				this._onlineExerciseStopTime = onlineExercise._onlineExerciseStopTime;

				if (onlineExercise._semiOnlineDataHR != null)
					this._semiOnlineDataHR.AddRange(onlineExercise._semiOnlineDataHR);

				if (onlineExercise._semiOnlineDataTime != null)
					this._semiOnlineDataTime.AddRange(onlineExercise._semiOnlineDataTime);

				this._semiOnlineLastReceiveTime = onlineExercise._semiOnlineLastReceiveTime;

				// Session zones are copied only when this exercise has none, so zones that are
				// already assigned are kept.
				if (this._sessionSportZones == null && onlineExercise._sessionSportZones != null)
				{
					this._sessionSportZones = new SportZoneSnapCollection();
					this._sessionSportZones.AddRange(onlineExercise._sessionSportZones);
				}

				this._status = onlineExercise._status;
				this._timeShiftLocal = onlineExercise._timeShiftLocal;
				this._totalStatistics = onlineExercise._totalStatistics;
				this._trainingLoadCalculator = onlineExercise._trainingLoadCalculator;
				this._transmitter_changed = onlineExercise._transmitter_changed;
				this._transmitterFileStartTimeEx = onlineExercise._transmitterFileStartTimeEx;
				this._transmitterFileStartTime = onlineExercise._transmitterFileStartTime;

				this._transmitterHeaderTimeDiff = onlineExercise._transmitterHeaderTimeDiff;
				this._txHeaderRequestTimestamp = onlineExercise._txHeaderRequestTimestamp;
				this._transmitterState = onlineExercise._transmitterState;
				this._transmitterStatus = onlineExercise._transmitterStatus;
				this._transmitterTimeDiff = onlineExercise._transmitterTimeDiff;
			}
			catch (Team2EngineException e)
			{
				Logger.HandleException(e);
			}
			catch (Exception e)
			{
				Logger.HandleException(e);
			}
		}

        /**
         *   @brief  Discard all collected exercise data (both semionline and online)
         *   @since 2.0.1.7
         */
        internal void DiscardExerciseData()
        {
            // Only the sample and marker collections are cleared; timing, counters and the curve
            // corrector state stay as they are.
            lock (_syncRoot)
            {
                _data.Clear();
                _dataToShowHR.Clear();
                _dataToShowRR.Clear();
                _marks.Clear();
            }
        }

        /**
	     *   @brief  Property returns time difference between session time and real time.
	     *   @return  Returns the time between online starts and first sample time.
	     *   @since 2.0.1.0
	     */
        public TimeSpan TimeShiftLocal
        {
            get { return _timeShiftLocal; }
        }

		public OnlineExercise(IPlayer player, ITransmitter transmitter)
		{
			// SetDefaults must run first: it creates the collections and status object that the
			// code below fills in.
			SetDefaults();
			_player = (IPlayerCore)player;

			if (transmitter != null)
			{
				_txAddress = transmitter.Address;
				_transmitterStatus.BatteryLow = transmitter.IsBatteryCritical;
				_transmitterStatus.BatteryLifePercent = transmitter.BatteryLeftPercent;
				TXStatus tx_status = transmitter.Status;
                if (tx_status != null)
                {
                    // The status flags, when present, override the battery value read from
                    // IsBatteryCritical.
                    _transmitterStatus.BatteryLow = tx_status.lowBattery || tx_status.criticalBattery;
                }
				_transmitterStatus.MemoryLow = (transmitter.MemoryStatus & MemoryStatus.Low) == MemoryStatus.Low;
				_transmitterStatus.MemoryFull = (transmitter.MemoryStatus & MemoryStatus.Full) == MemoryStatus.Full;
			}
			// This does nothing until both the player and the session zones are set; the Player
			// and SportZones setters call it again.
			initStat();
        }

		private IPlayerCore _player;
		private OnlineExerciseStatus _status;
		private TransmitterOnlineStatus _transmitterStatus;

		private bool _processedSampleDropped = false;

		private int _rrRawCount = 0;
		private int _invalidCount = 0;
		private int _zeroHRCount = 0;
		private int _lastInvalidCount = 0;
		private int _lastSemiSampleTime = 0;

		private SortedList<DateTime, int> _data;
		private SortedList<DateTime, int> _dataToShowRR;
		private SortedList<DateTime, int> _dataToShowHR;

		private SportZoneSnapCollection _sessionSportZones = null;
		private SportZoneSnapCollection _playerSportZones = null;
		private ulong _txAddress = 0;
		private bool _transmitter_changed = false;

		/**
         * @brief Total exercise statistics data.
         * @since 2.0.1.0
         */
		internal ExerciseStatistics _totalStatistics = null;

		private KCalOnlineCalculator _kcalCalculator = null;

        /**
         * @brief Total RR Exercise effective data (calculated when exercise is finished via StopExercise).
         * @since 2.0.1.0
         */
		private ExerciseDataCollection _exerciseEffectiveDataRR = null;

        /**
         * @brief Total HR1 Exercise effective data (calculated when exercise is finished via StopExercise).
         * @since 2.0.1.0
         */
		private ExerciseDataCollection _exerciseEffectiveDataHR1 = null;

		/**
		 * @brief A flag to control avoiding unnecessary calculations with non-Player data.
		 * @since 2.0.1.2
		 */
		private bool _calculateEnergy = false;

		private bool _isTransmitterFileStartTimeReceived = false;

		/**
		 * @brief Private variable to store is transmitter header received after last txheader request.
		 *
		 */
		private bool _is_header_time_received = false;

		/**
		 * @brief Session start time (dataframe time) deference between transmitter file header and session start
		 *
		 */
		private bool _isSetTransmitterHeaderTimeDiffAtSturtUp = false;
		public IPlayer Player
		{
			get { return _player; }
			internal set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				lock (_syncRoot)
				{
					_player = (IPlayerCore)value;
					initStat();
				}
			}
		}

		internal void OnTransmitterOutOfRange()
		{
			lock (_syncRoot)
			{
				// Losing the link invalidates all clock alignment; the next frames rebuild the
				// offsets from a new header.
				_transmitterStatus.OutOfRange = true;
				_isTransmitterFileStartTimeReceived = false;
				_transmitterFileStartTimeEx = DateTime.MinValue;
				_transmitterFileStartTime = DateTime.MaxValue;
				_transmitterTimeDiff = TimeSpan.MinValue;
				_transmitterHeaderTimeDiff = TimeSpan.MinValue;
				_isSetTransmitterHeaderTimeDiffAtSturtUp = false;
				_txHeaderRequestTimestamp = DateTime.MinValue;
			}
		}

		internal void OnTransmitterNoPuls()
		{
			lock (_syncRoot)
			{
				_transmitterStatus.NoPulse = true;
				_isTransmitterFileStartTimeReceived = false;
				_transmitterFileStartTimeEx = DateTime.MinValue;
				_transmitterFileStartTime = DateTime.MaxValue;
				_transmitterTimeDiff = TimeSpan.MinValue;
				_transmitterHeaderTimeDiff = TimeSpan.MinValue;
				_isSetTransmitterHeaderTimeDiffAtSturtUp = false;
				_txHeaderRequestTimestamp = DateTime.MinValue;
			}
		}

		internal DateTime TxHeaderRequestTimestamp
		{
			get { return _txHeaderRequestTimestamp; }
			set { _txHeaderRequestTimestamp = value; }
		}

		internal void OnTransmitterOnline()
		{
			lock (_syncRoot)
			{
				_transmitterStatus.NoPulse = false;
				_transmitterStatus.OutOfRange = false;
			}
		}

		/**
         * @brief Exercise start timestamp.
	     */
		public DateTime TimeBegin
		{
			get { return _onlineExerciseStartTime; }
		}

		/**
         * @brief Last (first) data frame timestamp
	     *
	     * Last data frame create timestamp (datetime) converted from tx header.
	     *
		 */
		public DateTime DataBegin
		{
			get { return _onlineDataStartTime; }
            internal set { _onlineDataStartTime = value; }
		}

		/**
         * @brief Last onlinedata active session start timestamp
	     */
		public DateTime DataSessionBegin
		{
			get { return _onlineDataSessionStartTime; }
			internal set { _onlineDataSessionStartTime = value; }
		}

		/**
         * @brief Exercise finish timestamp.
	     */
		public DateTime TimeEnd
		{
			get { return _onlineExerciseStopTime; }
			internal set { lock (_syncRoot) { _onlineExerciseStopTime = value; } }
		}

		/**
		 *  @brief Returns true if online file start time received
		 *
		 *  @since 2.0.2.19
         */
		public bool isTransmitterFileStartTimeReceived
		{
			get { return _isTransmitterFileStartTimeReceived; }
		}

		/**
		 * @brief Private variable to store is transmitter header received after last txheader request.
		 * 
		 */
		public bool Is_header_time_received
		{
			get { return _is_header_time_received; }
		}

		/// Last received header time + last packet time data
		///
		/// OnTransmitterOnlineData: transmitted start time, estimated by _transmitterFileStartTime from previous dataframe
		/// OnInstantData: The transmitter start time from notify message
		internal DateTime TransmitterFileStartTime
		{
			get { return _transmitterFileStartTime; }
			set { _transmitterFileStartTime = value; }
		}

		/// Online last dataframe receive time
		internal DateTime OnlineDataLastReceiveTime
		{
			get { return _onlineDataLastReceiveTime; }
			set { _onlineDataLastReceiveTime = value; }
		}

		/// Time shifting estimation between PC and transmitter
		/// OnTransmitterOnlineData: pc receive time &  transmitted time (estimated by _transmitterFileStartTime from previous dataframe)
		internal TimeSpan TransmitterTimeDiff
		{
			get { return _transmitterTimeDiff; }
			set { _transmitterTimeDiff = value; }
		}

		/**
		 * @brief Process the received data frame
		 *
		 * Copy raw data to _data. If sportzone limits are set and player category and other needed data are forced, calculate statistics and EE
		 * If zone pointers are not set or data is not transfered, (semi online mode) it is kept in store.
		 * Parse DataEventArgs
		 * @since 2.0.2.0
		 */
		internal OnlineDataToUIEventsArgs AddExerciseDataEx(TransmitterOnlineDataEventArgs e)
		{
            OnlineDataToUIEventsArgs ret = new OnlineDataToUIEventsArgs();
            try
			{
                lock (_syncRoot)
                {
                    bool update = false;
					bool invalid_rr = false;
					string logmsg = "AddExerciseDataEx: ";

					if (e.Count == 0)
						return _lastDataToUI;

					// Raw sample times are in 1/1024 s units; dividing by 1.024 converts them to
					// milliseconds. Example: 2048 raw ticks become 2000 ms.
					TimeSpan firstSampleInFrameTimeShift = new TimeSpan(0, 0, 0, 0, (int)(e.Data[0][0] / 1.024));
					TimeSpan lastSampleInFrameTimeShift = new TimeSpan(0, 0, 0, 0, (int)(e.Data[0][e.Count - 1] / 1.024));
					// Span covered by this frame on the transmitter clock; it is zero for a
					// single-sample frame, and the overlap estimate below then divides by zero
					// ticks.
					TimeSpan DataFrameTotalTime = lastSampleInFrameTimeShift - firstSampleInFrameTimeShift;

					// Online data frame create transmit and creation time difference on transmitter clock
					if (_transmitterTimeDiff == TimeSpan.MinValue)
					{
						if (_transmitterFileStartTimeEx != DateTime.MinValue)
						{
							// Offset = PC receive time minus the transmitter time of the frame's
							// last sample. Example: received at 10:00:05.000 with header
							// 10:00:00.000 and last sample at +4.5 s gives an offset of 0.5 s.
							_transmitterTimeDiff = e.ReceiveTime - (_transmitterFileStartTimeEx + lastSampleInFrameTimeShift);
							update = true;
						}
					}

					// Header offset is resolved only once per link; the out-of-range and no-pulse
					// handlers clear the flag so it is recomputed after reconnect.
					if (!_isTransmitterFileStartTimeReceived)
					{
						// Set transmitter header time difference
						if (_is_header_time_received)
						{
							if (_transmitterFileStartTimeEx != DateTime.MinValue && _transmitterTimeDiff != TimeSpan.MinValue)
							{
								// This needs both the header time and the clock offset; if either
								// is still unset, the frame falls through with the previous header
								// offset.
								_transmitterHeaderTimeDiff = _transmitterFileStartTimeEx - _onlineDataStartTime + _transmitterTimeDiff;
								update = true;
								_isTransmitterFileStartTimeReceived = true;
								_is_header_time_received = false;
							}
						}
						else if (!_isSetTransmitterHeaderTimeDiffAtSturtUp)
						{
							_isSetTransmitterHeaderTimeDiffAtSturtUp = true;
							// Negating the last-sample offset makes onlineDataStart + diff +
							// lastShift equal onlineDataStart for this frame.
							_transmitterHeaderTimeDiff = lastSampleInFrameTimeShift.Negate();
							update = true;
							logmsg += ", (Negated)";
						}
					}

					int firstSampleIndex = 0;
					DateTime firstSampleTime = _onlineDataStartTime + _transmitterHeaderTimeDiff + firstSampleInFrameTimeShift;
					DateTime lastSampleTime = _onlineDataStartTime + _transmitterHeaderTimeDiff + lastSampleInFrameTimeShift;

					// The frame overlaps samples already stored. The skip count assumes samples
					// are evenly spread over the frame. Example: 10 samples spanning 9 s with a 3
					// s overlap start at index 3.
					if (firstSampleTime < _prevLastSampleTime)
					{
						TimeSpan errPrevTime = _prevLastSampleTime - firstSampleTime;
						try
						{
							double d = (double)errPrevTime.Ticks / (double)DataFrameTotalTime.Ticks;
							// Dividing doubles never throws; a zero span yields Infinity or NaN.
							// The casts that follow produce out-of-range indexes, and the clamps
							// below handle them.
							firstSampleIndex = (int)(e.Count * d);
						}
						catch (OverflowException)
						{
						}
						// The estimate is clamped to a valid index, so at least the last sample of
						// the frame is always examined.
						if (firstSampleIndex < 0)
						{
							LogWriter.AddMessage("##AddExerciseDataEx est err: " + firstSampleIndex);
							firstSampleIndex = 0;
						}
						else if (firstSampleIndex > e.Count - 1)
						{
							LogWriter.AddMessage("##AddExerciseDataEx est err: " + firstSampleIndex);
							firstSampleIndex = e.Count - 1;
						}
					}

					_transmitterStatus.NoPulse = false;
					_transmitterStatus.OutOfRange = false;

					// Check for invalid data when 'data gaps' has started
					if (_lastInvalidCount == 0 || _data.Count > (_lastInvalidCount + 10))
					{
						// RR values outside 240–3000 raw units, checked only at the ends of the
						// frame, mark it as invalid. This only affects logging; the samples are
						// still processed.
						if (e.Data[1][0] < 240 || e.Data[1][0] > 3000 ||
							e.Data[1][e.Count - 1] < 240 || e.Data[1][e.Count - 1] > 3000)
						{
							_lastInvalidCount = _data.Count;
							logmsg += ", invalid rr_data count=" + _lastInvalidCount;
							invalid_rr = true;
						}
					}

					if (update || invalid_rr)
					{
						if (_player != null)
							logmsg += ", player_id=" + _player.Id + ", player_tx=" + _player.TransmitterAddress;
						else
							logmsg += ", player_id=null";
						logmsg += ", exe_tx=" + TxAddress + " (" + TxAddress.ToString("X") + "), status=" + _status
						+ ", tx_state=" + _transmitterState + ", onlineDataStartTime=" + _onlineDataStartTime
						+ ", onlineDataSessionStartTime=" + _onlineDataSessionStartTime + ", exe_StartTime=" + _onlineExerciseStartTime
						+ ", stop=" + _onlineExerciseStopTime + ", txHeaderTimeDiff=" + _transmitterHeaderTimeDiff;
						logmsg += ", e.ReceiveTime=" + e.ReceiveTime + ", e.Count=" + e.Count + ", RecLength=" + _onlineCurveData.RecLength;
						logmsg += " _transmitterFileStartTimeEx=" + _transmitterFileStartTimeEx
						+ ", firstSampleInFrameTimeShift=" + firstSampleInFrameTimeShift
						+ ", lastSampleInFrameTimeShift=" + lastSampleInFrameTimeShift
						+ ", _transmitterTimeDiff=" + _transmitterTimeDiff
						+ ", _transmitterHeaderTimeDiff=" + _transmitterHeaderTimeDiff;
						logmsg += ", RR[0]=" + e.Data[0][0] + ", ms=" + e.Data[1][0];
						if (e.Count > 1)
							logmsg += " RR[" + (e.Count - 1) + "]=" + e.Data[0][e.Count - 1] + ", ms=" + e.Data[1][e.Count - 1];
					}

					if (firstSampleTime < _prevLastSampleTime)
					{
						logmsg += "; OutOfRange: firstSampleTime=" + firstSampleTime.ToString("dd-MM-yyyy H:mm:ss.fff")
						+ " < _prevLastSampleTime=" + _prevLastSampleTime.ToString("dd-MM-yyyy H:mm:ss.fff")
						+ ", estimated_start_index=" + firstSampleIndex;
					}

					// Before the file header finalises timing, samples are buffered raw, so they
					// can be replayed as one frame once the state switches to Online.
					if (_transmitterState != OnlineExerciseStates.Online)
					{
						ExerciseDataCollection sampleRR = new ExerciseDataCollection(ExerciseDataType.RR);
						for (int i = firstSampleIndex; i < e.Count; i++)
						{
							// Add semi online data to _data and ui
							_semiOnlineDataHR.Add(e.Data[1][i]);
							_semiOnlineDataTime.Add(e.Data[0][i]);
							// Add time to data
							TimeSpan t = new TimeSpan(0, 0, 0, 0, (int)(e.Data[0][i] / 1.024));
							ExerciseDataSample s = new ExerciseDataSample((int)(e.Data[1][i] / 1.024), _onlineDataStartTime + _transmitterHeaderTimeDiff + t);
							// Samples at or before the last accepted time, or after the stop time,
							// are skipped, so replayed or overlapping frames never add duplicates.
							if (s.Time > _prevLastSampleTime && s.Time <= _onlineExerciseStopTime)
							{
								sampleRR.Add(s);
								lastSampleTime = s.Time;
							}

							if (update)
							{
								if (i == firstSampleIndex || i + 1 >= e.Count)
								{
									logmsg += ", sample_index=" + i + ", sample.Time=" + s.Time.ToString("dd-MM-yyyy H:mm:ss.fff") + ", -.Data=" + s.Data;
								}
							}
						}
						if (_semiOnlineDataTime.Count > 0)
						{
							_lastSemiSampleTime = _semiOnlineDataTime[_semiOnlineDataTime.Count - 1];
						}

						if (sampleRR.Count > 0)
							_prevLastSampleTime = lastSampleTime;

						_semiOnlineLastReceiveTime = e.ReceiveTime;
						if (update)
							logmsg += ", semi.Count=" + _semiOnlineDataTime.Count + " (" + sampleRR.Count + "), -HR=" + _semiOnlineDataHR.Count;

						// Do not do anything if we are not ongoing or lack of data
						if (_status != OnlineExerciseStatus.Ongoing || _player == null || _sessionSportZones == null)
							return null;

						// Calculate instantaneous data
						ExerciseDataCollection sampleHR;
						ExerciseDataCollection sampleRRNew;
						ExerciseDataCollection sampleRRCorrected;
						CurveDataCorrection.DoOfflineCorrection(sampleRR, OnlineModeManager.Instance.ErrorCorrection, out sampleRRNew, out sampleRRCorrected, out sampleHR);
						// Feeling-type zones scale to max HR; other zone types use the anaerobic
						// threshold as the upper bound.
						int MaximumHeartRate = (_sessionSportZones.SportZoneType == SportZoneType.Feeling) ? _player.MaxHR : _player.AnaerobicThreshold;
						ret.InstantStat = ExerciseStatisticsCalculator.InstantGalaxy(sampleRRNew, sampleHR, MaximumHeartRate, _player.MinHR, _playerSportZones, _trainingLoadCalculator, _kcalCalculator);
						// A statistic with no HR keeps the last good UI values, so the display
						// does not blank out between frames.
						if (ret.InstantStat.HR != null)
						{
							_lastDataToUI = ret;
						}
						else
						{
							ret = _lastDataToUI;
						}

						if (update || invalid_rr)
							LogWriter.AddMessage(logmsg);

						return ret;
					}
					else if (_transmitterState == OnlineExerciseStates.Online)
                    {
						// In the Online state, samples go into _data and through the curve
						// corrector; the corrected RR and HR are what the display and statistics
						// use.
						ExerciseDataCollection sampleHR1 = new ExerciseDataCollection(ExerciseDataType.HR_1);
						ExerciseDataCollection sampleRR = new ExerciseDataCollection(ExerciseDataType.RR);
						List<ProcessedCurveData> processed = new List<ProcessedCurveData>();
						bool add = false;
						for (int i = firstSampleIndex; i < e.Count; i++)
						{
							add = false;

							// Add time to data
							TimeSpan t = new TimeSpan(0, 0, 0, 0, (int)(e.Data[0][i] / 1.024));
							ExerciseDataSample s = new ExerciseDataSample((int)(e.Data[1][i] / 1.024), _onlineDataStartTime + _transmitterHeaderTimeDiff + t);
							if (s.Time > _prevLastSampleTime && s.Time <= _onlineExerciseStopTime)
							{
								_data[s.Time] = s.Data;

								// Tracks the largest offset of any stored sample from the data
								// start; TimeShiftLocal reports this value.
								if (s.Time - _onlineDataStartTime > _timeShiftLocal)
									_timeShiftLocal = s.Time - _onlineDataStartTime;

								// The corrector may hold samples back and return null; those
								// samples come out in a later call or in FinalizeAndReset at stop.
								ProcessedCurveData d = _onlineCurveData.AddIncomeData(s, OnlineModeManager.Instance.ErrorCorrection);
								if (d != null)
								{
									processed.Add(d);
									foreach (ExerciseDataSample rr in d.RRvalues)
									{
										sampleRR.Add(rr);
										_dataToShowRR[rr.Time] = rr.Data;
									}
									foreach (ExerciseDataSample hr in d.HRValues)
									{
										sampleHR1.Add(hr);
										_dataToShowHR[hr.Time] = hr.Data;
									}

									// Allow drop_flag reset
									if (d.RRvalues.Count > 0 || d.HRValues.Count > 0)
										add = true;
								}

								// This flag is set whenever a sample yields no output HR. Nothing
								// in this class clears it except the reset methods.
								if (!add || (d != null && d.HRValues.Count == 0))
									_processedSampleDropped = true;
							}

							if (update)
							{
								if (i == firstSampleIndex || i + 1 >= e.Count)
								{
									// Reusing invalid_rr here forces the log line below to be
									// written for update frames.
									invalid_rr = true;
									logmsg += ", sample_index=" + i + ", sample.Time=" + s.Time.ToString("dd-MM-yyyy H:mm:ss.fff") + ", -.Data=" + s.Data;
								}
							}
						}

						// The overlap marker advances to the newest corrected RR time, not the
						// newest raw sample, so raw samples still held in the corrector are not
						// rejected on the next frame.
						if (_dataToShowRR.Keys.Count > 0)
						{
							_prevLastSampleTime = _dataToShowRR.Keys[_dataToShowRR.Keys.Count - 1];
						}

						if (update)
							logmsg += ", _data.Count=" + _data.Count + ", -RR=" + sampleRR.Count + " (" + _dataToShowRR.Count + "), -HR=" + sampleHR1.Count + " (" + _dataToShowHR.Count + ")";

						// Energy and instant statistics only run when the corrector released HR
						// samples in this frame; otherwise the last UI values are returned.
						if (sampleHR1.Count > 0)
						{
							if (_player != null && _sessionSportZones != null)
							{
								if (AllowKCalAndTLCalculation())
								{
									if (_player.EnergyCalcSupported)
									{
										if (_kcalCalculator != null && sampleHR1.Count > 0)
										{
											_kcalCalculator.CalculateKCal(sampleHR1);
										}
									}
								}

								if (_transmitterState == OnlineExerciseStates.Online && _status == OnlineExerciseStatus.Ongoing)
								{
									ret.InstantStat = GetInstantStatistics(sampleRR, sampleHR1);
									if (ret.InstantStat.HR != null)
									{
										_lastDataToUI = ret;
									}
									else
									{
										ret = _lastDataToUI;
									}

									if (update || invalid_rr)
										LogWriter.AddMessage(logmsg);

									return ret;
								}
							}
                        }   
                    }

					// Sample has been dropped because of some error -> return _lastDataToUI
					return _lastDataToUI;
				}
			}
			catch (Team2EngineException exp)
			{
				Logger.HandleException(exp);
                LogWriter.AddMessage(exp.Message);
			}
            // Only a Team2EngineException reaches this point; any other exception propagates to
            // the caller.
            return null;
		}

		/**
		 * @brief Allow kcal and training load calculation from markers.
		 * @return whether OfflineSession was created within the allowed zone.
		 * @since 2.0.1.2
		 */
		private bool AllowKCalAndTLCalculation()
		{
            // Energy and load count only while the newest marker is a session start and the global
            // manager is recording.
            if (_marks != null && _marks.Count > 0)
			{
				OnlineSessionMarker lastMarker = _marks[_marks.Count - 1] as OnlineSessionMarker;
				if (lastMarker != null)
				{
					if (lastMarker.Type == OnlineSessionMarkerType.SessionStart && MMU.Instance.OnlineModeManager.State == OnlineModeManager.OnlineModeManagerState.Recording)
						return true;
				}
			}

			return false;
		}
        /**
         * @brief Transmitter address
         * @since 2.0.1.5
         */
        public ulong TxAddress
        {
            get { return this._txAddress; }
            internal set { lock (_syncRoot) { this._txAddress = value; } }
        }

        /**
         * @brief Flag for changing transmitter.
         * @since 2.0.1.5
         */
        public bool TransmitterChanged
        {
            get { return this._transmitter_changed; }
            internal set { this._transmitter_changed = value; }
        }

        /**
	   * @brief Session sport zone snaps
       * @since 2.0.1.0
	   */
        public SportZoneSnapCollection SportZones
        {
            get { return _sessionSportZones; }
            internal set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                lock (_syncRoot)
                {
                    _sessionSportZones = value;
                    initStat();
                }
            }
        }

		/**
		 * @brief Filter out players category sport zone snaps from session's variable.
		 * Initialize training load & kcal calculation without instatistics.
		 * @since 2.0.1.0
		 */
		private void initStat()
		{
			// Both a player and session zones are needed; the first of the two to be set makes
			// this return, and the second one runs it.
			if (_player == null || _sessionSportZones == null)
				return;

			try
			{
				_calculateEnergy = this._player.EnergyCalcSupported;
				// Player zones must be set before the calculators and statistics below, because
				// both read them.
				_playerSportZones = _player.PlayerSportZoneSet(_sessionSportZones); // set the _playerSportZones variable first!

				InitKCalCalculator(); // always init because is being controlled by AllowKCalAndTLCalculation()
				InitTrainingLoadCalculator();

				ExerciseDataCollection dataRR = ExerciseDataConvertor.OnlineExerciseDataToExerciseDataCollection(_dataToShowRR, ExerciseDataType.RR);
				ExerciseDataCollection dataHR = ExerciseDataConvertor.OnlineExerciseDataToExerciseDataCollection(_dataToShowHR, ExerciseDataType.HR_1);
				// The result is discarded. The call only assigns session indexes to the freshly
				// converted collections and checks that statistics can be computed.
				GetInstantStatistics(dataRR, dataHR);
			}
			catch (Team2EngineException exp)
			{
				Logger.HandleException(exp);
				throw;
			}
		}

		/**
         * @brief Collection of OnlineExerciseMarkers, which contains markers, which contains information about exercise and some customer markers.
         *
         *  @see OnlineExerciseMarker
         *  @see OnlineExerciseMarkerCollection
         *
         */
        public OnlineExerciseMarkerCollection Markers
		{
			get { return _marks; }
		}
		private OnlineExerciseMarkerCollection _marks = null;

		/**
         *   @brief Starts exercise.
         *   @param dateTime Online exercise start time and datetime
       *  @throws InvalidOperationException If method is called twice or exercise is created via creator
	     */
		public void StartExercise(DateTime dateTime)
		{
			lock (_syncRoot)
			{
				// A start is only allowed from Stopped, so a finished exercise cannot be restarted
				// without a reset.
				if (_status != OnlineExerciseStatus.Stopped)
					throw new InvalidOperationException("Couldn't start already started OnlineExercise");
				_onlineExerciseStartTime = dateTime;
				_status = OnlineExerciseStatus.Ongoing;
			}
		}

		/**
         *   @brief Stops exercise.
         *   @param stopTime Online exercise stop time and datetime
       *  @throws Team2EngineException If the exercise is already finished
	     */
		public void StopExercise(DateTime stopTime)
		{
			lock (_syncRoot)
			{
				if (_status == OnlineExerciseStatus.Finished)
					throw new Team2EngineException("Couldn't finish already finished OnlineExercise");
				_onlineExerciseStopTime = stopTime;
				_status = OnlineExerciseStatus.Finished;

                // Flushes samples the corrector was still holding, so the last seconds before stop
                // are included in the saved curves.
                ProcessedCurveData d = _onlineCurveData.FinalizeAndReset(OnlineModeManager.Instance.ErrorCorrection);

                if (d != null)
                {
                    foreach (ExerciseDataSample rr in d.RRvalues)
                    {
                        _dataToShowRR[rr.Time] = rr.Data;
                    }
                    foreach (ExerciseDataSample hr in d.HRValues)
                    {
                        _dataToShowHR[hr.Time] = hr.Data;
                    }
                }
				// This runs while the lock is held, so no frame can be added between finishing and
				// computing the totals.
				SaveExerciseData();
			}
		}

		/**
		 * @brief Calculate filtered data and simple total statistics for session when exercise is stopped
		 * @since 2.0.2.18
		 */
		private void SaveExerciseData()
		{
			string logmsg = "SaveExerciseData: player=";
			if (_player != null)
				logmsg +=  _player.ToString();
			else
				logmsg += "null.";

			// Without session zones no effective data or totals are produced, and the getters then
			// return empty results.
			if (_sessionSportZones == null)
			{
				logmsg += " Couldn't save online exercise. TeamSportZoneSet is null.";
				LogWriter.AddMessage(logmsg);
				return;
			}

			logmsg += ", exe_tx=" + TxAddress + " (" + TxAddress.ToString("X")
				+ "), onlineDataStart=" + _onlineDataStartTime
				+ ", onlineDataSessionStartTime=" + _onlineDataSessionStartTime
				+ ", exe_start=" + _onlineExerciseStartTime
				+ ", exe_stop=" + _onlineExerciseStopTime;
			logmsg += Environment.NewLine + ", playerSportZones=";
			if (_playerSportZones != null)
				logmsg += _playerSportZones.Count;
			else
				logmsg += "null";

			List<DateTimeInterval> mediumInterval = new List<DateTimeInterval>();
			if (_marks.Count > 0)
			{
				// Each SessionStart pairs with the next SessionStop. An unmatched start runs to
				// the exercise stop time, and markers between the pair are skipped.
				for (int i = 0; i < _marks.Count; i++)
				{
					OnlineSessionMarker startMarker = _marks[i] as OnlineSessionMarker;
					if (startMarker != null && startMarker.Type == OnlineSessionMarkerType.SessionStart)
					{
						DateTime endTime = _onlineExerciseStopTime;
						// The inner loop advances i past the matched stop, so the outer loop
						// resumes after it.
						i++;
						for (; i < _marks.Count; i++)
						{
							OnlineSessionMarker endMarker = _marks[i] as OnlineSessionMarker;
							if (endMarker != null && endMarker.Type == OnlineSessionMarkerType.SessionStop)
							{
								endTime = endMarker.MarkerTime;
								break;
							}
						}
						mediumInterval.Add(new DateTimeInterval(startMarker.MarkerTime, endTime));
						logmsg += ", marker-start: " + startMarker.ToString() + ", -end: " + endTime.ToString();
					}
					else
					{
						logmsg += ", marker[" + i + "] start=null!";
					}
				}
			}
			// With no session markers, the whole exercise from start to stop counts as effective
			// time.
			if (mediumInterval.Count == 0)
			{
				DateTime startTime = _onlineExerciseStartTime;
				DateTime endTime = _onlineExerciseStopTime;
				mediumInterval.Add(new DateTimeInterval(startTime, endTime));
			}

			// The list always holds at least one interval here, so the final argument is always
			// false.
			TimeSpan totalTime = ExerciseTimeStatisticsCalculator.ExerciseTotalTime(_onlineExerciseStartTime, _onlineExerciseStopTime, mediumInterval, (mediumInterval.Count == 0));

			ExerciseDataCollection onlineRRData = ExerciseDataConvertor.OnlineExerciseDataToExerciseDataCollection(_dataToShowRR, ExerciseDataType.RR);
			ExerciseDataCollection onlineHR1Data = ExerciseDataConvertor.OnlineExerciseDataToExerciseDataCollection(_dataToShowHR, ExerciseDataType.HR_1);

			_exerciseEffectiveDataRR = ExerciseDataExtractor.ExtractEffectiveDataEx(onlineRRData, mediumInterval);
			_exerciseEffectiveDataHR1 = ExerciseDataExtractor.ExtractEffectiveDataEx(onlineHR1Data, mediumInterval);

			if (_player != null)
			{
				_totalStatistics = ExerciseStatisticsCalculator.Exercise(_exerciseEffectiveDataRR, _exerciseEffectiveDataHR1, _player.MaxHR,
					_playerSportZones, totalTime, _calculateEnergy,
					_player.Sex, _player.Age, _player.MinHR, _player.Weight, _player.Height, _player.VO2Max, (byte)_player.AnaerobicThreshold, _kcalCalculator);
			}

			logmsg += Environment.NewLine + "TotalStatistics: TotalTime=";
			if (_totalStatistics != null)
			{
				logmsg += " " + _totalStatistics.TotalTime;
				logmsg += ", TimeInSportZones: ";
				if (_totalStatistics.TimeInSportZones != null && _totalStatistics.TimeInSportZones.Count > 0)
				{
					logmsg += _totalStatistics.TimeInSportZones.Count;
					foreach (SportZoneTime szt in _totalStatistics.TimeInSportZones)
					{
						logmsg += " " + szt.SportZoneSnap.Name +
						"=" + szt.SportZoneSnap.LowerLimit + "-" + szt.SportZoneSnap.UpperLimit + "=" + szt.Time;
					}
				}
				else
					logmsg += "null or 0";
			}
			else
				logmsg += "null";

			// Gap correction runs after the totals, so the statistics use the uncorrected HR1
			// data.
			_exerciseEffectiveDataHR1 = ExerciseDataErrorFilter.CorrectExerciseDataGaps(_exerciseEffectiveDataHR1);
			LogWriter.AddMessage(logmsg);
		}


		/**
         * @brief Calculates instant statistics for the given RR and HR1 data.
         *
         * @param dataRR Effective RR data
         * @param dataHR Effective HR1 data, which is inspected with RR data for EE calculations.
	   * @since 2.0.1.0
	   */
		internal ExerciseInstantStatistics GetInstantStatistics(ExerciseDataCollection dataRR, ExerciseDataCollection dataHR)
		{
			lock (_syncRoot)
			{
				if (_player == null || _sessionSportZones == null)
					return new ExerciseInstantStatistics();
				// Collections without session indexes get one session. It starts at the first
				// sample at or after the data start, backdated by that sample's interval and
				// clamped to the data start, and it ends at the last sample.
				if (dataRR.Count > 0 && dataRR.SessionIndexes.Count == 0)
				{
					int end = dataRR.Count - 1;
					int start = -1;
					for (int i = 0; i < dataRR.Count; i++)
					{
						ExerciseDataSample s = dataRR[i];
						if (s.Time >= _onlineDataStartTime)
						{
							start = i;
							break;
						}
					}
					if (start != -1)
					{
						ExerciseDataSample s = dataRR[start];
						// Example: a first RR of 800 ms at 10:00:01.000 gives a session start of
						// 10:00:00.200, unless that is earlier than the data start.
						DateTime sessionStartTime = s.Time.AddMilliseconds(-s.Data);
						if (sessionStartTime < _onlineDataStartTime)
							sessionStartTime = _onlineDataStartTime;
						dataRR.SessionIndexes.Add(new ExerciseDataCollection.PieceIndexes(start, sessionStartTime, end, dataRR[end].Time));
					}
				}
				if (dataHR.Count > 0 && dataHR.SessionIndexes.Count == 0)
				{
					int end = dataHR.Count - 1;
					int start = -1;
					for (int i = 0; i < dataHR.Count; i++)
					{
						ExerciseDataSample s = dataHR[i];
						if (s.Time >= _onlineDataStartTime)
						{
							start = i;
							break;
						}
					}
					if (start != -1)
					{
						ExerciseDataSample s = dataHR[start];
						DateTime sessionStartTime = s.Time.AddMilliseconds(-s.Data);
						if (sessionStartTime < _onlineDataStartTime)
							sessionStartTime = _onlineDataStartTime;
						dataHR.SessionIndexes.Add(new ExerciseDataCollection.PieceIndexes(start, sessionStartTime, end, dataHR[end].Time));
					}
				}

				// No usable session in either series yields empty statistics instead of a partial
				// calculation.
				if (dataRR.Count == 0 || dataRR.SessionIndexes.Count == 0)
				{
					return new ExerciseInstantStatistics();
				}
				if (dataHR.Count == 0 || dataHR.SessionIndexes.Count == 0)
				{
					return new ExerciseInstantStatistics();
				}

				int MaximumHeartRate = (_sessionSportZones.SportZoneType == SportZoneType.Feeling) ? _player.MaxHR : _player.AnaerobicThreshold;
				return ExerciseStatisticsCalculator.InstantGalaxy(dataRR, dataHR, MaximumHeartRate, _player.MinHR, _playerSportZones, _trainingLoadCalculator, _kcalCalculator);
			}
		}

		public override string ToString()
		{
			string s = "OnlineExercise: DateTime=" + _onlineExerciseStartTime + " Player=";
			if (_player != null)
				s += _player.ToString();
			else
				s += "null";
			s += " Exe-Transmitter=" + _txAddress + " " + _txAddress.ToString("X");
			s += " Status=" + _status + "\n";

			return s;
		}
	}
}
