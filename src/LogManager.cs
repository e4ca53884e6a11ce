/*
 * Appends each exception, stamped with local time, as one line to AudioTools.log beside the
 * executable; the lock on the shared Instance keeps writes from threads apart.
 */
using System;
using System.IO;

namespace Maintenance
{
    public class LogManager
    {
        public static LogManager Instance { get; } = new LogManager();

        public void Error(Exception e)
        {
            lock (this)
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AudioTools.log"),
                    string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, e, Environment.NewLine));
            }
        }
    }
}
