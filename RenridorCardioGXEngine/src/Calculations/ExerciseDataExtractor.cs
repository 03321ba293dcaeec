/*
 * Cuts ranges out of a time-ordered exercise collection, either by a list of time intervals or by
 * one begin/end time pair, and keeps the session piece indexes consistent with the new positions.
 * The time-pair entry point finds the first and last sample inside the bounds. It hands their
 * positions to a private overload that copies the range and shifts any overlapping pieces.
 */
using System;
using System.Collections.Generic;

namespace Renridor.CardioGX.Engine.Calculations
{
    /// <summary>
    /// Class provides functionality of extracting exercise data
    /// from specified intervals or with speccified boundaries
    /// </summary>
    public sealed class ExerciseDataExtractor
    {
        /// <summary>
        /// Copies the samples of each interval into one result and records a piece for each copied
        /// interval, with positions counted within the result; null arguments raise
        /// ArgumentException.
        /// </summary>
        public static ExerciseDataCollection ExtractEffectiveDataEx(ExerciseDataCollection exerciseData, IEnumerable<DateTimeInterval> exerciseSessionMarkers)
        {
            if (exerciseData == null)
            {
                throw new ArgumentException("The exercise's data is null", "exercise");
            }
            if (exerciseSessionMarkers == null)
            {
                throw new ArgumentException("The exercise's session marker's collection is null", "exercise");
            }

            ExerciseDataCollection result = new ExerciseDataCollection(exerciseData.DataType);

            // offset is shared by all intervals and never reset, so the intervals must come in
            // ascending time order; a sample that stopped one interval's scan is examined again by
            // the next.
            int offset = 0;

            foreach (DateTimeInterval pair in exerciseSessionMarkers)
            {
                int start = -1;
                int end = -1;

                for (; offset < exerciseData.Count; offset++)
                {
                    if (start == -1)
                    {
                        if (pair.beginTime <= exerciseData[offset].Time)
                        {
                            if (pair.endTime >= exerciseData[offset].Time)
                            {
                                start = offset;
                            }
                        }
                    }

                    // The scan stops at the first sample past the interval, and end is the last
                    // sample before it.
                    if (pair.endTime < exerciseData[offset].Time)
                    {
                        break;
                    }
                    end = offset;
                }

                // An interval with no sample inside it adds neither samples nor a piece.
                if (start != -1 && end != -1 && end - start >= 0)
                {
                    DateTime sb = pair.beginTime;
                    // When the interval reaches the last sample, the piece ends at that sample's
                    // time rather than at the interval's end.
                    DateTime a = (end == exerciseData.Count - 1) ? exerciseData[exerciseData.Count - 1].Time : pair.endTime;

                    int pos = result.Count;
                    result.AddRange(exerciseData, start, (end - start + 1));
                    // pos is where the copied block starts in the result; e.g. copying samples
                    // 10..14 after 3 existing ones records the piece as 3..7.
                    result.SessionIndexes.Add(new ExerciseDataCollection.PieceIndexes(pos, sb, (pos + end - start), a));
                }
            }


            return result;
        }

        /// <summary>
        /// Extracts exercise data using specified being and end times
        /// </summary>
        /// <param name="exerciseData"></param>
        /// <param name="beginTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public static ExerciseDataCollection ExtractExerciseDataEx(ExerciseDataCollection exerciseData, DateTime beginTime, DateTime endTime)
        {
            if (exerciseData == null)
            {
                throw new ArgumentNullException("exerciseData");
            }

            int count = exerciseData.Count;
            int start = -1, end = -1;

            // Searches from both ends at once: start is the first sample at or after beginTime,
            // and end is the last at or before endTime. With samples at 0..9 s and bounds of 3 s
            // and 6 s, both are found at i = 3. An unmatched bound stays -1 and yields an empty
            // result.
            for (int i = 0; i < count; i++)
            {
                ExerciseDataSample pair = exerciseData[i];
                if (pair.Time >= beginTime && start == -1)
                {
                    start = i;
                }

                if (exerciseData[count - i - 1].Time <= endTime && end == -1)
                {
                    end = count - i - 1;
                }

                if (start != -1 && end != -1)
                {
                    break;
                }
            }

            return ExtractExerciseDataEx(exerciseData, start, end);
        }


        /// <summary>
        /// Extracts exercise data using begin and end position
        /// </summary>
        /// <param name="exerciseData"></param>
        /// <param name="beginPosition"></param>
        /// <param name="endPosition"></param>
        /// <returns></returns>
        private static ExerciseDataCollection ExtractExerciseDataEx(ExerciseDataCollection exerciseData, int beginPosition, int endPosition)
        {
            ExerciseDataCollection result = new ExerciseDataCollection(exerciseData.DataType);

            // Any negative, reversed or out-of-range position gives an empty collection of the
            // same type.
            if (beginPosition < 0 || endPosition < 0 || beginPosition > endPosition || beginPosition >= exerciseData.Count || beginPosition < 0 || endPosition >= exerciseData.Count)
            {
                return result;
            }

            result.AddRange(exerciseData, beginPosition, (endPosition - beginPosition + 1));
            foreach (ExerciseDataCollection.PieceIndexes pair in exerciseData.SessionIndexes)
            {
                // Keeps pieces that touch the range; the start is clamped to 0 and the end to the
                // last extracted sample.
                if (pair.start >= beginPosition || pair.end >= beginPosition)
                {
                    if (pair.start <= endPosition || pair.end <= endPosition)
                    {
                        // Example: extracting 10..20, a piece 5..15 becomes 0..5 and a piece
                        // 18..30 becomes 8..10.
                        ExerciseDataCollection.PieceIndexes indexes = pair;
                        indexes.start -= beginPosition;
                        if (indexes.start < 0)
                        {
                            indexes.start = 0;
                        }

                        indexes.end -= beginPosition;
                        if (indexes.end > endPosition - beginPosition)
                        {
                            indexes.end = endPosition - beginPosition;
                        }

                        result.SessionIndexes.Add(indexes);
                    }
                }
            }

            return result;
        }
    }
}
