// STAND-IN: updater.exe, which UpdaterHelper.CheckForUpdates starts beside the program with the
// update request in its arguments. The real updater downloads from the update server, which is
// outside this repository; this one only writes the request it was given (application, version,
// update file, mode) to updater.log beside it.
using System;
using System.Collections.Generic;
using System.IO;

namespace Updater
{
    static class Program
    {
        static int Main(string[] args)
        {
            var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (!args[i].StartsWith("-"))
                {
                    Console.Error.WriteLine("updater: unexpected argument " + args[i]);
                    return 1;
                }
                options[args[i].Substring(1)] = args[i + 1];
            }

            string value;
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} application=\"{1}\" name=\"{2}\" version={3} updatefile={4} mode={5}",
                DateTime.Now,
                options.TryGetValue("applocation", out value) ? value : "",
                options.TryGetValue("appname", out value) ? value : "",
                options.TryGetValue("appversion", out value) ? value : "",
                options.TryGetValue("updatefile", out value) ? value : "",
                options.TryGetValue("mode", out value) ? value : "");
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "updater.log"), line + Environment.NewLine);
            return 0;
        }
    }
}
