/*
 * Supplies the SQL text and the parameter that select the Advertisement_ID of every advertisement
 * belonging to one session type, in ascending Id order. The session type must be set, and must
 * already have an Id, before SqlParameters is read.
 */
using System.Data;
using System.Data.SQLite;
using Renridor.CardioGX.Engine.DAL.SelectCommands.StoredEntityCollection;

namespace Renridor.CardioGX.Engine.DAL.SelectCommands.AdvertisementCollection
{
     public class DefaultAdvertisementCollectionSelectCommand : SelectCommand, IAdvertisementCollectionSelectCommand
    {
         private ISessionType _sessionType;

         public ISessionType SessionType
        {
            get { return _sessionType;}
            set { _sessionType = value; }
        }

         public override string SqlCommand
        {
            get
            {
                return "SELECT Advertisement_ID "
                     + "FROM Advertisement "
                     + "WHERE SessionType_ID = @SessionType_ID "
                     + "ORDER BY Advertisement_ID;";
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
                // Reading the parameters throws when no session type is set or when it has no Id,
                // because the query cannot be bound without that value.
                if (_sessionType == null || !_sessionType.Id.HasValue)
                    throw new Team2EngineDALException("Can't get SqlParameters", new System.InvalidOperationException("_sessionType is null"));

                IDataParameter[] parameters = new IDataParameter[1];

                parameters[0] = new SQLiteParameter("SessionType_ID", DbType.Int64);
                parameters[0].Value = _sessionType.Id;

                return parameters;
            }
        }
    }
}
