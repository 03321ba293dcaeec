/*
 * Lists the outcomes a transaction can report, with None as the zero default.
 */
namespace Renridor.CardioGX.Engine.Database
{
    /// <summary>
    /// TransactionEventArgs enum
    /// </summary>
    internal enum TransactionEventArgs
    {
        None = 0,
        Commited = 1,
        RolledBack = 2
    }
}
