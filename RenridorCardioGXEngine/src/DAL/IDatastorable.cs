namespace Renridor.CardioGX.Engine.DAL
{
    /// <summary>
    /// This interface represents objects thatwith which datastore engine can work
    /// </summary>
    internal interface IDatastorable
    {
        /// <summary>
        /// Loads data from database
        /// </summary>
        /// <param name="transaction">Transaction</param>
        /// <returns>Number of rows</returns>
        int Load(Database.Transaction transaction);

        /// <summary>
        /// Loads data from database by using specified select command.
        /// </summary>
        /// <param name="transaction">Transaction</param>
        /// <param name="selectCommand">Select command to perform select</param>
        /// <returns>Number of rows loaded</returns>
        int Load(Database.Transaction transaction, SelectCommands.ISelectCommand selectCommand);

        /// <summary>
        /// Saves data to database
        /// </summary>
        /// <param name="transaction">Transaction</param>
        /// <param name="forceUpdate">Update even if not modified</param>
        /// <returns>Number of rows</returns>
        int Save(Database.Transaction transaction, bool forceUpdate);

        /// <summary>
        /// Deletes data from database
        /// </summary>
        /// <param name="transaction">Transaction</param>
        /// <returns>Number of rows</returns>
        int Delete(Database.Transaction transaction);
    }
}
