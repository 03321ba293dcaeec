/*
 * Wraps a provider DbTransaction and forwards to it the connection, isolation level, commit,
 * rollback and disposal. After a Commit or Rollback that returns normally, it raises
 * TransactionCompleted with Commited or RolledBack. Every member throws InvalidOperationException
 * when the inner transaction is null. The constructor already rejects null, and the field is
 * assigned nowhere else in the shown code.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Renridor.CardioGX.Engine.Database
{
    internal sealed class Transaction : DbTransaction
    {
        /// <summary>
        /// A public field created with the instance, so subscribers can attach right after
        /// construction.
        /// </summary>
        public Event<EventArgs<TransactionEventArgs>> TransactionCompleted = new Event<EventArgs<TransactionEventArgs>>();

        private DbTransaction _transaction;
		
        public Transaction( DbTransaction transaction )
        {
            if( transaction == null )
            {
                throw new ArgumentNullException( "transaction" );
            }

            _transaction = transaction;
        }
        public DbConnection SqlConnection
        {
            get
            {
                if( _transaction == null )
                {
                    throw new InvalidOperationException( "Transaction can not be null" );
                }

                // The connection comes from the inner transaction and is not stored separately.
                return _transaction.Connection;
            }
        }

        public DbTransaction SqlTransaction
        {
            get
            {
                if( _transaction == null )
                {
                    throw new InvalidOperationException( "Transaction can not be null" );
                }

                return _transaction;
            }
        }

        protected override DbConnection DbConnection
        {
            get
            {
                if( _transaction == null )
                {
                    throw new InvalidOperationException( "Transaction can not be null" );
                }

                return _transaction.Connection;
            }
        }

        public override IsolationLevel IsolationLevel
        {
            get
            {
                if( _transaction == null )
                {
                    throw new InvalidOperationException( "Transaction can not be null" );
                }

                return _transaction.IsolationLevel;
            }
        }

        public override void Rollback()
        {
            if( _transaction == null )
            {
                throw new InvalidOperationException( "Transaction can not be null" );
            }

            // If the inner Rollback throws, the completion event is not raised.
            _transaction.Rollback();

            OnTransactionCompleted( TransactionEventArgs.RolledBack );
        }

        protected override void Dispose( bool disposing )
        {
            if( _transaction == null )
            {
                throw new InvalidOperationException( "Transaction can not be null" );
            }

            // The inner transaction is disposed only on an explicit dispose, not from a finalizer
            // path.
            if( disposing )
            {
                _transaction.Dispose();
            }
        }

        public override void Commit()
        {
            if( _transaction == null )
            {
                throw new InvalidOperationException( "Transaction can not be null" );
            }

            // The commit happens first. The event follows only if Commit returned without
            // throwing.
            _transaction.Commit();

            OnTransactionCompleted( TransactionEventArgs.Commited );
        }

        private void OnTransactionCompleted( TransactionEventArgs args )
        {
            if( TransactionCompleted != null )
            {
                // Subscribers receive this wrapper as sender, with the outcome wrapped in
                // EventArgs.
                TransactionCompleted.Invoke( this, new EventArgs<TransactionEventArgs>( args ) );
            }
        }
    }
}
