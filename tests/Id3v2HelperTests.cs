/*
 * Checks Id3v2Helper against temp files from Recording: markers read from the ID3v2 frames, a
 * 128-byte ID3v1 block appended once and then rewritten in place, and empty results for missing or
 * undersized files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace AudioTools.Tests
{
    public class Id3v2HelperTests
    {
        [Fact]
        public void DictationMarkersComeFromEtcoPositionsAndPrivDates()
        {
            List<Tuple<DateTime, int>> markers = new Id3v2Helper(Recording.Write(true)).GetDictationInfo();

            // The first ETCO time is paired with the first PRIV date, the second with the second.
            Assert.Equal(new[] { Tuple.Create(new DateTime(2024, 3, 1, 10, 15, 0), 1500), Tuple.Create(new DateTime(2024, 3, 2, 11, 30, 0), 65000) }, markers);
            // A file with no ID3v2 tag yields an empty list, not an error.
            Assert.Empty(new Id3v2Helper(Recording.Write(false)).GetDictationInfo());
        }

        [Fact]
        public void Id3v1TagIsAppendedOnceThenReplacedInPlace()
        {
            string path = Recording.Write(false);
            Id3v2Helper helper = new Id3v2Helper(path);

            helper.SetId3v1TagInfo(new Id3Info { Title = new string('t', 40), Artist = "Smith", Album = "Office", Year = "2024", Comment = "first" });
            // 300 audio bytes plus one 128-byte block appended at the end.
            Assert.Equal(428, new FileInfo(path).Length);
            Id3Info read = helper.GetId3v1TagInfo();
            // A title longer than its field is cut; it reads back as 29 characters.
            Assert.Equal(new string('t', 29), read.Title);
            Assert.Equal("Smith", read.Artist);
            Assert.Equal("Office", read.Album);
            Assert.Equal("2024", read.Year);
            Assert.Equal("first", read.Comment);
            byte[] bytes = File.ReadAllBytes(path);
            Assert.Equal(255, bytes[427]);

            // Marks the block's last two bytes so the next write can be seen to keep them and the
            // file length.
            bytes[426] = 3;
            bytes[427] = 12;
            File.WriteAllBytes(path, bytes);
            helper.SetId3v1TagInfo(new Id3Info { Title = "Memo", Year = "99" });
            bytes = File.ReadAllBytes(path);
            Assert.Equal(428, bytes.Length);
            Assert.Equal(new byte[] { 3, 12 }, bytes.Skip(426));
            read = helper.GetId3v1TagInfo();
            Assert.Equal("Memo", read.Title);
            // Fields left unset in the new Id3Info read back empty rather than carrying over old
            // values.
            Assert.Equal("", read.Artist);
            Assert.Equal("99", read.Year);

            // Offset 303 is the title field, after 300 audio bytes and the three-byte header; a
            // title filling all 30 bytes must read whole, and the space-padded artist must come
            // back trimmed.
            Encoding.ASCII.GetBytes(new string('x', 30) + "Smith".PadRight(30)).CopyTo(bytes, 303);
            File.WriteAllBytes(path, bytes);
            read = helper.GetId3v1TagInfo();
            Assert.Equal(new string('x', 30), read.Title);
            Assert.Equal("Smith", read.Artist);
        }

        [Fact]
        public void MissingOrTooShortFileGivesEmptyTagAndShortOneIsLogged()
        {
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AudioTools.log");
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[10]);
            // Only log text written during this test is checked, so earlier entries don't count.
            long before = File.Exists(log) ? new FileInfo(log).Length : 0;

            // Both a missing file and one shorter than a tag block give an empty title rather than
            // throwing.
            Assert.Equal("", new Id3v2Helper(path + ".missing").GetId3v1TagInfo().Title);
            Assert.Equal("", new Id3v2Helper(path).GetId3v1TagInfo().Title);
            Assert.Contains("Exception", File.ReadAllText(log).Substring((int)before));
        }
    }
}
