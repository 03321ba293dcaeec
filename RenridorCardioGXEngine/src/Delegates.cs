/*
 * Declares generic void delegates that take one to three values. The static Delegates class groups
 * the delegates for online exercise, session, date-time and connection callbacks, plus ones for
 * empty notifications and download progress.
 */
using System;

#region delegates
namespace Renridor.CardioGX.Engine
{
    // --------------------------------------------------
    // DELEGATES
    // --------------------------------------------------
    // Delegate with parameters
    public delegate void Delegate<T>(T value);
    public delegate void Delegate<T1,T2>( T1 value1, T2 value2 );
    public delegate void Delegate<T1, T2, T3>(T1 value1, T2 value2, T3 value3);

    // CardioGX delegates
    public static class Delegates
    {
        public delegate void OnlinePlayers (OnlineMode.IPlayer originalPlayer, OnlineMode.OnlineExercise onlineExerices);
        /// <summary>
        /// The Online delegates other than OnlinePlayers return bool, so a handler can give a yes
        /// or no answer back to its caller.
        /// </summary>
        public delegate bool OnlineSession (DateTime dateTime, DAL.ISessionType trainingSession);
        public delegate bool OnlineDateTime (DateTime dateTime);
        public delegate bool OnlineConnection (DateTime dateTime, bool errorCorrection);

        public delegate void Empty();
        public delegate void DownloadFilesProgress(int bytesReaded, int totalBytes);
    }
}
#endregion
