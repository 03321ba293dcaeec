/*
 * Holds Session entities and adds new ones, while the StoredEntityCollection base drives loading.
 * The base obtains its query from DefaultSelectCommand and passes the resulting key table to
 * DbLoad, which builds each Session from its key, loads it within the same transaction and
 * subscribes the collection to its Changed event. Add rejects null and, for sessions that already
 * have an id, duplicates found by FindById; AddSession builds a new Session from its arguments and
 * routes it through Add.
 */
namespace Renridor.CardioGX.Engine.DAL
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    using Renridor.CardioGX.Engine.Database;
    using Renridor.CardioGX.Engine.DAL.SelectCommands;
    using Renridor.CardioGX.Engine.DAL.SelectCommands.SessionCollection;

    /// <summary>
    /// Implements the ISessionCollection
    /// </summary>
    internal class SessionCollection : StoredEntityCollection<ISession>, ISessionCollection
    {
        #region CONSTRUCTORS

        public SessionCollection()
            : base(null, false)
        { }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// <see cref="ISessionCollection.Add(ISession)"/>
        /// </summary>
        public ISession Add(ISession session)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }
            // Sessions whose Id is null skip the duplicate check, so only sessions with an id are
            // compared against the existing items.
            if (session.Id != null)
            {
                if (FindById(session.Id.Value) != null)
                {
                    throw new Team2EngineException("Can't add session. Dublicate session exists");
                }
            }
            base.Add(session);
            return session;
        }

        /// <summary>
        /// <see cref="ISessionCollection.AddSession"/>
        /// </summary>
        public ISession AddSession(ISessionType sessionType, string name, DateTime date, TimeSpan startTime, TimeSpan startTimeReal, TimeSpan duration, TimeSpan durationReal, bool recurenceEnabled,
                                   DateTime recurUntilDate, SessionRecurType recurType, bool highlightInstructor, string location)
        {
            // Returns the same instance that Add receives, so the caller gets the new session
            // object that was added.
            return Add(new Session(sessionType, name, date, startTime, startTimeReal, duration, durationReal, recurenceEnabled, recurUntilDate, recurType, highlightInstructor, location));
        }

        #endregion

        #region PROTECTED METHODS

        /// <summary>
        /// <see cref="StoredEntityCollection{T}.DbLoad"/>
        /// </summary>
        protected override List<StoredEntity> DbLoad(Transaction transaction, DataTable loadedKeys, ISelectCommand selectCommand)
        {
            if (loadedKeys == null)
            {
                throw new ArgumentNullException("loadedKeyes");
            }
            List<StoredEntity> list = new List<StoredEntity>();

            // Each key row becomes a Session that loads its own columns through the shared
            // transaction and select command; the Changed handler is attached after Load, so it
            // sees only changes made later.
            foreach (DataRow row in loadedKeys.Rows)
            {
                // The key column must unbox as Int64, otherwise the cast throws for that row.
                Session session = new Session((Int64)row[PrimaryKeyName]);

                session.Load(transaction, selectCommand);

                list.Add(session);
                session.Changed += CollectionItemsChangedEventHandler;
            }
            return list;
        }

        /// <summary>
        /// <see cref="StoredEntityCollection{T}.PrimaryKeyName"/>
        /// </summary>
        protected override string PrimaryKeyName
        {
            get
            {
                return "Session_ID";
            }
        }

        /// <summary>
        /// <see cref="StoredEntityCollection{T}.DefaultSelectCommand"/>
        /// </summary>
        protected override ISelectCommand DefaultSelectCommand
        {
            get
            {
                SelectCommands.StoredEntityCollection.SelectCommand command = new DefaultSessionCollectionSelectCommand();

                // FillSelectCommandParameters is empty in this class, so the default command runs
                // with whatever parameters DefaultSessionCollectionSelectCommand supplies itself.
                FillSelectCommandParameters(command);
                return command;
            }
        }

        /// <summary>
        /// <see cref="StoredEntityCollection{T}.FillSelectCommandParameters"/>
        /// </summary>
        protected override void FillSelectCommandParameters(ISelectCommand command)
        {
        }
        #endregion
    }
}
