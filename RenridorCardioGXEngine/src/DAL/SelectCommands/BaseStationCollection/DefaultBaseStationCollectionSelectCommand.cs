using System.Data;
using Renridor.CardioGX.Engine.DAL.SelectCommands;

namespace Renridor.CardioGX.Engine.DAL.SelectCommands.BaseStationCollection
{
    /// <summary>
    /// Selects every base station id with no filter. DbLoad then turns each returned Basestation_ID
    /// into a loaded station.
    /// </summary>
    public class DefaultBaseStationCollectionSelectCommand : StoredEntityCollection.SelectCommand, IBaseStationCollectionSelectCommand
    {
        // Since this statement is immutable, it is ok to declare and initialize
        // the 'Sql' constant here.
        private readonly string _sql = @"SELECT Basestation_ID FROM [Basestation];";

        /// <summary>
        /// An empty array rather than null, so consumers can iterate the parameters without a null
        /// check.
        /// </summary>
        private readonly IDataParameter[] _sqlParameters = new IDataParameter[0];

        public DefaultBaseStationCollectionSelectCommand()
        {
            // Nothing to do.
        }

        public override string SqlCommand
        {
            get { return _sql; }
        }

        public override CommandType SqlCommandType
        {
            get { return CommandType.Text; }
        }

        public override IDataParameter[] SqlParameters
        {
            get { return _sqlParameters; }
        }
    }
}
