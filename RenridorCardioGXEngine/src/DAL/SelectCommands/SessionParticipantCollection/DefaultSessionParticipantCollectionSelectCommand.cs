/*
 * Builds the query that lists every SessionParticipants row of one session. PlannedSession must be
 * set to a session with an Id before SqlParameters is read; the parameter named Session_ID binds
 * to @Session_ID in the text.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace Renridor.CardioGX.Engine.DAL.SelectCommands.SessionParticipantCollection
{
    public class DefaultSessionParticipantCollectionSelectCommand : StoredEntityCollection.SelectCommand, ISessionParticipantCollectionSelectCommand
    {
        private ISession _plannedSession;

        public ISession PlannedSession { get { return _plannedSession; } set { _plannedSession = value; } }

        public override string SqlCommand
        {
            get
            {
                // Sorting by Participant_Type first keeps participants of the same type together,
                // with ascending Exerciser_ID inside each type.
                return "SELECT Session_ID, Exerciser_ID, Participant_Type " +
                       "FROM SessionParticipants " +
                       "WHERE Session_ID = @Session_ID " +
                       "ORDER BY Participant_Type, Exerciser_ID";
            }
        }

        public override CommandType SqlCommandType
        {
            get { return CommandType.Text; }
        }

        public override IDataParameter[] SqlParameters
        {
            get
            {
                // The check runs again on each read, because PlannedSession can be reassigned
                // between reads; with no saved session it throws instead of returning an empty
                // array.
                if (_plannedSession == null || !_plannedSession.Id.HasValue)
                    throw new Team2EngineDALException("Can't get SqlParameters. PlannedSession is null or doesn't have an Id.");

                IDataParameter[] parameters = new IDataParameter[1];
                parameters[0] = new SQLiteParameter("Session_ID", DbType.Int64);
                parameters[0].Value = _plannedSession.Id.Value;

                return parameters;
            }
        }
    }
}
