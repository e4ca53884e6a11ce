/*
 * Looks up InstanceId in Settings.ini beside the executable; the first matching line wins, and a
 * missing key gives an empty string.
 */
using System;
using System.IO;

namespace Maintenance
{
    public static class IniSettings
    {
        public static string InstanceId
        {
            get
            {
                foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.ini")))
                {
                    // The limit of two keeps any later '=' signs inside the value.
                    string[] pair = line.Split(new char[] { '=' }, 2);
                    if (pair.Length == 2 && pair[0].Trim() == "InstanceId")
                        return pair[1].Trim();
                }
                return string.Empty;
            }
        }
    }
}
