/*
 * Fetches hardware settings from the service without blocking the caller. Execute queues a
 * thread-pool work item that starts the service call asynchronously through a delegate, and the
 * end callback collects the outcome. On success Result holds the settings; on failure Result is
 * null and Exception holds the error. Either way OnCommandCompleted is called afterwards, so
 * Result should be read only after that.
 */
using System;
using System.Threading;
using Renridor.CardioGX.Communication.DataContracts;
using Renridor.CardioGX.Communication.ServiceContracts;


namespace Renridor.CardioGX.UI.SessionTool.Communication.Commands
{
    internal class GetHardwareSettingsCommand : Command
    {

        private delegate HardwareSettings GetHardwareSettingsDelegate();

        private HardwareSettings _result;
        private GetHardwareSettingsDelegate _invokeCommand;

        /// <summary>
        /// GetHardwareSettingsCommand Constructor
        /// </summary>
        /// <param name="service">service proxy</param>
        /// <param name="callback">callback</param>
        public GetHardwareSettingsCommand(ICardioGXService service, CommandCallback callback)
            : base(callback)
        {
            if (service == null)
                throw new ArgumentNullException("CardioGXService");

            // Bound once to the given proxy's method, so every Execute calls that same proxy.
            _invokeCommand = service.GetHardwareSettings;
        }

        public override void Execute()
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                _invokeCommand.BeginInvoke(OnCommandEndCallback, null);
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
                Exception = e;
            }
            OnCommandCompleted();
        }
        public HardwareSettings Result
        {
            get { return _result; }
        }
    }
}
