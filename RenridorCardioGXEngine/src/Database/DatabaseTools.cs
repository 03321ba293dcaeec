/*
 * Converts between database values and in-memory .NET values. LoadStream copies a binary column
 * from a data reader into a MemoryStream, and the Save/Load pairs turn UInt64[][] team lists,
 * UInt64[] device addresses and Int16[] HR arrays into BinaryFormatter bytes and back. Each Load
 * method rewinds the stream it is given, lets ArrayBinder vet the types named in it, and closes
 * that stream on the way out, so a LoadStream result can go straight in but can't be reused. The
 * SqlDateTime helpers check the SQL date range and store a TimeSpan as an offset from
 * SqlDateTime.MinValue.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Text;

namespace Renridor.CardioGX.Engine.Database
{
    internal static class DatabaseTools
    {
        /// <summary>
        /// Set as the Binder in every Load method, so deserialization stops with a
        /// SerializationException as soon as the stream names a type outside f_allowedTypes, and
        /// the Load methods wrap that in a Team2EngineException.
        /// </summary>
        private sealed class ArrayBinder : System.Runtime.Serialization.SerializationBinder
        {
            private static readonly string[] f_allowedTypes =
            {
                typeof(UInt64[][]).FullName, typeof(UInt64[]).FullName, typeof(UInt64).FullName,
                typeof(Int16[]).FullName, typeof(Int16).FullName
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Only the type name is compared, not assemblyName; returning null leaves binding
                // of an allowed type to the formatter's default resolution, and anything else
                // throws.
                if (Array.IndexOf(f_allowedTypes, typeName) >= 0)
                    return null;
                throw new System.Runtime.Serialization.SerializationException("Unexpected type in stream");
            }
        }

        public static Stream LoadStream(IDataReader idbReader, int fieldNumber)
        {
            Stream f_output = new MemoryStream();
            const int f_bufferSize = 5000;
            byte[] f_byteArray = new byte[f_bufferSize];
            Int64 f_bytesRead;
            // The loop runs while GetBytes fills the whole 5000-byte buffer, and the first short
            // read ends it and is written after the loop; for a 12000-byte field the reads return
            // 5000, 5000 and 2000, and for exactly 10000 bytes the last read returns 0.
            for (Int64 f_offset = 0;
                 f_byteArray.Length == (f_bytesRead = idbReader.GetBytes(fieldNumber, f_offset, f_byteArray, 0, f_byteArray.Length));
                 f_offset += f_bytesRead)
            {
                f_output.Write(f_byteArray, 0, (int)f_bytesRead);
            }
            f_output.Write(f_byteArray, 0, (int)f_bytesRead);
            // The stream is left positioned at its end, which is why the Load methods set Position
            // to 0 before reading.
            return f_output;
        }

        public static bool CheckSqlDateTime(DateTime dateTime)
        {
            try
            {
                // The explicit conversion throws SqlTypeException for dates outside the
                // SqlDateTime range, and that is reported as false instead of propagating.
                SqlDateTime f_dateTime = (SqlDateTime) dateTime;
                return DatabaseTools.CheckSqlDateTime(f_dateTime);
            }
            catch (SqlTypeException)
            {
                return false;
            }
        } // CheckSqlDateTime

        public static bool CheckSqlDateTime(SqlDateTime dateTime)
        {
            SqlDateTime f_sqlDateTimeMin = SqlDateTime.MinValue;
            // Both comparisons are strict, so SqlDateTime.MinValue and SqlDateTime.MaxValue
            // themselves give false and only values strictly between them pass.
            if (f_sqlDateTimeMin.CompareTo(dateTime) == -1)
            {
                SqlDateTime f_sqlDateTimeMax = SqlDateTime.MaxValue;
                return f_sqlDateTimeMax.CompareTo(dateTime) == 1;
            }
            return false;
        } // CheckSqlDateTime

        public static SqlDateTime TimeSpanToSqlDateTime(TimeSpan timeSpan)
        {
            // A duration is stored as a point counted from SqlDateTime.MinValue, and
            // SqlDateTimeToTimeSpan subtracts the same base, so 90 minutes comes back as 90
            // minutes, within SqlDateTime's 1/300-second resolution.
            return SqlDateTime.MinValue + timeSpan;
        }

        public static TimeSpan SqlDateTimeToTimeSpan(SqlDateTime sqlDateTime)
        {
            if (sqlDateTime.IsNull)
            {
                // A database NULL maps to a zero TimeSpan, so NULL and a stored zero offset look
                // the same after conversion.
                return new TimeSpan();
            }
            else
            {
                return ((DateTime)sqlDateTime) - ((DateTime)SqlDateTime.MinValue);
            }
        }

        public static byte[] SaveTeamList(UInt64[][] teamList)
        {
            if (teamList == null)
                return null;

            MemoryStream f_memoryStream = new MemoryStream();
            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter
                    binFormat = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                binFormat.Serialize(f_memoryStream, teamList);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                throw new Team2EngineException("Couldn't Save TeamList", e);
            }
            catch (Exception e)
            {
                // Any failure, not only a serialization error, is wrapped in Team2EngineException
                // with the original as the inner exception.
                throw new Team2EngineException("Couldn't Save TeamList", e);
            }
            finally
            {
                f_memoryStream.Close();
            }

            // GetBuffer returns the stream's whole internal array, which can be longer than the
            // serialized data; Deserialize reads only the object graph and ignores the trailing
            // bytes.
            return f_memoryStream.GetBuffer();
        } // SaveTeamList

        public static UInt64[][] LoadTeamList(Stream memoryStream)
        {
            if (memoryStream == null)
                throw new Team2EngineException("Couldn't Load TeamList", new ArgumentNullException("memoryStream"));

            UInt64[][] f_teamList;
            try
            {
                // Rewinding is needed because a LoadStream result is left at its end, and it
                // requires the stream to be seekable.
                memoryStream.Position = 0;
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter
                    binFormat = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                binFormat.Binder = new ArrayBinder();
                // The binder accepts UInt64[] as well as UInt64[][], so a stream holding a single
                // array gets through deserialization and fails only at this cast.
                f_teamList = (UInt64[][])binFormat.Deserialize(memoryStream);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                f_teamList = null;
                throw new Team2EngineException("Couldn't Load TeamList", e);
            }
            catch (Exception)
            {
                // Other failures, such as that cast or a stream that can't seek, return null
                // instead of throwing, so callers must check for null as well as catch
                // Team2EngineException.
                f_teamList = null;
            }
            finally
            {
                memoryStream.Close();
            }
            return f_teamList;
        } // LoadTeamList

        public static byte[] SaveDeviceAddresses(UInt64[] deviceAddresses)
        {
            if (deviceAddresses == null)
                return null;

            MemoryStream f_memoryStream = new MemoryStream();
            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter
                    binFormat = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                binFormat.Serialize(f_memoryStream, deviceAddresses);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                throw new Team2EngineException("Couldn't Save DeviceAddresses", e);
            }
            finally
            {
                f_memoryStream.Close();
            }
            
            return f_memoryStream.GetBuffer();
        } // SaveDeviceAddresses

        public static UInt64[] LoadDeviceAddresses(Stream memoryStream)
        {
            if (memoryStream == null)
                throw new Team2EngineException("Couldn't Load TeamList", new ArgumentNullException("memoryStream"));

            UInt64[] f_teamList;
            try
            {
                memoryStream.Position = 0;
                System.Runtime.Serialization.Formatters.Binary
                    .BinaryFormatter binFormat = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                binFormat.Binder = new ArrayBinder();
                // There is no general catch here, unlike LoadTeamList, so a failed cast or a
                // non-seekable stream propagates as its own exception type rather than returning
                // null.
                f_teamList = (UInt64[])binFormat.Deserialize(memoryStream);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                f_teamList = null;
                throw new Team2EngineException("Couldn't Load TeamList", e);
            }
            finally
            {
                memoryStream.Close();
            }
            return f_teamList;
        } // LoadDeviceAddresses

        public static byte[] SaveHRData(Int16[] hr1Data)
        {
            if (hr1Data == null)
                return null;

            MemoryStream f_memoryStream = new MemoryStream();
            try
            {
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter
                    binFormat = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                binFormat.Serialize(f_memoryStream, hr1Data);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                throw new Team2EngineException("Couldn't Save hr1Data", e);
            }
            finally
            {
                f_memoryStream.Close();
            }

            return f_memoryStream.GetBuffer();
        } // SaveHRData

        public static Int16[] LoadHRData(Stream memoryStream)
        {
            if (memoryStream == null)
                throw new Team2EngineException("Couldn't Load hr1Data", new ArgumentNullException("memoryStream"));
            try
            {
                memoryStream.Position = 0;
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter
                    binFormat = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                binFormat.Binder = new ArrayBinder();
                return  (Int16[])binFormat.Deserialize(memoryStream);
            }
            catch (System.Runtime.Serialization.SerializationException e)
            {
                throw new Team2EngineException("Couldn't Load hr1Data", e);
            }
            finally
            {
                memoryStream.Close();
            }
        } // LoadHRData
    }
}
