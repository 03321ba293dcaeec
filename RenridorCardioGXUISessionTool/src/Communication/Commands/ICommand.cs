using System;

namespace Renridor.CardioGX.UI.SessionTool.Communication.Commands
{
    /// <summary>
    /// A call to the server that runs in the background; Exception holds its failure.
    /// </summary>
    public interface ICommand
    {
        Exception Exception { get; }

        void Execute();
    }

    /// <summary>
    /// Called when a command has finished.
    /// </summary>
    public delegate void CommandCallback(ICommand command);
}
