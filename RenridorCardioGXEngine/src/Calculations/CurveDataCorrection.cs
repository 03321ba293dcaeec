/*
 * Runs a whole recorded exercise through a fresh offline CurveData in a single call and copies its
 * three result lists (RR, HR and beat-to-beat HR) into new collections. With correction, each RR
 * or HR sample is checked against the median of a seven-sample window.
 */
namespace Renridor.CardioGX.Engine.Calculations
{
    /// <summary>
    /// Contains interpolation tools for HR and RR values
    /// </summary>
    public static class CurveDataCorrection
    {
        /// <summary>
        /// Does offline correction for exercise data
        /// </summary>
        /// <param name="exerciseData">Original exercise data</param>
        /// <param name="doCorrection">Do correction</param>
        /// <param name="exerciseDataRR">Processed exercise data RR</param>
        /// <param name="exerciseDataHR">Processed exercise data HR</param>
        /// <param name="exerciseDataBtB">Processed exercise data HRBtB</param>
        public static void DoOfflineCorrection(ExerciseDataCollection exerciseData, bool doCorrection, out ExerciseDataCollection exerciseDataRR, out ExerciseDataCollection exerciseDataHR, out ExerciseDataCollection exerciseDataBtB)
        {
            // Offline mode means ProcessedData keeps the accumulated lists instead of clearing
            // them, so one call returns every output.
            CurveData curveData = new CurveData(false);

            try
            {
                // For data types other than RR or the HR variants, AddIncomeData turns correction
                // off and passes samples through.
                ProcessedCurveData processedCurveData = curveData.AddIncomeData(exerciseData, doCorrection);

                exerciseDataRR = new ExerciseDataCollection(ExerciseDataType.RR);
                // RR input yields HR samples computed per time step, tagged HR_1; HR input is
                // copied into the HR list and keeps its own type.
                exerciseDataHR = new ExerciseDataCollection((exerciseData.IsRR) ? ExerciseDataType.HR_1 : exerciseData.DataType);
                exerciseDataBtB = new ExerciseDataCollection(ExerciseDataType.HR_BeatToBeat);

                if (processedCurveData != null)
                {
                    foreach (ExerciseDataSample sample in processedCurveData.RRvalues)
                    {
                        exerciseDataRR.Add(sample);
                    }
                    foreach (ExerciseDataSample sample in processedCurveData.HRValues)
                    {
                        exerciseDataHR.Add(sample);
                    }
                    foreach (ExerciseDataSample sample in processedCurveData.HRbtbValues)
                    {
                        exerciseDataBtB.Add(sample);
                    }
                    // When the source was cut into pieces, each output gets its piece indexes
                    // converted against the source.
                    if (exerciseData.IsDataCut)
                    {
                        ExerciseDataConvertor.ConvertExercisePieceIndexes(exerciseDataRR, exerciseData);
                        ExerciseDataConvertor.ConvertExercisePieceIndexes(exerciseDataHR, exerciseData);
                        ExerciseDataConvertor.ConvertExercisePieceIndexes(exerciseDataBtB, exerciseData);
                    }
                }
            }
            finally
            {
                // Runs even if processing throws, so the calculator's buffers are always cleared.
                curveData.Reset();
            }

        }

    }
}
