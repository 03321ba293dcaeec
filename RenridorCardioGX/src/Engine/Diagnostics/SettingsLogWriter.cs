/*
 * Appends timestamped text lines to a log file through a single writer thread. Callers enqueue
 * each line under a shared lock, and the thread started by the static constructor waits, dequeues
 * and appends the lines outside that lock. Initialize picks the file and, once the file has grown
 * past the size limit, cuts away its beginning. FinishLog enqueues a marker that ends the writer
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;

namespace Renridor.CardioGX.Engine.Diagnostics
{
    public static class SettingsLogWriter
    {
        const int fileSizeMax = 5242880;
        static Queue<string> messages = new Queue<string>();
        static readonly object sync = new object();

        static string filename = "logger.log";
        static string finishMessage = "FINISHLOG";

        static Thread writerThread = null;

        public static void Initialize(string file_name, string log_path)
        {
            if (!Directory.Exists(log_path))
            {
                try { Directory.CreateDirectory(log_path); }
                catch { }
            }

            Filename = System.IO.Path.Combine(log_path, file_name);

            if (File.Exists(Filename))
            {
                try
                {
                    // check file size
                    FileInfo fi = new FileInfo(Filename);
                    // A file over 5242880 bytes loses its first fileSizeMax - 3145728 = 2097152
                    // characters, whatever its length, and the remaining text is written back over
                    // it.
                    if (fi.Length > fileSizeMax)
                    {
                        // copy and remove a few MBs from the beginning
                        string newString;
                        using (StreamReader sr = new StreamReader(Filename))
                        {
                            newString = sr.ReadToEnd();
                        }
                        newString = newString.Remove(0, newString.Length - (newString.Length - fileSizeMax + 3145728));

                        using (FileStream fs = new FileStream(Filename, FileMode.Create, FileAccess.Write, FileShare.Read))
                        using (StreamWriter sr = new StreamWriter(fs))
                        {
                            sr.Write(newString);
                        }                       
                    }                    
                }
                catch (Exception)
                {
                }
            }
        }


        /// <summary>
        /// Runs on first use of the class, so the writer is already waiting before Initialize sets
        /// the path, and lines it writes before then go to the default file name.
        /// </summary>
        static SettingsLogWriter()
        {
            // The thread is not marked as background, so it keeps running until FinishLog's marker
            // reaches it.
            writerThread = new Thread(new ThreadStart(WriteMessage));
            writerThread.Start();
        }

        public static string Filename
        {
            get { return filename; }
            set { filename = value; }
        }

        public static void AddMessage(string s)
        {
            lock (sync)
            {
                string time = System.DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fff");
                messages.Enqueue(string.Format("{0}: {1}", time, s));
                Monitor.PulseAll(sync);
            }
        }

        public static void FinishLog()
        {
            AddMessage(finishMessage);
        }

        static void WriteMessage()
        {
            string nextMessage = string.Empty;

            while (true)
            {
                lock (sync)
                {
                    // The wait sits in a loop, so the thread waits again whenever it wakes to an
                    // empty queue.
                    while (messages.Count == 0)
                    {
                        Monitor.Wait(sync);
                    }

                    nextMessage = messages.Dequeue();

                    // Contains is needed because the marker arrives with a timestamp prefix; the
                    // marker line itself is never written.
                    if (nextMessage.Contains(finishMessage))
                        break;
                }

                // outside of the lock
                try
                {
                    // The file is opened and closed for each line, so a new Filename takes effect
                    // on the next line and other readers can open the file in between; any failure
                    // drops that line.
                    FileStream file = new FileStream(filename, FileMode.Append, FileAccess.Write, FileShare.Read);
                    StreamWriter writer = new StreamWriter(file);
                    try { writer.WriteLine(nextMessage); }
                    finally { writer.Dispose(); }
                }
                catch { }
            }
        }
    }
}
