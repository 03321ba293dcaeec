namespace Renridor.CardioGX.Engine.DAL.SelectCommands.ExerciserCollection
{
    using System.Data;

    using Renridor.CardioGX.Engine.DAL.SelectCommands.StoredEntityCollection;

    /// <summary>
    /// The SelectCommand objects is used to extrect the information necesssary used when loading all the possible ExerciserCollections
    /// </summary>
    public class DefaultExerciserCollectionSelectCommand : SelectCommand, ISelectCommand
    {
        /// <summary>
        /// <see cref="SelectCommand.SqlCommand"/>
        /// </summary>
        public override string SqlCommand
        {
            get
            {
                // The list is ordered by Order_Index first, with Exerciser_ID breaking ties so the
                // order is stable when indexes are equal.
                return "SELECT Exerciser_ID FROM Exerciser ORDER BY Order_Index, Exerciser_ID";
            }
        }
        /// <summary>
        /// <see cref="SelectCommand.SqlCommandType"/>
        /// </summary>
        public override CommandType SqlCommandType
        {
            get
            {
                return CommandType.Text;
            }
        }

        /// <summary>
        /// <see cref="SelectCommand.SqlParameters"/>
        /// </summary>
        public override IDataParameter[] SqlParameters
        {
            get
            {
                // An empty array rather than null, since this query takes no parameters.
                return new IDataParameter[0];
            }
        }
    }
}
