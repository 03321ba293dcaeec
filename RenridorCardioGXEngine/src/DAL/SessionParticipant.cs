/*
 * Represents one SessionParticipants row, the link between a session and an exerciser together
 * with a participant type and a transmitter number. It supplies the SQL and parameters that the
 * StoredEntity base class uses to load, insert, update and delete that row. The row is identified
 * by the pair of session and exerciser ids, not by one key column, so PrimaryKeyName is empty and
 * every WHERE clause uses both ids. Only ParticipantType and TransmitterNumber can change after
 * construction, and their setters report changes through Modifying and Modified.
 */
using System;
using System.Data;
using System.Data.SQLite;
using Renridor.CardioGX.Engine.DAL.SelectCommands;


namespace Renridor.CardioGX.Engine.DAL
{
	/// <summary>
	/// Tallennettava treenin liikkuja.
	/// </summary>
	internal class SessionParticipant : StoredEntity, ISessionParticipant
	{
		/// <summary>
		/// The ids are kept as Int64 to match the DbType.Int64 parameters and the unboxing in
		/// DbLoad; SessionId and ExerciserId expose them narrowed to Int32.
		/// </summary>
		private long _sessionId;
		private long _exerciserId;
		private PlannedSessionParticipantType _participantType;
		private Int32 _transmitterNumber;

		/// <summary>
		/// The field is static, so every SessionParticipant shares one subscriber list;
		/// OnClassInstanceChanged is where it is raised.
		/// </summary>
		public static EventHandler<EventArgs<StoredEntityState>> ClassInstanceChanged;

		/// <summary>
		/// Tallennettava treenin liikkuja konstruktori.
		/// </summary>
		/// <param name="session">Liittyvä treeni</param>
		/// <param name="exerciser">Liikkuja.</param>
		/// <param name="participantType">Liikkuja tyyppi.</param>
		/// <param name="transmitterNumber">Liikkujan kädessä olevan lähettimen numero.</param> 
		internal SessionParticipant(ISession session, IExerciser exerciser, PlannedSessionParticipantType participantType, Int32 transmitterNumber)
		{
			// Both owners must already have an Id, because only the ids are kept; the objects
			// themselves are not referenced after construction.
			if (session == null)
				throw new ArgumentNullException("plannedSession");
			if (!session.Id.HasValue)
				throw new ArgumentException("plannedSession's Id is null");

			if (exerciser == null)
				throw new ArgumentNullException("exerciser");
			if (!exerciser.Id.HasValue)
				throw new ArgumentException("exerciser's Id is null");

			_sessionId = (Int64)session.Id.Value;
			_exerciserId = (Int64)exerciser.Id.Value;
			_participantType = participantType;
			_transmitterNumber = transmitterNumber;
		}

		/// <summary>
		/// Tallennettava treenin liikkuja konstruktori.
		/// </summary>
		/// <param name="sessionId">Harjoituksen id</param>
		/// <param name="exerciserId">Liikkujan id</param>
		internal SessionParticipant(Int64 sessionId, Int64 exerciserId)
			: base(-1)
		{
			// Only the key pair is set here, and type and transmitter number keep their defaults
			// until DbLoad assigns them; the -1 passed to the base matches the _id that DbLoad
			// sets.
			_sessionId = sessionId;
			_exerciserId = exerciserId;
		}

		/// <summary>
		/// Liittyvän harjoituksen Id.
		/// </summary>
		public Int32 SessionId
		{ 
			get
			{
				// This is a narrowing cast from the stored Int64, so an id outside the Int32 range
				// does not come through unchanged.
				return (Int32)_sessionId;
			}
		}

		/// <summary>
		/// Liikkujan Id.
		/// </summary>
		public Int32 ExerciserId
		{ 
			get
			{
				return (Int32)_exerciserId;
			}
		}

		/// <summary>
		/// Liikkujatyyppi joka kuvaa liikkujan roolia liittyvässä harjoituksessa.
		/// </summary>
		public PlannedSessionParticipantType ParticipantType
		{
			get
			{
				return _participantType;
			}
			set
			{
				// Modifying runs on every assignment, even of an equal value, but Modified runs
				// only when the value differs, so setting the current type again reports no
				// modification.
				Modifying();
				if (_participantType != value)
				{
					_participantType = value;
					Modified();
				}
			}
		}

