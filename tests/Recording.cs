/*
 * Writes temp recordings of 300 filler audio bytes, optionally preceded by an ID3v2 tag holding an
 * ETCO frame and a PRIV frame whose dates the tests expect as markers. Only the low byte of each
 * size field is set, so each frame's data and the whole frame block must stay under 256 bytes.
 */
using System.IO;
using System.Linq;
using System.Text;

namespace AudioTools.Tests
{
    static class Recording
    {
        public static string Write(bool withDictations)
        {
            byte[] audio = Enumerable.Repeat((byte)0xAA, 300).ToArray();
            byte[] tag = new byte[0];
            if (withDictations)
            {
                byte[] etco = { 2, 1, 0, 0, 0x05, 0xDC, 1, 0, 0, 0xFD, 0xE8 };
                byte[] priv = Encoding.ASCII.GetBytes("dictation\0\"2024-03-01 10:15:00\",\"2024-03-02 11:30:00\"");
                byte[] frames = Frame("ETCO", etco).Concat(Frame("PRIV", priv)).ToArray();
                tag = Encoding.ASCII.GetBytes("ID3").Concat(new byte[] { 3, 0, 0, 0, 0, 0, (byte)frames.Length }).Concat(frames).ToArray();
            }
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, tag.Concat(audio).ToArray());
            return path;
        }

        private static byte[] Frame(string id, byte[] data)
        {
            // Frame layout: four-letter ID, four-byte size, two flag bytes, then the data.
            return Encoding.ASCII.GetBytes(id).Concat(new byte[] { 0, 0, 0, (byte)data.Length, 0, 0 }).Concat(data).ToArray();
        }
    }
}
