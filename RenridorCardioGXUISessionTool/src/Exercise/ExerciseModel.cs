using System;
using System.Linq;
using Renridor.CardioGX.Communication.DataContracts;
using Renridor.CardioGX.Engine.Diagnostics;
using Renridor.CardioGX.UI.SessionTool.Communication;

namespace Renridor.CardioGX.UI.SessionTool.Exercise
{
    /// <summary>
    /// The session being exercised, as the server holds it: its settings, its participants and its
    /// running status.
    /// </summary>
    internal class ExerciseModel
    {
        private readonly CardioGXClientHelper _client;

        public event EventHandler<Renridor.CardioGX.Engine.EventArgs<ExerciseData>> DataChanged;

        public ExerciseModel(CardioGXClientHelper client)
        {
            if (client == null)
                throw new ArgumentNullException("client");
            _client = client;
        }

        public CardioGXClientHelper Client
        {
            get { return _client; }
        }

        public int SessionId { get; private set; }

        /// <summary>
        /// Reads the session's settings and each participant's settings from the server, and
        /// raises DataChanged with them.
        /// </summary>
        public void LoadData(int sessionId)
        {
            SessionId = sessionId;
            SessionSettings session = _client.GetSessionSettings(sessionId);
            ExerciserSettings[] participants = (_client.GetParticipantsIds(sessionId) ?? new int[0])
                .Select(id => _client.GetParticipantSettings(sessionId, id))
                .Where(settings => settings != null)
                .ToArray();
            if (DataChanged != null)
                DataChanged(this, new Renridor.CardioGX.Engine.EventArgs<ExerciseData>(new ExerciseData(session, participants)));
        }

        public void SetSessionPreRunningStatus(bool isRunning)
        {
            try
            {
                _client.SetSessionPreRunningStatus(SessionId, isRunning);
            }
            catch (Exception e)
            {
                Logger.HandleException(e);
            }
        }

        /// <summary>
        /// True when the server saved the status.
        /// </summary>
        public bool SetSessionRunningStatus(bool isRunning)
        {
            try
            {
                _client.SetSessionRunningStatus(SessionId, isRunning);
                return true;
            }
            catch (Exception e)
            {
                Logger.HandleException(e);
                return false;
            }
        }
    }
}
