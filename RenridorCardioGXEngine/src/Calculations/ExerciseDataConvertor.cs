/*
 * Converts heart-rate exercise data between forms. Sorted or offline arrays become
 * ExerciseDataCollection samples, a training RR sequence is aligned to a recording by searching
 * for the offset where the intervals match, piece indexes are carried from one collection onto
 * another by time, and RR intervals become beat-to-beat heart rate. The methods are static and
 * share no state. InstantHeartRate over a collection calls ConvertExercisePieceIndexes to keep cut
 * sessions. The collection-returning methods build new collections, except
 * ConvertExercisePieceIndexes, which rewrites the one it is given.
 */
using System;
using System.Collections.Generic;

namespace Renridor.CardioGX.Engine.Calculations
{
    /// <summary>
    /// Class provides different kind of functions for convertion of data
    /// that is actually depending on current app functionality or is 
    /// provided from OTHER DLL's and is coming in different (OTHER) format
    /// </summary>
    public sealed class ExerciseDataConvertor
    {
        /// <summary>
        /// Copies each (time, value) pair in key order, and SortedList keeps its keys sorted, so
        /// the result is time-ordered.
        /// </summary>
        internal static ExerciseDataCollection OnlineExerciseDataToExerciseDataCollection(SortedList<DateTime, int> data, ExerciseDataType dataType)
        {
            ExerciseDataCollection result = new ExerciseDataCollection(dataType);
            foreach (KeyValuePair<DateTime, int> keyValue in data)
            {
                result.Add(new ExerciseDataSample(keyValue.Value, keyValue.Key));
            }
            return result;
        }

        /// <summary>
        /// Synchronize the training data with the RR exercise data
        /// </summary>
        /// <param name="exerciseData"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        internal static ExerciseDataCollection SynchronizeTrainingData(ExerciseDataCollection exerciseData, ExerciseDataCollection data)
        {
            // Both collections must share a type, and only RR intervals are compared.
            if (data.DataType != exerciseData.DataType)
            {
                throw new ArgumentException("DataType can't be different", "dataType");
            }

            if (data.DataType != ExerciseDataType.RR)
            {
                throw new ArgumentException("DataType must be RR. HR data isn't supported yet", "dataType");
            }

            // trainingOffset is the length of the training sequence and maxShift is how far it can
            // slide inside the recording; a training sequence longer than the recording throws.
            int trainingOffset = data.Count;
            int maxShift = exerciseData.Count - trainingOffset;

            if (maxShift < 0)
            {
                throw new InvalidOperationException("maxShift");
            }

            bool match = false;

            int offset = 0;
            // Tries each start offset below maxShift; with equal counts maxShift is 0, no offset
            // is tried and null is returned.
            for (offset = 0; offset < maxShift; offset++)
            {
                long dif = 0;
                for (int j = 0; j < trainingOffset; j++)
                {
                    ExerciseDataSample sample = data[j];
                    long d = sample.Data - exerciseData[j + offset].Data;
                    dif += Math.Abs(d);
                }

                // Mean absolute difference in whole milliseconds, truncated by integer division,
                // so a match needs the total difference to stay below the sample count: 4 samples
                // differing by 3 ms in all give 3 / 4 = 0.
                dif = dif / trainingOffset;

                if (dif == 0)
                {
                    match = true;
                    break;
                }
            }

            if (match)
            {
                // Found real RR-data, need to make new exercise data
                ExerciseDataCollection synchronizedData = new ExerciseDataCollection(exerciseData.DataType);

                // newTime becomes the first recorded sample's time moved back by the sum of the
                // first offset intervals of data.
                int totalms = 0;
                for (int i = 0; i < offset; i++)
                {
                    totalms += data[i].Data;
                }

                ExerciseDataSample sample0 = exerciseData[0];
                // The whole-millisecond total is passed in the milliseconds slot of the TimeSpan.
                DateTime newTime = sample0.Time - new TimeSpan(0, 0, 0, 0, totalms);

                // Rebuilds the timeline from newTime, stamping each interval and then advancing by
                // it, so sample k is stamped newTime plus the sum of the intervals before it.
                for (int i = 0; i < trainingOffset; i++)
                {
                    int ds = data[i].Data;
                    synchronizedData.Add(new ExerciseDataSample(ds, newTime));
                    newTime += new TimeSpan(0, 0, 0, 0, ds);
                }
                return synchronizedData;
            }
            // null signals that no offset matched, so callers must check for it.
            return null;
        }

