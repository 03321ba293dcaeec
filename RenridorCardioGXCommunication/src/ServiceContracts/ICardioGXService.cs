/*
 * Duplex WCF contract. SessionMode.Required needs a binding that supports sessions, and
 * CallbackContract lets the service call ICardioGXClientCallback on the same channel. These
 * operations are request-reply, so the caller waits for each result. Clients read hardware,
 * sessions and exercisers by id or date, report run status, and hand finished results to
 * FinalizeSession.
 */
using System; 
using System.ServiceModel;
using Renridor.CardioGX.Communication.DataContracts;


namespace Renridor.CardioGX.Communication.ServiceContracts
{
    [ServiceContract(SessionMode = SessionMode.Required, CallbackContract = typeof(ICardioGXClientCallback))]
    public interface ICardioGXService
    {
        [OperationContract]
        string GetServerVersion();

        [OperationContract]
        HardwareSettings GetHardwareSettings();

        /// <summary>
        /// Both take a DateTime. GetSessions returns full SessionSettings where GetSessionsIds
        /// returns only ids.
        /// </summary>
        [OperationContract]
        int[] GetSessionsIds(DateTime date);

        [OperationContract]
        SessionSettings[] GetSessions(DateTime date);

        [OperationContract]
        int[] GetParticipantsIds(int sessionId);

        [OperationContract]
        SessionSettings GetSessionSettings(int sessionId);

        [OperationContract]
        CommonSettings GetCommonSettings();

        [OperationContract]
        ExerciserSettings GetExerciserSettings(int sessionId, int exerciserId);

        /// <summary>
        /// Takes the session id, its timing and an array of ExerciseData in one call.
        /// </summary>
        [OperationContract]
        void FinalizeSession(int sessionId, FinishedSessionParameters finishedSession, ExerciseData[] exercisesData);

        [OperationContract]
        void SetSessionPreRunningStatus(int sessionId, Boolean isRunning);

        [OperationContract]
        void SetSessionRunningStatus(int sessionId, Boolean isRunning);

        /// <summary>
        /// Callbacks reach the client through the duplex session, so that channel must stay open
        /// between Subscribe and Unsubscribe.
        /// </summary>
        [OperationContract]
        Boolean Subscribe();

        [OperationContract]
        Boolean CanOperateWithHardware();

        [OperationContract]
        Boolean Unsubscribe();
    }
}
