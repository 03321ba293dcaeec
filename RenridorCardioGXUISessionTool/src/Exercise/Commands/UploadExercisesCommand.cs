/*
 * Converts a finished session's times and its participants' exercises into server data contracts
 * when the command is built, then sends them all in one FinalizeSession call on the model's
 * client. Execute only queues the work. The call runs asynchronously through a delegate bound to
 * the client. When it ends, OnCommandEndCallback stores any failure in Exception and reports
 * completion. Exercises without a player, a player id or total statistics are left out, so the
 * upload can carry fewer entries than were passed in.
 */
using System;
using System.Linq;
using System.Threading;
using Renridor.CardioGX.Engine.OnlineMode;
using Renridor.CardioGX.UI.SessionTool.Communication.Commands;
using Contracts = Renridor.CardioGX.Communication.DataContracts;

namespace Renridor.CardioGX.UI.SessionTool.Exercise.Commands
{
    /// <summary>
    /// Sends the results of a finished session to the server (FinalizeSession): one exercise per
    /// participant with its heart-rate samples and statistics.
    /// </summary>
    internal class UploadExercisesCommand : Command
    {
        /// <summary>
        /// Has the same signature as the client's FinalizeSession, so that the call can be started
        /// with BeginInvoke and finished with EndInvoke.
        /// </summary>
        private delegate void FinalizeSessionDelegate(int sessionId, Contracts.FinishedSessionParameters finishedSession, Contracts.ExerciseData[] exercisesData);

        private readonly ExerciseModel _model;
        private readonly Contracts.FinishedSessionParameters _finishedSession;
        private readonly Contracts.ExerciseData[] _exercises;
        private readonly FinalizeSessionDelegate _invokeCommand;

        public UploadExercisesCommand(ExerciseModel model, FinishedSessionParams finishedSession, OnlineExercise[] exercises, CommandCallback callback)
            : base(callback)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            _model = model;
            // Only the begin time, end time and duration of the finished session are sent.
            _finishedSession = new Contracts.FinishedSessionParameters
            {
                BeginTime = finishedSession.BeginTime,
                EndTime = finishedSession.EndTime,
                SessionDuration = finishedSession.SessionDuration,
            };
            // A null array becomes empty. The filter guarantees that ToExerciseData can read
            // Player.Id.Value and TotalStatistics. For example, three exercises, one with no
            // player, give two entries.
            _exercises = (exercises ?? new OnlineExercise[0])
                .Where(exercise => exercise.Player != null && exercise.Player.Id.HasValue && exercise.TotalStatistics != null)
                .Select(ToExerciseData)
                .ToArray();
            // The client is bound here, so Execute calls the client the model held when the
            // command was built.
            _invokeCommand = model.Client.FinalizeSession;
        }

        public Contracts.ExerciseData[] Exercises
        {
            get { return _exercises; }
        }

        /// <summary>
        /// Heart-rate values are cast to short, and a missing maximum, minimum or average becomes
        /// 0. Zone times keep the order of TimeInSportZones.
        /// </summary>
        private static Contracts.ExerciseData ToExerciseData(OnlineExercise exercise)
        {
            Renridor.CardioGX.Engine.ExerciseStatistics statistics = exercise.TotalStatistics;
            return new Contracts.ExerciseData
            {
                ExerciserId = exercise.Player.Id.Value,
                TimeBegin = exercise.TimeBegin,
                TimeEnd = exercise.TimeEnd,
                Data = exercise.EffectiveDataHR1.Select(sample => (short)sample.Data).ToArray(),
                DataType = Contracts.ExerciseDataType.HR1,
                Statistics = new Contracts.ExerciseStatistics
                {
                    ExerciserHRMax = (short)exercise.Player.MaxHR,
                    ExerciserAnaerobicThreshold = (short)exercise.Player.AnaerobicThreshold,
                    HRMax = (short)(statistics.MaxHR ?? 0),
                    HRMin = (short)(statistics.MinHR ?? 0),
                    HRAvg = (short)(statistics.AvgHR ?? 0),
                    KCal = statistics.KCal,
                    TrainingLoad = statistics.TLoad,
                    Feedback = (int)statistics.Feedback,
                    TotalTime = statistics.TotalTime,
                    TimeInSportZones = statistics.TimeInSportZones.Select(zone => zone.Time).ToArray(),
                },
            };
        }

        public override void Execute()
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                // BeginInvoke returns at once; OnCommandEndCallback later runs on a thread-pool
                // thread, not the UI thread.
                _invokeCommand.BeginInvoke(_model.SessionId, _finishedSession, _exercises, OnCommandEndCallback, null);
            });
        }

        protected override void OnCommandEndCallback(IAsyncResult ar)
        {
            try
            {
                // EndInvoke rethrows whatever FinalizeSession threw. It is caught here, so
                // completion is still reported when the upload fails.
                _invokeCommand.EndInvoke(ar);
            }
            catch (Exception e)
            {
                Exception = e;
            }
            OnCommandCompleted();
        }
    }
}
