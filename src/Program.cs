/*
 * Starts the audio player on the file named by the first argument.
 */
using AudioTools;

namespace Snooper
{
    static class Program
    {
        static void Main(string[] args)
        {
            new AudioPlayerFormThread().Show(args[0]);
        }
    }
}
