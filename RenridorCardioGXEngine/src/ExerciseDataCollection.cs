/*
 * Holds a series of samples as two parallel lists, 16-bit values and DateTime.ToBinary times,
 * which every mutator changes together so that index i in each list belongs to the same sample.
 * ExerciseDataSample objects are built anew on each read, and values beyond the Int16 range are
 * clamped on the way in. The collection also keeps a data type, where RR versus anything else
 * decides IsRR and IsHR, and a list of pieces whose presence marks the data as cut. The Stream
 * constructor and GetObjectData share one layout: string tag, Int32 type, Int32 count, then Int16
 * value and Int64 time per sample.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using Renridor.CardioGX.Engine.Diagnostics;

namespace Renridor.CardioGX.Engine
{
    [DataContract]
    public class ExerciseDataCollection : IEnumerable<ExerciseDataSample>, ICloneable
    {
        /// <summary>
        /// A span of the sample list given by start and end positions and their times. Only
        /// negative positions are rejected, and the public fields can be changed afterward without
        /// checks.
        /// </summary>
        public struct PieceIndexes
        {
            public PieceIndexes(int start, DateTime startTime, int end, DateTime endTime)
            {
                if (start < 0)
                {
                    throw new ArgumentOutOfRangeException("start");
                }

                if (end < 0)
                {
                    throw new ArgumentOutOfRangeException("end");
                }

                this.start = start;
                this.end = end;
                this.startTime = startTime;
                this.endTime = endTime;
            }

            public int start;
            public int end;
            public DateTime startTime;
            public DateTime endTime;
        }

        // data containers

        private List<Int16> samplesData;

        /// <summary>
        /// Holds DateTime.ToBinary values, which keep the DateTime kind; DateTime.FromBinary
        /// restores it on read.
        /// </summary>
        private List<Int64> samplesTime;

        private List<PieceIndexes> _sessionIndexes = new List<PieceIndexes>();

        public int Count
        {
            get
            {
                return samplesData.Count;
            }
        }

        /// <summary>
        /// Only the samples are emptied; session pieces and the data type stay as they are.
        /// </summary>
        public void Clear()
        {
            samplesData.Clear();
            samplesTime.Clear();
        }

        // Collection access members

        public ExerciseDataSample this[int index]
        {
            get
            {
                // An out-of-range read is logged and answered with the last sample instead of
                // throwing: with Count 10, index 12 returns sample 9. On an empty collection,
                // samplesData[0] throws ArgumentOutOfRangeException from the list.
                if (index < 0 || index >= this.Count)
                {
                    LogWriter.AddMessage("ArgumentOutOfRangeException: ExerciseDataSample index=" + index + ", max=" + this.Count);
                    if (this.Count > 0)
                        return new ExerciseDataSample(samplesData[this.Count - 1], DateTime.FromBinary(samplesTime[this.Count - 1]));
                    return new ExerciseDataSample(samplesData[0], DateTime.FromBinary(samplesTime[0]));
                }
                return new ExerciseDataSample(samplesData[index], DateTime.FromBinary(samplesTime[index]));
            }
            set
            {
                // Out-of-range writes are dropped without notice.
                if (index < 0 || index >= this.Count)
                {
                    return;
                }
                
                samplesData[index] = CheckShortValue(value.Data);
                samplesTime[index] = value.Time.ToBinary();
            }
        }

        /// <summary>
        /// Clamps to the Int16 range: 40000 becomes 32767 and -40000 becomes -32768.
        /// </summary>
        static Int16 CheckShortValue(Int32 value)
        {
            if (value > short.MaxValue)
            {
                return short.MaxValue;
            }

            if (value < short.MinValue)
            {
                return short.MinValue;
            }

            return (Int16)value;
        }

        public void Add(ExerciseDataSample sample)
        {
            samplesData.Add(CheckShortValue(sample.Data));
            samplesTime.Add(sample.Time.ToBinary());
        }

        public void Insert(int index, ExerciseDataSample sample)
        {
            // An index equal to Count is allowed and appends the sample.
            if (index < 0 || index > this.Count)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            samplesData.Insert(index, CheckShortValue(sample.Data));
            samplesTime.Insert(index, sample.Time.ToBinary());
        }

        public void AddRange(ExerciseDataCollection exerciseData)
        {
            if (exerciseData == null)
            {
                throw new ArgumentNullException("exerciseData");
            }

            // No clamping is needed because the source lists already hold Int16 values.
            samplesData.AddRange(exerciseData.samplesData);
            samplesTime.AddRange(exerciseData.samplesTime);
        }

        public void AddRange(ExerciseDataCollection exerciseData, int beginIndex, int count)
        {
            if (exerciseData == null)
            {
                throw new ArgumentNullException("exerciseData");
            }

            // beginIndex must name an existing sample, so an empty source throws even with count
            // 0. With a source of 10 samples, begin 8 and count 2 pass, while count 3 throws.
            if (beginIndex < 0 || beginIndex >= exerciseData.Count)
            {
                throw new ArgumentOutOfRangeException("beginIndex");
            }

            if (count < 0 || beginIndex + count > exerciseData.Count)
            {
                throw new ArgumentOutOfRangeException("endIndex");
            }

            samplesData.AddRange(exerciseData.samplesData.GetRange(beginIndex, count));
            samplesTime.AddRange(exerciseData.samplesTime.GetRange(beginIndex, count));
        }

        // IEnumerable Implementation

        private class ExerciseDataCollectionEnumerator : IEnumerator<ExerciseDataSample>
        {
            /// <summary>
            /// The owner's lists are read live at each step, so changes made during enumeration
            /// show up and are not detected.
            /// </summary>
            private ExerciseDataCollection _data;
            private ExerciseDataSample _current;
            private int _itemIndex = -1;

            internal ExerciseDataCollectionEnumerator(ExerciseDataCollection data)
            {
                _data = data;
            }

            private void checkIndex()
            {
                // Before the first MoveNext the index is -1, which passes this check, so Current
                // returns the default sample.
                if (_data.Count <= _itemIndex) // equality means we completed previos MoveNext
                {
                    throw new ArgumentOutOfRangeException("_itemIndex");
                }
            }

            public ExerciseDataSample Current
            {
                get
                {
                    checkIndex();
                    return _current;
                }
            }

            #region IDisposable member

            public void Dispose()
            {
            }

            #endregion

            #region IEnumerator members

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    // The non-generic path skips checkIndex, so it returns the last built sample
                    // even past the end.
                    return _current;
                }
            }

            public bool MoveNext()
            {
                _itemIndex++;


                if (_data.Count <= _itemIndex)
                {
                    // so, it's a last element. We haven't to complete innermoveNext
                    return false;
                }

                // A new sample is made from the two lists at each step.
                _current = new ExerciseDataSample(_data.samplesData[_itemIndex], DateTime.FromBinary(_data.samplesTime[_itemIndex]));
                return true;
            }

            public void Reset()
            {
                _itemIndex = -1;
            }

            bool System.Collections.IEnumerator.MoveNext()
            {
                return MoveNext();
            }

            void System.Collections.IEnumerator.Reset()
            {
                Reset();
            }
            #endregion
        }

        // IEnumerable implementation

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new ExerciseDataCollectionEnumerator(this);
        }

        public IEnumerator<ExerciseDataSample> GetEnumerator()
        {
            return new ExerciseDataCollectionEnumerator(this);
        }

        /// <summary>
        /// Clones ExerciseDataCollection object with all underlying items
        /// </summary>
        /// <returns>Clone of ExerciseDataCollection object</returns>
        public object Clone()
        {
            // Always yields a plain ExerciseDataCollection, even when called on a derived type.
            // PieceIndexes is a struct, so the piece entries are copied as values.
            ExerciseDataCollection exerciseData = new ExerciseDataCollection(_dataType);
            exerciseData.AddRange(this);
            exerciseData._sessionIndexes.AddRange(this._sessionIndexes);
            return exerciseData;
        }

        /// <summary>
        /// Binary search that expects times in ascending order. It narrows to two neighbouring
        /// indexes and returns the closer one, or the earlier one on a tie. For times 0, 10, 20 and
        /// 30 s and a query of 14 s: middle 1 is earlier, so begin becomes 1; middle 2 is not, so
        /// end becomes 2; 4 s to index 1 beats 6 s to index 2, so index 1 is returned. A single
        /// sample gives begin equal to end. Times before the first sample or after the last resolve
        /// to the first or last sample.
        /// </summary>
        public ExerciseDataSample FindNearestSample(DateTime time)
        {
            if (this.Count == 0)
            {
                return ExerciseDataSample.Empty;
            }

            int beginIndex = 0;
            int endIndex = this.Count - 1;

            while (endIndex - beginIndex > 1)
            {
                if (DateTime.FromBinary(samplesTime[beginIndex + (endIndex - beginIndex) / 2]).CompareTo(time) >= 0)
                {

                    endIndex = beginIndex + (endIndex - beginIndex) / 2;
                }
                else
                {
                    beginIndex += (endIndex - beginIndex) / 2;
                }
            }

            if ((time - this[beginIndex].Time) <= (this[endIndex].Time - time))
            {
                return this[beginIndex];
            }

            return this[endIndex];
        }

        public bool IsHR
        {
            get
            {
                // Any data type other than RR counts as HR.
                return !(_dataType == ExerciseDataType.RR);
            }
        }

        public bool IsRR
        {
            get
            {
                return _dataType == ExerciseDataType.RR;
            }
        }

        public List<PieceIndexes> SessionIndexes
        {
            get { return _sessionIndexes; }
        }

        public bool IsDataCut
        {
            get {  return (_sessionIndexes.Count > 0); }
        }

        private ExerciseDataType _dataType;
        public ExerciseDataType DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        public ExerciseDataCollection(ExerciseDataType dataType)
        {
            _dataType = dataType;
            samplesData = new List<Int16>();
            samplesTime = new List<Int64>();
        }

        public ExerciseDataCollection(Stream stream)
        {
            if (stream == null)
            {
                throw new Team2EngineException("Couldn't deserialize ExerciseData", new ArgumentNullException("stream"));
            }

            if (!stream.CanRead)
            {
                throw new Team2EngineException("Couldn't deserialize ExerciseData. Stream disallowes reading", new ArgumentException("stream"));
            }

            samplesData = new List<Int16>();
            samplesTime = new List<Int64>();

            try
            {
                BinaryReader binaryReader = new BinaryReader(stream);

                // Set before the tag is read; both known tags overwrite it.
                _dataType = ExerciseDataType.RR;

                // Reads the length-prefixed string that BinaryWriter.Write(string) produces.
                string tag = binaryReader.ReadString();

                switch(tag)
                {  
                    
                    // Both tags are read the same way.
                    case "ExerciseDataCollection":
                    {
                        _dataType = (ExerciseDataType)(binaryReader.ReadInt32());
                        int count = binaryReader.ReadInt32();

                        Logger.TraceInformation("Restore Data. Count: " + count);
                        for (int i = 0; i < count; ++i)
                        {
                            // Both reads finish before either Add, so a read failing mid-sample
                            // adds nothing and the lists stay aligned. Such failures are
                            // swallowed, EndOfStreamException included, so a short stream yields
                            // fewer samples rather than an error.
                            try
                            {
                                Int16 data = binaryReader.ReadInt16();
                                Int64 time = binaryReader.ReadInt64();

                                samplesData.Add(data);
                                samplesTime.Add(time);
                            }
                            catch
                            {
                            }
                        }
                        break;
                    }

                    case "ExerciseDataCollection2":
                    {
                        _dataType = (ExerciseDataType)(binaryReader.ReadInt32());
                        int count = binaryReader.ReadInt32();

                        Logger.TraceInformation("Restore Data. Count: " + count);
                        for (int i = 0; i < count; ++i)
                        {
                            try
                            {
                                Int16 data = binaryReader.ReadInt16();
                                Int64 time = binaryReader.ReadInt64();

                                samplesData.Add(data);
                                samplesTime.Add(time);
                            }
                            catch
                            {
                            }
                        }
                        break;
                    }

                    default:
                        throw new Team2EngineException("Couldn't deserialize. Stream doesn't contain serialized object");
                }
            }
            catch (EndOfStreamException)
            {
                // Reached only when the tag, type or count can't be read, since per-sample
                // failures are caught inside the loop.
                this.Clear();
                throw new Team2EngineException("Couldn't deserialize ExerciseData. End of stream has been achieved");
            }
        }

        public virtual void GetObjectData(Stream stream)
        {
            long positionBackup = 0;

            if (stream == null)
            {
                throw new Team2EngineException("Couldn't serialize ExerciseData", new ArgumentNullException("stream"));
            }

            if (!stream.CanWrite)
            {
                throw new Team2EngineException("Couldn't serialize ExerciseData. Stream disallowes writing", new ArgumentException("stream"));
            }

            try
            {
                // Kept so that a failure moves the stream back to this position; bytes already
                // written are not removed.
                positionBackup = stream.Position;

                Logger.TraceInformation("Save Type");

                BinaryWriter binaryWriter = new BinaryWriter(stream);
                binaryWriter.Write("ExerciseDataCollection2");
                binaryWriter.Write((Int32)_dataType);
                binaryWriter.Write(this.Count);

                for (int i = 0; i < this.Count; ++i)
                {
                    // For an Int16, % 32768 changes only -32768, which becomes 0; every other
                    // value is written as it is.
                    binaryWriter.Write((Int16)(samplesData[i] % 32768)); // adjust some bad baseline issue

                    DateTime time = DateTime.FromBinary(samplesTime[i]);
                    // SpecifyKind relabels the kind without converting the clock value, so a local
                    // time is stored as the same reading marked UTC.
                    time = DateTime.SpecifyKind(time, DateTimeKind.Utc);

                    binaryWriter.Write(time.ToBinary());
                }
                Logger.TraceInformation("Exercise data saved. Count: " + this.Count);
            }
            catch (Exception exception)
            {
                stream.Position = positionBackup;
                throw new Team2EngineException("Couldn't serialize ExerciseData", exception);
            }
        }
    }
}
