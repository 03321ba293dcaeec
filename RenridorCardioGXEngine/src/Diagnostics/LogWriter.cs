/*
 * Buffers timestamped log lines in a lock-guarded queue and appends them from a single writer
 * thread, opening the file once per line. The static constructor starts that thread on first use
 * of the class. Initialize creates the folder, prunes old dated files, then points the writer at
 * base_yyyyMMdd.log in that folder; before that, lines go to engine.log in the working directory.
 * FinishLog queues a marker that ends the writer loop, and file or folder errors are swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Renridor.CardioGX.Engine.Diagnostics
{
    public static class LogWriter
    {
        private const Int32 fileSizeMax = 5 * 1024 * 1024;
        /// <summary>
        /// Used twice in DeleteOldLogs: pruning starts only when more than 30 files match, and it
        /// then removes files dated more than 30 days back.
        /// </summary>
        private const Int32 dateLimitMax = 30;

        /// <summary>
        /// Shared by every caller and the writer thread, and touched only while holding sync.
        /// </summary>
        private static Queue<string> messages;
        private static readonly object sync;

        private static string filename;

        /// <summary>
        /// DeleteOldLogs must get the bare base name, before the suffix is appended, so that its
        /// pattern base_*.log finds files made by earlier calls.
        /// </summary>
        public static void Initialize(string file_name, string log_path)
        {
            if (!Directory.Exists(log_path))
            {
                // A failure here is ignored, but Directory.GetFiles in DeleteOldLogs then throws
                // on the missing folder and Initialize fails.
                try
                {
                    Directory.CreateDirectory(log_path);
                }
                catch
                {
                    ;
                }
            }

            DeleteOldLogs(log_path, file_name);

            file_name += "_";
            file_name += DateTime.Today.ToString("yyyyMMdd");
            file_name += ".log";
            Filename = Path.Combine(log_path, file_name);
        }

        public static string Filename
        {
            set { filename = value; }
            get { return filename; }
        }

        /// <summary>
        /// The thread is a foreground thread by default, so it keeps the process alive until
        /// FinishLog ends its loop.
        /// </summary>
        static LogWriter()
        {
            messages = new Queue<string>();
            sync = new object();

            filename = "engine.log";
            finishMessage = "FINISHLOG";

            writerThread = null;

            // create worker thread for asynchronous task mode
            writerThread = new Thread(new ThreadStart(WriteMessage));

            // start worker thread
            writerThread.Start();
        }

        public static void AddMessage(string s)
        {
            lock (sync)
            {
                messages.Enqueue(string.Format("{0}: {1}", DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff"), s));
                // Wakes the writer if it is blocked in Monitor.Wait.
                Monitor.PulseAll(sync);
            }
        }

        public static void FinishLog()
        {
            // The marker is queued behind pending lines, so those are written first; lines queued
            // after it are never written.
            AddMessage(finishMessage);
        }

        private static string finishMessage;
        private static Thread writerThread;

        private static void WriteMessage()
        {
            string message = string.Empty;

            while (true)
            {
                lock (sync)
                {
                    // Waiting in a loop handles a wakeup that finds the queue still empty.
                    while (messages.Count == 0)
                    {
                        Monitor.Wait(sync);
                    }

                    message = messages.Dequeue();

                    // Each line carries a timestamp prefix, so the marker is matched with
                    // Contains; the break leaves the outer loop and the thread ends.
                    if (message.Contains(finishMessage))
                    {
                        break;
                    }
                }

                try
                {
                    // The file is opened outside the lock, so callers are not held up by disk I/O.
                    // FileShare.Read lets others read it in the meantime, and disposing the writer
                    // closes the stream.
                    FileStream logs = new FileStream(filename, FileMode.Append, FileAccess.Write, FileShare.Read);
                    using (StreamWriter sw = new StreamWriter(logs))
                    {
                        sw.WriteLine(message);
                    }
                }
                catch
                {
                    // A failed write drops that line.
                    ;
                }
            }
        }

        /// <summary>
        /// Walks the files in the order Directory.GetFiles returns them and stops at the first one
        /// dated within the limit. For base name "engine", the date is read at offset 7 of names
        /// like engine_yyyyMMdd.log.
        /// </summary>
        private static void DeleteOldLogs(string log_path, string file_name)
        {
            string[] fileList = Directory.GetFiles(log_path, file_name + "_*.log");

            int listCount = fileList.Length;

            if (listCount > dateLimitMax)
            {
                // A yyyyMMdd integer compares in calendar order because its digits run from year
                // down to day.
                int oldestdate = int.Parse(DateTime.Today.AddDays(-dateLimitMax).ToString("yyyyMMdd"));
                int oldfiledate;

                foreach (string file in fileList)
                {
                    FileInfo fi = new FileInfo(file);

                    // The date is read just after the base name and the underscore.
                    int dateOffset = file_name.Length + 1;
                    if (fi.Name.Length >= dateOffset + 8 && int.TryParse(fi.Name.Substring(dateOffset, 8), out oldfiledate))
                    {
                        if (oldfiledate >= oldestdate)
                        {
                            break;
                        }

                        // Queued before Initialize assigns the new Filename, so it goes to
                        // whichever file the writer targets when it reaches this line.
                        AddMessage("Deleting file=" + file);

                        try
                        {
                            File.Delete(file);

                            listCount--;
                        }
                        catch (Exception)
                        {
                            ;
                        }
                    }
                }
            }
        }
    }
}
