using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace RalmeNo.Tests
{
    /// <summary>
    /// Stands in for the desktop's browser. Under Mono, starting a URL runs the program of that
    /// name found on the PATH, so an executable named like each expected URL records its opening.
    /// </summary>
    internal static class Browser
    {
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "ralmeno-browser-" + Process.GetCurrentProcess().Id);
        private static string LogFile { get { return Path.Combine(Folder, "opened.log"); } }

        public static void Expect(string url)
        {
            if (!Directory.Exists(Folder))
            {
                Directory.CreateDirectory(Folder);
                Environment.SetEnvironmentVariable("PATH", Folder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            }
            string program = Folder + "/" + url;
            Directory.CreateDirectory(Path.GetDirectoryName(program));
            File.WriteAllText(program, "#!/bin/sh\necho \"${0#" + Folder + "/}\" >> '" + LogFile + "'\n");
            Process.Start("chmod", "+x '" + program + "'").WaitForExit();
        }

        /// <summary>Whether the URL was opened within a few seconds.</summary>
        public static bool Opened(string url)
        {
            for (int i = 0; i < 50; i++)
            {
                if (File.Exists(LogFile) && File.ReadAllLines(LogFile).Contains(url))
                    return true;
                Thread.Sleep(100);
            }
            return false;
        }
    }
}
