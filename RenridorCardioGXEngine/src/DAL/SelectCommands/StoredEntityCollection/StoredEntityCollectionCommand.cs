using System.Data;
using System.Data.SQLite;

namespace Renridor.CardioGX.Engine.DAL.SelectCommands.StoredEntityCollection
{
    /// <summary>
    /// Implements methods and properties needed for StoredEntityCollection query.
    /// </summary>
    public abstract class StoredEntityCollectionCommand : ISelectCommand
    {
        #region Interface ISelectCommand Implementation

        /// <summary>
        /// Gets or sets properties of StoredEntity selection.
        /// </summary>
        public abstract SelectPropertiesEnum Properties { get; set; }

        /// <summary>
        /// Gets string representation of the SQL query.
        /// </summary>
        public abstract string SqlCommand { get; }

        /// <summary>
        /// Gets SQL command type.
        /// </summary>
        public abstract CommandType SqlCommandType { get; }

        /// <summary>
        /// Gets SQL parameters to use in the query.
        /// </summary>
        public abstract IDataParameter[] SqlParameters { get; }

        #endregion Interface ISelectCommand Implementation
    }
}
