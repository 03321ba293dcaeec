/*
 * Holds the SessionParticipant rows that belong to one owner, either a session or an exerciser,
 * depending on which constructor is used; exactly one of the two readonly owner fields is
 * non-null. The owner decides which command DefaultSelectCommand builds and which property
 * FillSelectCommandParameters sets on a given command. Loading turns each key row into a
 * SessionParticipant, loads it, and subscribes the collection to its Changed event.
 * AddPlannedSessionParticipant creates new links only when the owner is a session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Renridor.CardioGX.Engine.DAL.SelectCommands;
using Renridor.CardioGX.Engine.DAL.SelectCommands.SessionParticipantCollection;
using Renridor.CardioGX.Engine.Database;


namespace Renridor.CardioGX.Engine.DAL
{
	/// <summary>
	/// Tallennetun tallennettavien objektien kokoelman toteutus
	/// </summary>
	internal class SessionParticipantCollection : StoredEntityCollection<ISessionParticipant>, ISessionParticipantCollection
	{
		private readonly Session _plannedSession;
		private readonly Exerciser _sessionExerciser;

		/// <summary>
		/// Konstruktori yksittäistä treeniä vasten olevalle kokoelmalle.
		/// </summary>
		/// <param name="plannedSession">Treeni</param>
		public SessionParticipantCollection(Session plannedSession)
			: base(plannedSession)
		{
			if (plannedSession == null)
				throw new ArgumentNullException("plannedSession");

			// Setting only this field is what DefaultSelectCommand and FillSelectCommandParameters
			// test when they choose the session-based path.
			_plannedSession = plannedSession;
			_sessionExerciser = null;
		}

		/// <summary>
		/// Konstruktori liikkujaa vasten olevalle kokoelmalle.
		/// </summary>
		/// <param name="sessionExerciser">Liikkuja</param>
		public SessionParticipantCollection(Exerciser sessionExerciser)
			: base(sessionExerciser)
		{
			if (sessionExerciser == null)
				throw new ArgumentNullException("sessionExerciser");

			_plannedSession = null;
			_sessionExerciser = sessionExerciser;
		}

		/// <summary>
		/// Lisää uuden tallentuvan tallennettavien objektien kokoelmaan.
		/// </summary>
		/// <param name="participant">Lisättävä kokoelman</param>
		/// <returns>Lisätty kokoelman</returns>
		public ISessionParticipant Add(ISessionParticipant participant)
		{
			if (participant == null)
				throw new ArgumentNullException("participant");

			// The cast throws InvalidCastException for an ISessionParticipant that is not a
			// StoredEntity, and a participant the collection already contains is refused with
			// Team2EngineDALException.
			if (Contains((StoredEntity)participant))
				throw new Team2EngineDALException("Can't add sessionParticipant. Dublicate sessionParticipant exists");

			base.Add(participant);
			return participant;
		}

		/// <summary>
		/// Lisää liikkujan liitettäväksi harjoitukseen. Ainoastaan harjoitusta vasten luodut kokoelmat
		/// mahdollistavat liikkujien lisäämisen kokoelmaan harjoitukseen.
		/// </summary>
		/// <param name="exerciser">Liikkuja</param>
		/// <param name="participantType">Liikkujan tyyppi.</param>
		/// <param name="transmitterNumber">Liikkujan lähettimen numero.</param>
		/// <returns>Lisätty liikkujan harjoitukseen</returns>
		public ISessionParticipant AddPlannedSessionParticipant(IExerciser exerciser, PlannedSessionParticipantType participantType, int transmitterNumber)
		{
			// A collection built for an exerciser has no session to attach to, so the call throws
			// there every time; the SessionParticipant constructor then validates the exerciser.
			if (_plannedSession == null)
				throw new ArgumentNullException("_plannedSession");

			return Add(new SessionParticipant(_plannedSession, exerciser, participantType, transmitterNumber));
		}

		/// <summary>
		/// Lataa objektien tilan tietokannasta.
		/// </summary>
		/// <param name="transaction">Tietokanta transaktio.</param>
		/// <param name="loadedKeys">Ladattavien objektien avaimet sisältävä taulu.</param>
		/// <param name="selectCommand">Objektien lataamiseen käytettävä SelectCommand.</param>
		/// <returns>Ladatut objektit listassa.</returns>
		protected override List<StoredEntity> DbLoad(Transaction transaction, DataTable loadedKeys, ISelectCommand selectCommand)
		{
			if (loadedKeys == null)
				throw new ArgumentNullException("loadedKeyes");

			List<StoredEntity> list = new List<StoredEntity>();

			SessionParticipant sp;
			foreach(DataRow row in loadedKeys.Rows)
			{
				// Each key row must hold Session_ID and Exerciser_ID as boxed Int64 values; the
				// participant then fills itself through Load, using the same transaction and
				// select command.
				sp = new SessionParticipant((Int64)row["Session_ID"], (Int64)row["Exerciser_ID"]);
				sp.Load(transaction, selectCommand);
				list.Add(sp);
				// The handler is attached only after Load and after the item is in the list, so
				// nothing Load raises reaches the collection.
				sp.Changed += CollectionItemsChangedEventHandler;
			}
			
			return list;
		}

		#region StoredEntityCollection<SessionParticipant> implementation

		protected override string PrimaryKeyName
		{
			get { return string.Empty; }
		}

		protected override ISelectCommand DefaultSelectCommand
		{
			get
			{
				SelectCommands.StoredEntityCollection.SelectCommand selectCommand = null;

				if (_plannedSession != null)
				{
					selectCommand = new DefaultSessionParticipantCollectionSelectCommand();
				}
				else if (_sessionExerciser != null)
				{
					selectCommand = new DefaultPartipiatedSessionCollectionSelectCommand();
				}

				// The command stays null only when neither owner is set, which the constructors
				// rule out because each one rejects a null owner.
				if (selectCommand != null)
				{
					FillSelectCommandParameters(selectCommand);
				}

				return selectCommand;
			}
		}

		protected override void FillSelectCommandParameters(ISelectCommand command)
		{
			// A null command is ignored. A command that matches neither interface, or not the one
			// for this owner, is left unfilled, and for the commands shown its SqlParameters then
			// throws.
			if (command == null)
				return;

			if (_plannedSession != null)
			{
				ISessionParticipantCollectionSelectCommand sessionParticipantCmd = command as ISessionParticipantCollectionSelectCommand;
				if (sessionParticipantCmd != null)
				{
					sessionParticipantCmd.PlannedSession = _plannedSession;
				}
			}
			else if(_sessionExerciser != null)
			{
				IPartipiatedSessionCollectionSelectCommand sessionCollectionParticipatedCmd = command as IPartipiatedSessionCollectionSelectCommand;
				if (sessionCollectionParticipatedCmd != null)
				{
					sessionCollectionParticipatedCmd.SessionExerciser = _sessionExerciser;
				}
			}
		}

		#endregion
	}
}
