/*
 * Base for asynchronous commands: subclasses start work in Execute, finish it in
 * OnCommandEndCallback, may set Exception on failure, then call OnCommandCompleted to pass the
 * command itself to the optional callback.
 */
using System;

namespace Renridor.CardioGX.UI.SessionTool.Communication.Commands
{
    public abstract class Command : ICommand
    {
        private CommandCallback _callback;
        private Exception _exception;
        public abstract void Execute();
        protected abstract void OnCommandEndCallback(IAsyncResult ar);

        protected Command()
        {
        }

        protected Command(CommandCallback callback)
        {
            _callback = callback;        
        }

        public Exception Exception
        {
            get { return _exception; }
            protected set { _exception = value; }
        }

        protected void OnCommandCompleted()
        {
            // With the parameterless constructor no callback exists, so completion is not
            // reported.
            if (_callback != null)
            {
                _callback(this);
            }
        }
    }
}
