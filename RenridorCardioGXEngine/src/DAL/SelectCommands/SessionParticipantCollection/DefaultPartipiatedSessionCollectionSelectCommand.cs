/*
 * Builds the query that lists the SessionParticipants rows of one exerciser, which the
 * exerciser-based participant collection uses to find the sessions that exerciser takes part in.
 * SessionExerciser must be set to an exerciser with an Id before SqlParameters is read;
 * FillSelectCommandParameters does this.
 */
using System;
using System.Data;
using System.Data.SQLite;


namespace Renridor.CardioGX.Engine.DAL.SelectCommands.SessionParticipantCollection
{
    public class DefaultPartipiatedSessionCollectionSelectCommand : StoredEntityCollection.SelectCommand, IPartipiatedSessionCollectionSelectCommand
    {
        private IExerciser _sessionExerciser;

        public IExerciser SessionExerciser { get { return _sessionExerciser; } set { _sessionExerciser = value; } }

        public override string SqlCommand
        {
            get
            {
                // Rows come back grouped by Participant_Type, and within each type by ascending
                // Session_ID.
                return "SELECT Session_ID, Exerciser_ID, Participant_Type " +
                       "FROM SessionParticipants " +
                       "WHERE Exerciser_ID = @Exerciser_ID " + 
                       "ORDER BY Participant_Type, Session_ID";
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
                // The check runs on every read of SqlParameters, so an unset or unsaved exerciser
                // fails here instead of as an unbound @Exerciser_ID when the SQL runs.
                if (_sessionExerciser == null || !_sessionExerciser.Id.HasValue)
                    throw new Team2EngineDALException("Can't get SqlParameters. SessionExerciser is null or doesn't have an Id.");

                IDataParameter[] parameters = new IDataParameter[1];
                parameters[0] = new SQLiteParameter("Exerciser_ID", DbType.Int64);
                parameters[0].Value = _sessionExerciser.Id.Value;

                return parameters;
            }
        }
    }
}
