// Stand-in for the maker's ADLib library: only the members MellaRio calls, written from their callers.
using System;
using System.IO;

namespace ADLib
{
    public static class SystemLog
    {
        private static readonly object s_lock = new object();

        public static void ERROUT(string msg) { Write("ERR", msg); }
        public static void DBGOUT(string msg) { Write("DBG", msg); }
        public static void ExceptionLog(Exception e) { Write("EXC", e.ToString()); }

        private static void Write(string kind, string msg)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "system.log");
            lock (s_lock) File.AppendAllText(file, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, kind, msg, Environment.NewLine));
        }
    }

    public static class Function
    {
        // bit i of the value into element i
        public static void IntToBinArr(int value, bool[] arr)
        {
            for (int i = 0; i < arr.Length; i++) arr[i] = ((value >> i) & 1) == 1;
        }
    }

    // Appends timed lines to a daily file in the folder Path, the header line first in a new file.
    public class MonitoringLog
    {
        public string Path { get; set; } = "";
        public string PrefixFileName { get; set; } = "";
        public string HeaderText { get; set; } = "";

        public void Print(string text)
        {
            lock (this)
            {
                string dir = Path.Replace('\\', System.IO.Path.DirectorySeparatorChar);
                string file = System.IO.Path.Combine(dir, PrefixFileName + "_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
                Directory.CreateDirectory(dir);
                if (!File.Exists(file)) File.AppendAllText(file, "TIME" + HeaderText + Environment.NewLine);
                File.AppendAllText(file, DateTime.Now.ToString("HH:mm:ss.fff") + text + Environment.NewLine);
            }
        }
    }
}
