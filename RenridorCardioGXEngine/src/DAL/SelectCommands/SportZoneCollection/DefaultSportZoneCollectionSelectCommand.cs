/*
 * Builds the query that lists the sport zone keys of one session type, ordered by zone order with
 * the key breaking ties, and binds that session type's database id as its only parameter.
 */
using System.Data;
using System.Data.SQLite;
using Renridor.CardioGX.Engine.DAL.SelectCommands.StoredEntityCollection;

namespace Renridor.CardioGX.Engine.DAL.SelectCommands.SportZoneCollection
{
    /// <summary>
    /// Selects the keys of all sport zones of one session type, in zone order.
    /// </summary>
    public class DefaultSportZoneCollectionSelectCommand : SelectCommand, ISportZoneCollectionSelectCommand
    {
        private ISessionType _sessionType;

        public ISessionType SessionType
        {
            get { return _sessionType; }
            set { _sessionType = value; }
        }

        public override string SqlCommand
        {
            get
            {
                return "SELECT SportZone_ID "
                     + "FROM SportZone "
                     + "WHERE SessionType_ID = @SessionType_ID "
                     + "ORDER BY Order_Index, SportZone_ID;";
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
                // Reading the parameters before a saved session type has been assigned throws, so
                // SessionType must be set first.
                if (_sessionType == null || !_sessionType.Id.HasValue)
                    throw new Team2EngineDALException("Can't get SqlParameters", new System.InvalidOperationException("_sessionType is null"));

                IDataParameter[] parameters = new IDataParameter[1];
                // The name must match the @SessionType_ID placeholder in SqlCommand.
                parameters[0] = new SQLiteParameter("SessionType_ID", DbType.Int64);
                parameters[0].Value = _sessionType.Id;

                return parameters;
            }
        }
    }
}
