/*
 * Contract for computing a training's feedback or summary, each taking the Training by ref and
 * returning an Execution.
 */
using System;

namespace RenridorMath.Interface
{
    public interface ITraining
    {
        [Obsolete("use method CalculateTrainingSummary")]
        Execution CalculateTrainingFeedback(ref Renridor.Exercise.Training exercise);
        Execution CalculateTrainingSummary(ref Renridor.Exercise.Training exercise);
    }
}