		/// <summary>
		/// Liikkujalle kuuluvan transmitterin numero
		/// </summary>
		public Int32 TransmitterNumber
		{
			get
			{
				return _transmitterNumber;
			}
			set
			{
				// This follows the same pattern as ParticipantType: Modifying always runs, and
				// Modified runs only on a real change.
				Modifying();
				if (_transmitterNumber != value)
				{
					_transmitterNumber = value;
					Modified();
				}
			}
		}

		/// <summary>
		/// Tapahtuman sattuessa kutsutaan tätä metodia.
		/// </summary>
		/// <param name="sender">Tapahtuman lähettäjä</param>
		/// <param name="modification">Entiteetin tila</param>
		protected override void OnClassInstanceChanged(object sender, StoredEntityState modification)
		{
			// With no subscribers the field is null, so this check avoids a NullReferenceException
			// when the event is invoked.
			if (ClassInstanceChanged != null)
				ClassInstanceChanged(sender, new EventArgs<StoredEntityState>(modification));
		}

		#region DbEntityEntity implementation

		protected override IDatastorable[] Components
		{
			get
			{
				// No child objects are stored with a participant, so the array is empty.
				IDatastorable[] components = new IDatastorable[0];
				return components;
			}
		}

		protected override void DbLoad(DataRow loadedValues, SelectPropertiesEnum properties)
		{
			// The check sits outside the try block, so a null row surfaces as
			// ArgumentNullException rather than being wrapped in Team2EngineDALException.
			if (loadedValues == null)
				throw new ArgumentNullException("loadedValues");

			try
			{
				_id = -1;
				// Each column is unboxed to an exact type, so a DBNull or a differently typed
				// value throws InvalidCastException; the catch below wraps it, with the original
				// as the inner exception.
				_sessionId = (Int64)loadedValues["Session_ID"];
				_exerciserId = (Int64)loadedValues["Exerciser_ID"];
				_participantType = (PlannedSessionParticipantType)((Int32)loadedValues["Participant_Type"]);
				_transmitterNumber = (Int32)loadedValues["Transmitter_Number"];
			}
			catch (Exception exception)
			{
				throw new Team2EngineDALException("Can't load PlannedSessionParticipant", exception);
			}
		}

		/// <summary>
		/// There is no single key column; the composite key of Session_ID plus Exerciser_ID is
		/// carried in the parameters of the select, update and delete statements.
		/// </summary>
		protected override string PrimaryKeyName
		{
			get { return String.Empty; }
		}

		protected override IDataParameter[] SelectSqlParameters
		{
			get
			{
				IDataParameter[] parameters = new IDataParameter[2];

				parameters[0] = new SQLiteParameter("Session_ID", DbType.Int64);
				parameters[0].Value = _sessionId;

				parameters[1] = new SQLiteParameter("Exerciser_ID", DbType.Int64);
				parameters[1].Value = _exerciserId;

				return parameters;
			}
		}

		protected override string SelectSql
		{
			get
			{
				return "SELECT Session_ID,Exerciser_ID, Participant_Type, Transmitter_Number " +
                        "FROM SessionParticipants " +
                        "WHERE Session_ID = @Session_ID " +
                        "AND Exerciser_ID = @Exerciser_ID;";
			}
		}

		protected override CommandType SelectCommandType
		{
			get { return CommandType.Text; }
		}

		protected override IDataParameter[] InsertSqlParameters
		{
			get
			{
				SQLiteParameter[] parameters = new SQLiteParameter[4];

				Int32 nextindex = 0;

				parameters[nextindex] = new SQLiteParameter("Session_ID", DbType.Int64);
				// With post-increment, the parameter is created at nextindex, its Value is set on
				// that same element, and only then does the index advance, so slots 0 to 3 fill in
				// order.
				parameters[nextindex++].Value = _sessionId;

				parameters[nextindex] = new SQLiteParameter("Exerciser_ID", DbType.Int64);
				parameters[nextindex++].Value = _exerciserId;

				parameters[nextindex] = new SQLiteParameter("Participant_Type", DbType.Int32);
				parameters[nextindex++].Value = _participantType;

				parameters[nextindex] = new SQLiteParameter("Transmitter_Number", DbType.Int32);
				parameters[nextindex++].Value = _transmitterNumber;

				return parameters;
			}
		}

