/*
 * Callback contract of ICardioGXService, which the service calls on the client over the duplex
 * channel. Every operation is one-way, so the service does not wait for the client to handle a
 * call.
 */
using System;
using System.ServiceModel;
using Renridor.CardioGX.Communication.DataContracts;

namespace Renridor.CardioGX.Communication.ServiceContracts
{
    public interface ICardioGXClientCallback
    {
        [OperationContract(IsOneWay = true)]
        void GetOnlineStatus(OnlineSessionStatus status);

        /// <summary>
        /// Passes only an id or a date, not the changed data itself.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void OnSessionChanged(int sessionId);

        [OperationContract(IsOneWay = true)]
        void OnSessionListChanged(DateTime date);

        [OperationContract(IsOneWay = true)]
        void OnExerciserChanged(int exerciserId);

    }
}
