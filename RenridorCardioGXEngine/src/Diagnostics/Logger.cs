/*
 * Sends System.Diagnostics.Trace output to one fixed-name file per application: sessiontool.log
 * for SessionTool and receptiontool.log for every other value. Initialize first trims an oversized
 * file, then makes a listener on that file the only listener and turns on auto-flush. The Trace
 * methods prefix each message with a local timestamp.
 */
using System;
using System.Diagnostics;
using System.IO;
using static Renridor.CardioGX.Engine.MMU;

namespace Renridor.CardioGX.Engine.Diagnostics
{
    public class Logger
    {
        private const Int32 fileSizeMax = 5 * 1024 * 1024;

        public static void Initialize(CardioGXApplication application, string logFilesPath)
        {
            if (!Directory.Exists(logFilesPath))
            {
                try
                {
                    Directory.CreateDirectory(logFilesPath);
                }
                catch
                {
                    ;
                }
            }

            string logFileName = Path.Combine(logFilesPath, 
                    application == CardioGXApplication.SessionTool ? "sessiontool.log" : "receptiontool.log");

            if (File.Exists(logFileName))
            {
                try
                {
                    FileInfo fi = new FileInfo(logFileName);

                    if (fi.Length > fileSizeMax)
                    {
                        string logstr;

                        StreamReader st = new StreamReader(logFileName);
                        logstr = st.ReadToEnd();
                        st.Close();

                        // The count works out to fileSizeMax minus 3 MiB, so the first 2 Mi
                        // characters are cut whatever the file size. For example, a 6 MiB ASCII
                        // file keeps its last 4 MiB.
                        logstr = logstr.Remove(0, logstr.Length - (logstr.Length - fileSizeMax + 3 * 1024 * 1024));

                        // open log file
                        FileStream logs = new FileStream(logFileName, FileMode.Create, FileAccess.Write, FileShare.Read);
                        StreamWriter sw = new StreamWriter(logs);
                        sw.Write(logstr);
                        sw.Close();
                    }
                }
                catch (Exception)
                {
                    // Read or rewrite failures are ignored, and the listener is still attached.
                    ;
                }
            }

            TextWriterTraceListener diagListener = new TextWriterTraceListener(logFileName);

            // Clearing also removes the default listener, so trace output goes only to the file.
            Trace.Listeners.Clear();
            Trace.Listeners.Add(diagListener);

            Trace.AutoFlush = true;
        }

        public static void HandleException(Exception e)
        {
            TraceError(e.ToString());
        }

        public static void TraceInformation(string message)
        {
            Trace.TraceInformation(DateTime.Now.ToString("dd-MM-yyyy H:mm:ss.fff") + " - " + message);
        }

        public static void TraceWarning(string message)
        {
            Trace.TraceWarning(DateTime.Now.ToString("dd-MM-yyyy H:mm:ss.fff") + " - " + message);
        }

        public static void TraceError(string message)
        {
            // Unlike the other two methods, this one uses WriteLine, so the listener adds no
            // event-type header.
            Trace.WriteLine(DateTime.Now.ToString("dd-MM-yyyy H:mm:ss.fff") + " - " + message);
        }
    }
}
