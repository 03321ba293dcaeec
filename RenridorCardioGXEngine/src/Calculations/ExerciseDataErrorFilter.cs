/*
 * Resamples non-RR exercise data onto a fixed grid whose step in seconds is the integer value of
 * the data type, starting at the first sample's time. Each grid window emits one sample stamped at
 * the window start. That sample is the integer average of the window's nonzero values or, when it
 * has none, the value of the sample that lies past the window.
 */
using System.Collections.Generic;

namespace Renridor.CardioGX.Engine.Calculations
{
    /// <summary>
    /// Class provides functionality of filtrating various errors
    /// the data can contain due to equipmen failer etc..
    /// </summary>
    public static class ExerciseDataErrorFilter
    {
        /// <summary>
        /// Correct exercse data gaps
        /// </summary>
        /// <param name="exerciseData"></param>
        /// <returns></returns>
        public static ExerciseDataCollection CorrectExerciseDataGaps(ExerciseDataCollection exerciseData)
        {
            if (exerciseData.DataType == ExerciseDataType.RR)
            {
                throw new System.ArgumentException("exerciseData.DataType is invalid");
            }

            ExerciseDataCollection result = new ExerciseDataCollection(exerciseData.DataType);

            if (exerciseData.Count == 0)
            {
                return result;
            }

            System.DateTime cursor = exerciseData[0].Time;
            System.DateTime borderTime = cursor.AddSeconds((int)exerciseData.DataType);

            List<int> buffer = new List<int>();
            long value = 0;
            ExerciseDataSample sample = exerciseData[0];
            for (int i = 0; i < exerciseData.Count; i++)
            {
                sample = exerciseData[i];
                // Zero values inside the current window are left out of the average.
                if (cursor <= sample.Time && borderTime > sample.Time)
                {
                    if (sample.Data != 0)
                    {
                        buffer.Add(sample.Data);
                    }
                }
                else if (borderTime <= sample.Time)
                {
                    // A sample at or past the border closes the window; with nothing buffered the
                    // window copies this sample's value, so every empty window in a gap takes the
                    // first value after it. Example with a 5 s step: 100 at 0 s, 110 at 2 s and
                    // 120 at 12 s give 105 at 0 s, 120 at 5 s and 120 at 10 s.
                    value = 0;
                    if (buffer.Count > 0)
                    {
                        foreach (int number in buffer)
                        {
                            value += number;
                        }
                        value = value / buffer.Count;
                    }
                    else
                    {
                        value = (long)sample.Data;
                    }
                    result.Add(new ExerciseDataSample((int)value, cursor));
                    buffer.Clear();
                    cursor = borderTime;
                    borderTime = cursor.AddSeconds((int)exerciseData.DataType);
                    // Steps back so the same sample is tested against the next window.
                    i--;
                }
            }

            // Flushes the last window; if it holds nothing, the last sample's value is used.
            value = 0;
            if (buffer.Count > 0)
            {
                foreach (int number in buffer)
                {
                    value += number;
                }
                value = value / buffer.Count;
            }
            else
            {
                value = (long)sample.Data;
            }

            result.Add(new ExerciseDataSample((int)value, cursor));
            return result;
        }
    }
}