        /// <summary>
        /// Converts offline training data to exercise data
        /// </summary>
        /// <param name="beginTime"></param>
        /// <param name="dataType"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        internal static ExerciseDataCollection OfflineTrainingDataToExerciseDataCollection(DateTime beginTime, ExerciseDataType dataType, int[] data)
        {
            ExerciseDataCollection result = new ExerciseDataCollection(dataType);
            // RR values are divided by 1.024 and truncated, e.g. 1024 becomes 1000 ms; the clock
            // advances before each sample is added, so the first sample is stamped one interval
            // after beginTime.
            if (dataType == ExerciseDataType.RR)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    int whole = (int)(data[i] / 1.024);
                    beginTime = beginTime.AddMilliseconds(whole);
                    result.Add(new ExerciseDataSample(whole, beginTime));
                }
            }
            else
            {
                for (int i = 0; i < data.Length; i++)
                {
                    // For other types the enum's integer value is the step in seconds between
                    // samples, applied before each add.
                    beginTime = beginTime.AddSeconds((int)dataType);
                    result.Add(new ExerciseDataSample(data[i], beginTime));
                }
            }
            return result;
        }


        /// <summary>
        /// Converts exercise piece indexes
        /// </summary>
        /// <param name="destData"></param>
        /// <param name="sourceData"></param>
        /// <returns></returns>
        public static ExerciseDataCollection ConvertExercisePieceIndexes(ExerciseDataCollection destData, ExerciseDataCollection sourceData)
        {
            // An empty source leaves destData untouched, including its existing SessionIndexes.
            if (sourceData.Count <= 0)
            {
                return destData;
            }
            // Existing pieces are discarded and rebuilt from the source pieces by matching times,
            // and the same destData instance is returned.
            destData.SessionIndexes.Clear();
            int count = destData.Count;

            foreach (ExerciseDataCollection.PieceIndexes indexes in sourceData.SessionIndexes)
            {
                int i = 0;
                int start = -1;
                int end = -1;

                // Scans from the first sample for each piece: start is the first sample inside the
                // piece's time window, the scan stops at the first sample past endTime, and end is
                // the last sample before that stop.
                for (; i < count; i++)
                {
                    ExerciseDataSample sample = destData[i];
                    DateTime t = sample.Time;
                    if (start == -1 && (indexes.startTime <= t && indexes.endTime >= t))
                    {
                        start = i;
                    }

                    if (indexes.endTime < t)
                    {
                        break;
                    }
                    end = i;
                }

                // Pieces with no sample inside their window are dropped.
                if (start != -1 && end != -1 && end - start >= 0)
                {
                    DateTime n = indexes.startTime;
                    // A piece that runs to the final sample ends at that sample's time rather than
                    // at the source piece's end time.
                    DateTime a = (end == count - 1) ? destData[count - 1].Time : indexes.endTime;
                    destData.SessionIndexes.Add(new ExerciseDataCollection.PieceIndexes(
                        start, n,
                        end, a));
                }
            }

            return destData;
        }
        /// <summary>
        /// Converts HR sample to percent value
        /// </summary>
        /// <param name="sample"></param>
        /// <param name="minHR"></param>
        /// <param name="maxHR"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static int ConvertHRsampleToPersentValue(int sample, int minHR, int maxHR, PercentValues type)
        {
            // Returns 0 for maxHR below 100, an inverted range, or a sample below minHR.
            if (maxHR < 100 || minHR > maxHR || sample < minHR)
            {
                return 0;
            }

            if (type == PercentValues.HR_percent)
            {
                // Percent of maximum, e.g. 150 of 200 gives 75.
                return (int)(100.0 * sample / maxHR);
            }
            // Percent of the range between minHR and maxHR, e.g. 150 with 50..200 gives 100 * 100
            // / 150 = 66 after truncation.
            int result = (int)(100.0 * (sample - minHR) / (maxHR - minHR));
            if (result >= 0)
            {
                return result;
            }
            return 0;
        }

        public static int InstantHeartRate(int rate)
        {
            if (rate <= 0)
            {
                return 0;
            }

            // Converts an RR interval in milliseconds to beats per minute with banker's rounding:
            // 800 ms gives 75, and 960 ms gives 62.5, which rounds to 62.
            return (int)Math.Round(60000d / rate, 0, MidpointRounding.ToEven);
        }

        public static ExerciseDataCollection InstantHeartRate(ExerciseDataCollection samples)
        {
            // Only non-HR data is accepted; zero or negative intervals become 0 bpm, and others
            // use the same rounding as the single-value overload.
            if (samples.IsHR)
            {
                throw new Team2EngineCalculationException("Sample has to be RR type");
            }

            ExerciseDataCollection result = new ExerciseDataCollection(ExerciseDataType.HR_BeatToBeat);
            int rr;
            foreach (ExerciseDataSample sample in samples)
            {
                rr = sample.Data;
                result.Add(new ExerciseDataSample((rr <= 0) ? 0 : (int)Math.Round(60000d / rr, 0, MidpointRounding.ToEven), sample.Time));
            }
            // When the source is cut into pieces, the pieces are recomputed on the result by time;
            // samples map one to one, so their times match.
            if (samples.IsDataCut)
            {
                ConvertExercisePieceIndexes(result, samples);
            }
            return result;
        }

        /// <summary>
        /// Returns dateTime object without ms
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static DateTime DateTimeWithoutMiliseconds(DateTime dateTime)
        {
            // Drops everything below a second, and the new value's Kind is Unspecified whatever
            // the input's Kind.
            return new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute, dateTime.Second);
        }
    }
}
