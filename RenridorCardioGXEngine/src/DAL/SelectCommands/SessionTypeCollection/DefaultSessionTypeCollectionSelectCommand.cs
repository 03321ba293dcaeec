/*
 * Supplies the fixed text query that lists every session type key in ascending order, with no
 * parameters. SessionTypeCollection returns it as its default select command and turns each
 * returned key into a SessionType.
 */
using System.Data;
using Renridor.CardioGX.Engine.DAL.SelectCommands.StoredEntityCollection;

namespace Renridor.CardioGX.Engine.DAL.SelectCommands.SessionTypeCollection
{
    public class DefaultSessionTypeCollectionSelectCommand : SelectCommand, ISelectCommand
    {
        //
        // SelectCommand
        //
        public override string SqlCommand
        {
            get
            {
                return "SELECT SessionType_ID FROM SessionType ORDER BY SessionType_ID";
            }
        }

        public override CommandType SqlCommandType
        {
            get
            {
                return CommandType.Text;
            }
        }

        public override IDataParameter[] SqlParameters
        {
            get
            {
                // An empty array is returned, not null, because the query has no placeholders.
                return new IDataParameter[0];
            }
        }
    }
}