		protected override string InsertSql
		{
			get
			{
				return "INSERT INTO SessionParticipants(" +
                            "Session_ID, " +
                            "Exerciser_ID, " +
                            "Participant_Type, " +
                            "Transmitter_Number " +
                        ") " + 
                        "VALUES(" +
                            "@Session_ID, " +
                            "@Exerciser_ID, " +
                            "@Participant_Type, " +
                            "@Transmitter_Number " +
                        ");";
			}
		}

		protected override CommandType InsertCommandType
		{
			get { return CommandType.Text; }
		}

		protected override IDataParameter[] UpdateSqlParameters
		{
			get
			{
				IDataParameter[] parameters = new IDataParameter[4];

				Int32 nextIndex = 0;

				parameters[nextIndex] = new SQLiteParameter("Session_ID", DbType.Int64);
				parameters[nextIndex++].Value = _sessionId;

				parameters[nextIndex] = new SQLiteParameter("Exerciser_ID", DbType.Int64);
				parameters[nextIndex++].Value = _exerciserId;

				parameters[nextIndex] = new SQLiteParameter("Participant_Type", DbType.Int32);
				parameters[nextIndex++].Value = _participantType;

				parameters[nextIndex] = new SQLiteParameter("Transmitter_Number", DbType.Int32);
				parameters[nextIndex++].Value = _transmitterNumber;

				return parameters;
			}
		}

		protected override string UpdateSql
		{
			get
			{
				// The key columns also appear in SET, but they get the same parameter values as
				// the WHERE clause, so an update never moves the row to another pair; only
				// Participant_Type and Transmitter_Number really change.
				return "UPDATE\t"+
                            "SessionParticipants " +
                        "SET Session_ID  = @Session_ID, " +
                            "Exerciser_ID       = @Exerciser_ID, " +
                            "Participant_Type   = @Participant_Type, " +
                            "Transmitter_Number   = @Transmitter_Number " +
                        "WHERE Session_ID = @Session_ID " +
                        "AND Exerciser_ID = @Exerciser_ID;";
			}
		}

		protected override CommandType UpdateCommandType
		{
			get { return CommandType.Text; }
		}

		protected override IDataParameter[] DeleteSqlParameters
		{
			get
			{
				IDataParameter[] parameters = new IDataParameter[2];

				parameters[0] = new SQLiteParameter("Session_ID", DbType.Int64);
				parameters[0].Value = _sessionId;

				parameters[1] = new SQLiteParameter("Exerciser_ID", DbType.Int64);
				parameters[1].Value = _exerciserId;

				return parameters;
			}
		}

		protected override string DeleteSql
		{
			get
			{
				// Deletes only the row that matches both ids; if no row matches, nothing is
				// removed.
				return "DELETE FROM SessionParticipants " +
                        "WHERE Session_ID = @Session_ID " +
                        "AND Exerciser_ID = @Exerciser_ID;";
			}
		}

		protected override CommandType DeleteCommandType
		{
			get { return CommandType.Text; }
		}

		public override bool Equals(object obj)
		{
			// Only another SessionParticipant can be equal, so any other type, or null, returns
			// false.
			SessionParticipant participant = obj as SessionParticipant;

			if (participant == null)
				return false;

						
			// Type and transmitter number are ignored, so two instances for the same session and
			// exerciser are equal even when those values differ.
			return (_sessionId == participant._sessionId) && (_exerciserId == participant._exerciserId);
		}

		public override int GetHashCode()
		{
			// XOR is symmetric, so session 3 with exerciser 5 hashes the same as session 5 with
			// exerciser 3, although Equals tells the two apart.
			return _sessionId.GetHashCode() ^ _exerciserId.GetHashCode();
		}
		#endregion
	}
}
