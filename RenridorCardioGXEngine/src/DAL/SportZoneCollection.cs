/*
 * Holds the sport zones of one session type, sorted by each zone's OrderIndex. Insert renumbers
 * the zones from the target position so that the new zone takes that index, and the create and add
 * helpers build zones bound to the same session type. Loading turns each selected key into a proxy
 * zone, loads it and subscribes to its Changed event; the default select command is given the
 * session type before use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using Renridor.CardioGX.Engine.Database;
using Renridor.CardioGX.Engine.DAL.SelectCommands;

namespace Renridor.CardioGX.Engine.DAL
{
	/// <summary>
	/// Sport zones of one session type, kept in their order index; every item must belong to the
	/// session type given at construction.
	/// </summary>
	class SportZoneCollection : SortedStoredEntityCollection<ISportZone>, ISportZoneCollection
	{
		#region Construction

		internal SportZoneCollection(SessionType sessionType)
			: base(sessionType)
		{
			if (sessionType == null)
				throw new ArgumentNullException("sessionType");

			_sessionType = sessionType;
		}

		#endregion

		#region Override

		protected override void Sort()
		{
			// The casts assume every item is a SportZone; List.Sort is unstable, so zones with
			// equal indices keep no defined order.
			_items.Sort(delegate(StoredEntity x, StoredEntity y)
			{
				return ((SportZone)x).OrderIndex.CompareTo(((SportZone)y).OrderIndex);
			});
		}

		#endregion Override

		#region Interface ISportZoneCollection implementation

		public SportZonesType SportZonesType
		{
			get { return _sessionType.IntensityZonesType; }
			// Setting this changes the scheme on the shared session type, which changes
			// UpperLimitMax for every zone bound to it.
			set { _sessionType.IntensityZonesType = value; }
		}

		public int InUseZonesCount
		{
			get { return _items.FindAll(delegate(StoredEntity zone) { return ((SportZone)zone).InUse; }).Count; }
		}

		public ISportZone Add(ISportZone sportZone)
		{
			return Insert(Count, sportZone);
		}

		/// <summary>
		/// Puts the zone at the position in the zone order; the zones from there on move one down.
		/// </summary>
		public ISportZone Insert(int position, ISportZone sportZone)
		{
			if (sportZone == null)
				throw new ArgumentNullException("sportZone", "Can't add sport zone");
			// This is a reference comparison, so a zone of a different SessionType object with the
			// same id is refused.
			if (sportZone.Session != _sessionType)
				throw new Team2EngineException("Can't add sport zone which is associated with other SessionType"
					, new ArgumentException("sportZone"));
			// A position equal to Count is allowed and appends the zone, which is how Add works.
			if (position < 0 || position > Count)
				throw new ArgumentOutOfRangeException("position");

			// Indices are rewritten from list position, not shifted. With zones at 0, 1 and 2 and
			// position 1, the old zones at 1 and 2 become 2 and 3, and the new zone gets 1.
			for (int i = position; i < Count; i++)
				((SportZone)_items[i]).OrderIndex = i + 1;
			((SportZone)sportZone).OrderIndex = position;

			base.Add(sportZone);
			return sportZone;
		}

		public ISportZone CreateSportZone()
		{
			return new SportZone(_sessionType);
		}

		public ISportZone CreateSportZone(string name, Color colour, SportZoneValueType lowerLimitType, int lowerLimitValue)
		{
			// The upper limit becomes MaxHR with a value of 0.
			return CreateSportZone(name, colour, SportZoneValueType.MaxHR, 0, lowerLimitType, lowerLimitValue);
		}

		public ISportZone CreateSportZone(string name, Color colour, SportZoneValueType upperLimitType, int upperLimitValue, SportZoneValueType lowerLimitType, int lowerLimitValue)
		{
			return new SportZone(_sessionType, name, colour, upperLimitType, upperLimitValue, lowerLimitType, lowerLimitValue);
		}

		public ISportZone AddSportZone()
		{
			return Add(CreateSportZone());
		}

		public ISportZone AddSportZone(string name, Color colour, SportZoneValueType lowerLimitType, int lowerLimitValue)
		{
			return Add(CreateSportZone(name, colour, lowerLimitType, lowerLimitValue));
		}

		public ISportZone AddSportZone(string name, Color colour, SportZoneValueType upperLimitType, int upperLimitValue, SportZoneValueType lowerLimitType, int lowerLimitValue)
		{
			return Add(CreateSportZone(name, colour, upperLimitType, upperLimitValue, lowerLimitType, lowerLimitValue));
		}

		/// <summary>
		/// Zones given in percent follow one another: the upper limit of each zone in use after the
		/// first is the lower limit of the zone above it.
		/// </summary>
		public void RecalculatePercents()
		{
			ISportZone above = null;
			foreach (ISportZone zone in (IEnumerable<ISportZone>)this)
			{
				if (!zone.InUse)
					continue;
				// Only a pair where both limits are percentages is linked. A zone set in heart
				// rate keeps its own upper limit but still becomes the zone above for the next
				// one. For example, with zones in use whose lower limits are 90 and then 80, the
				// second zone's upper limit becomes 90.
				if (above != null && zone.UpperLimitType == SportZoneValueType.Percent && above.LowerLimitType == SportZoneValueType.Percent)
					zone.UpperLimit = above.LowerLimit;
				above = zone;
			}
		}

		#endregion

		#region Override Methods

		protected override List<StoredEntity> DbLoad(Transaction transaction, DataTable loadedKeys
			, ISelectCommand selectCommand)
		{
			if (loadedKeys == null)
			{
				throw new ArgumentNullException("loadedKeys");
			}
			var items = new List<StoredEntity>();
			foreach (DataRow row in loadedKeys.Rows)
			{
				// Each key becomes an id-only proxy that its own Load call then fills.
				var sportZone = new SportZone(_sessionType, (long)row[PrimaryKeyName]);
				sportZone.Load(transaction, selectCommand);
				items.Add(sportZone);
				sportZone.Changed += CollectionItemsChangedEventHandler;
			}
			return items;
		}

		protected override string PrimaryKeyName
		{
			get { return "SportZone_ID"; }
		}

		protected override ISelectCommand DefaultSelectCommand
		{
			get
			{
				ISelectCommand selectCommand = new SelectCommands.SportZoneCollection.DefaultSportZoneCollectionSelectCommand();
				FillSelectCommandParameters(selectCommand);
				return selectCommand;
			}
		}

		protected override void FillSelectCommandParameters(ISelectCommand command)
		{
			var asSportZoneCommand = command as ISportZoneCollectionSelectCommand;
			// Commands of any other type are returned without their parameters filled.
			if (asSportZoneCommand != null)
			{
				asSportZoneCommand.SessionType = _sessionType;
			}
		}

		#endregion Override Methods

		#region Properties

		private readonly SessionType _sessionType;

		#endregion Properties
	}
}
