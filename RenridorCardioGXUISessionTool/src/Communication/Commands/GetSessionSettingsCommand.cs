/*
 * Fetches one session's settings from the service asynchronously, the same way as the hardware
 * settings command but with the session id captured at construction. Execute queues a pool work
 * item that starts the delegate call with that id. The end callback then stores either the
 * settings in Result or the caught error in Exception before calling OnCommandCompleted.
 */
using System;
using System.ServiceModel;
using System.Threading;
using Renridor.CardioGX.Communication.DataContracts;
using Renridor.CardioGX.Communication.ServiceContracts;

namespace Renridor.CardioGX.UI.SessionTool.Communication.Commands
{
    internal class GetSessionSettingsCommand : Command
    {
        private delegate SessionSettings GetSessionSettingsDelegate(Int32 sessionId);
        
        private SessionSettings _result;
        private GetSessionSettingsDelegate _invokeCommand;
        private Int32 _sessionId;

        /// <summary>
        /// GetSessionSettingsCommand Constructor
        /// </summary>
        /// <param name="service">service proxy</param>
        /// <param name="id">session id</param>
        /// <param name="callback">callback</param>
        public GetSessionSettingsCommand(ICardioGXService service, Int32 id, CommandCallback callback)
            : base(callback)
        {
            if (service == null)
                throw new ArgumentNullException("CardioGXService");

            // The id is fixed per instance, so fetching another session needs a new command.
            _sessionId = id;
            _invokeCommand = service.GetSessionSettings;
        }

        public override void Execute()
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                _invokeCommand.BeginInvoke(_sessionId, OnCommandEndCallback, null);
            });
        }

        protected override void OnCommandEndCallback(IAsyncResult ar)
        {
            try
            {
                _result = _invokeCommand.EndInvoke(ar);
            }
            catch (Exception e)
            {
                _result = null;
                // EndInvoke rethrows any error from the service call, so a failure is caught here
                // and leaves Result null.
                Exception = e;
            }
            OnCommandCompleted();
        }

        public SessionSettings Result
        {
            get { return _result; }
        }
    }
}
