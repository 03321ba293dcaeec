/*
 * Supplies a fixed plain-text SQL query that selects every Transmitter_ID from the Transmitter
 * table, with no parameters, for loading a transmitter collection through the SelectCommand base.
 * The query text and the parameter array are built once in the constructor, and the overriding
 * properties return them unchanged on every call.
 */
using System.Data;
using Renridor.CardioGX.Engine.DAL.SelectCommands.StoredEntityCollection;

namespace Renridor.CardioGX.Engine.DAL.SelectCommands.TransmitterCollection
{
    /// <summary>
    /// This class represents transmitter collection select command.
    /// </summary>
    public class DefaultTransmitterCollectionSelectCommand : SelectCommand, ITransmitterCollectionSelectCommand
    {
        private readonly string _sql;
        private readonly IDataParameter[] _sqlParameters;

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultTransmitterCollectionSelectCommand"/> class.
        /// </summary>
        public DefaultTransmitterCollectionSelectCommand()
        {
            _sql = "SELECT Transmitter_ID FROM Transmitter;";
            // Empty rather than null, because the query has no placeholders to bind.
            _sqlParameters = new IDataParameter[] { };
        }

        #endregion

        #region SelectCommand interface members

        /// <exclude/>
        public override string SqlCommand
        {
            get { return _sql; }
        }

        /// <exclude/>
        public override CommandType SqlCommandType
        {
            // Text, so the SqlCommand string runs as a query and not as a stored procedure name.
            get { return CommandType.Text; }
        }

        /// <exclude/>
        public override IDataParameter[] SqlParameters
        {
            get { return _sqlParameters; }
        }


        #endregion

    }
}
