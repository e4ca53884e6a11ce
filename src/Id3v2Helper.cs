/*
 * Reads dictation markers from a file's ID3v2 tag through native ID3Lib calls, and reads or writes
 * the 128-byte ID3v1 tag at the end of the file directly with a FileStream. The constructor links
 * a native tag handle to the file once. GetDictationInfo then pairs each 5-byte entry from one
 * binary frame field with a date parsed, by index, from a comma-separated text field in another
 * frame. The ID3v1 methods do not use the native handle, and they log exceptions rather than throw
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;


using Snooper;

namespace AudioTools
{
    class Id3v2Helper
    {
        /// <summary>
        /// Frame and field identifiers passed to ID3Lib; the dictation frame and the date frame are
        /// both read through field DataFieldId.
        /// </summary>
        private const int DictationFrameId = 9;
        private const int DateFrameId = 17;
        private const int DataFieldId = 4;

        private readonly string filename;
        /// <summary>
        /// Native tag handle returned by ID3Tag_New, which only the dictation methods use.
        /// </summary>
        private readonly IntPtr tag;

        public Id3v2Helper(string filename)
        {
            this.filename = filename;
            this.tag = ID3Tag_New();
            ID3Tag_Link(this.tag, filename);
        }

        /// <summary>
        /// Returns one (date, position) pair per dictation entry, in entry order, matching entry i
        /// with date i.
        /// </summary>
        public List<Tuple<DateTime, int>> GetDictationInfo()
        {
            List<Tuple<DateTime, int>> results = new List<Tuple<DateTime, int>>();

            int dictationCount = GetDictationCount();
            List<DateTime> dateTimeList = GetDateTimeList();

            // copy over the dictation info and dates into our results structure
            for (int i = 0; i<dictationCount; i++ )
            {
                // If there are 3 entries but only 2 dates, the third pair gets default(DateTime).
                DateTime date = i < dateTimeList.Count ? dateTimeList[i] : default(DateTime);
                Tuple<DateTime, int> dictation = new Tuple<DateTime, int>( date, GetPosition(i) );
                results.Add( dictation );
            }

            return results;
        }

        private int GetDictationCount()
        {
            // Byte 0 comes before the entries, and entry i fills bytes 5i+1 to 5i+5, so a 16-byte
            // field gives (16 - 1) / 5 = 3 entries; integer division drops a partial entry.
            return ((ID3Field_Size(ID3Frame_GetField(ID3Tag_FindFrameWithID(tag, DictationFrameId), DataFieldId)) - 1) / 5);
        }

        private int GetPosition(int i)
        {
            IntPtr field = ID3Frame_GetField(ID3Tag_FindFrameWithID(tag, DictationFrameId), DataFieldId);
            int bufferSize = ID3Field_Size(field);
            byte[] buffer = new byte[bufferSize];
            // For i = 1, bytes 7 to 10 holding 00 00 01 F4 give 500; a first byte of 0x80 or more
            // gives a negative int.
            ID3Field_GetBINARY(field, buffer, bufferSize);

            // Entries are 5 bytes apart; the position is a big-endian 32-bit value read from offsets 2 to 5 of entry i
            return (buffer[i * 5 + 2] << (8 * 3) | buffer[i * 5 + 3] << (8 * 2) | buffer[i * 5 + 4] << (8 * 1) | buffer[i * 5 + 5]);
        }

        private List<DateTime> GetDateTimeList()
        {
            List<DateTime> results = new List<DateTime>();

            IntPtr field = ID3Frame_GetField(ID3Tag_FindFrameWithID(tag, DateFrameId), DataFieldId);
            int bufferSize = ID3Field_Size(field);
            byte[] buffer = new byte[bufferSize];
            ID3Field_GetBINARY(field, buffer, bufferSize);
            // The field is decoded as ASCII text and split on commas, and each piece may be
            // wrapped in double quotes, which the Trim call strips.
            string[] dates = Encoding.ASCII.GetString(buffer, 0, buffer.Length).Split(',');
            foreach (string d in dates)
            {
                DateTime dt;
                // When parsing fails, dt stays default(DateTime) and is still added, so list
                // indices stay aligned with the dictation entries; parsing follows the current
                // culture.
                DateTime.TryParse(d.Trim('"'), out dt);
                results.Add(dt);
            }

            return results;
        }

        #region Id3v1 Tag
        /// <summary>
        /// Returns all-empty fields when the file is missing, has no TAG marker, or throws;
        /// otherwise reads fixed slots at offsets 3, 33, 63, 93 and 97.
        /// </summary>
        public Id3Info GetId3v1TagInfo()
        {
            Id3Info id3 = new Id3Info();
            try
            {
                if (File.Exists(filename))
                {
                    using (FileStream stream = File.OpenRead(filename))
                    {
                        // Position to start of tag structure
                        stream.Position = stream.Length - 128;

                        // For a file under 128 bytes, the Position assignment above throws, and
                        // the catch logs it.
                        byte[] tag = new byte[128];
                        stream.Read(tag, 0, 128);

                        // A tag exists only when the last 128 bytes begin with the ASCII marker
                        // TAG.
                        if ((Encoding.ASCII.GetString(tag, 0, 3)).Trim() == "TAG")
                        {
                            // Title
                            string title = (Encoding.ASCII.GetString(tag, 3, 30)).Trim() + "\0";
                            // Trim removes only whitespace, and the appended NUL ensures IndexOf
                            // finds one, so "Song\0\0..." is cut to "Song".
                            if (title.Contains("\0"))
                            {
                                id3.Title = title.Substring(0, title.IndexOf('\0'));
                            }

                            // Artist
                            string artist = (Encoding.ASCII.GetString(tag, 33, 30)).Trim() + "\0";
                            if (artist.Contains("\0"))
                            {
                                id3.Artist = artist.Substring(0, artist.IndexOf('\0'));
                            }
                            // Album
                            string album = (Encoding.ASCII.GetString(tag, 63, 30)).Trim() + "\0";
                            if (album.Contains("\0"))
                            {
                                id3.Album = album.Substring(0, album.IndexOf('\0'));
                            }
                            // Year
                            string year = (Encoding.ASCII.GetString(tag, 93, 4)).Trim();
                            // The year slot is 4 bytes with no terminator, so only trailing NULs
                            // are removed.
                            id3.Year = year.TrimEnd('\0');

                            // Comment
                            string comment = (Encoding.ASCII.GetString(tag, 97, 30)).Trim() + "\0";
                            if (comment.Contains("\0"))
                            {
                                id3.Comment = comment.Substring(0, comment.IndexOf('\0'));
                            }

                            return id3;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Maintenance.LogManager.Instance.Error(e);
            }
            return id3;
        }

        /// <summary>
        /// Overwrites an existing tag in place, or appends a new one when there is none, and does
        /// nothing for a missing file; a null field throws before anything is written, and that is
        /// logged.
        /// </summary>
        public void SetId3v1TagInfo(Id3Info info)
        {
            try
            {
                if (File.Exists(filename))
                {
                    using (FileStream stream = new FileStream(filename, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                    {
                        // check for existing tag 
                        stream.Position = stream.Length - 128;
                        byte[] tag = new byte[128];
                        stream.Read(tag, 0, 128);
                        if ((Encoding.ASCII.GetString(tag, 0, 3)).Trim() == "TAG")
                        {
                            // Rewinds to the tag start, because the Read above moved the position
                            // to the end of the file.
                            stream.Position = stream.Length - 128;
                        }
                        else
                        {
                            // no existing tag found though, so append it to the end
                            stream.Position = stream.Length;
                            // A new tag gets zeroed bytes 125 and 126 and 255 in its last byte,
                            // while an existing tag keeps its own last three bytes, because the
                            // clear below covers only bytes 0 to 124.
                            Array.Clear(tag, 125, 2);
                            tag[127] = 255;
                        }

                        // Write the Tag
                        Array.Clear(tag, 0, 125);
                        // Text fields are cut to 29 characters plus a NUL to fit their 30-byte
                        // slots, so a 40-character title writes 29 characters; the year is cut to
                        // 4 characters with no NUL, and ASCII encoding turns non-ASCII characters
                        // into '?'.
                        byte[] id3TagId = Encoding.ASCII.GetBytes("TAG");
                        byte[] bTitle = Encoding.ASCII.GetBytes(info.Title.Substring(0, Math.Min(info.Title.Length, 29)) + "\0");
                        byte[] bArtist = Encoding.ASCII.GetBytes(info.Artist.Substring(0, Math.Min(info.Artist.Length, 29)) + "\0");
                        byte[] bAlbum = Encoding.ASCII.GetBytes(info.Album.Substring(0, Math.Min(info.Album.Length, 29)) + "\0");
                        byte[] bYear = Encoding.ASCII.GetBytes(info.Year.Substring(0, Math.Min(info.Year.Length, 4)));
                        byte[] bComment = Encoding.ASCII.GetBytes(info.Comment.Substring(0, Math.Min(info.Comment.Length, 29)) + "\0");

                        Buffer.BlockCopy(id3TagId, 0, tag, 0, 3);
                        Buffer.BlockCopy(bTitle, 0, tag, 3, bTitle.Length);
                        Buffer.BlockCopy(bArtist, 0, tag, 33, bArtist.Length);
                        Buffer.BlockCopy(bAlbum, 0, tag, 63, bAlbum.Length);
                        Buffer.BlockCopy(bYear, 0, tag, 93, bYear.Length);
                        // A 29-character comment plus its NUL fills bytes 97 to 126, overwriting
                        // the bytes 125 and 126 set above.
                        Buffer.BlockCopy(bComment, 0, tag, 97, bComment.Length);

                        // Writes at the position chosen above, so an appended tag grows the file
                        // by 128 bytes.
                        stream.Write(tag, 0, 128);
                    }
                }
            }
            catch (Exception e)
            {
                Maintenance.LogManager.Instance.Error(e);
            }
        }
        #endregion

        // calls to the ID3Lib dll
        [DllImport("ID3Lib.dll")]
        private static extern IntPtr ID3Tag_New();

        [DllImport("ID3Lib.dll")]
        private static extern void ID3Tag_Link(IntPtr ptr, string filename);

        [DllImport("ID3Lib.dll")]
        private static extern IntPtr ID3Tag_FindFrameWithID(IntPtr ptr, int id);

        [DllImport("ID3Lib.dll")]
        private static extern IntPtr ID3Frame_GetField(IntPtr frame, int id);

        [DllImport("ID3Lib.dll")]
        private static extern int ID3Field_Size(IntPtr field);

        [DllImport("ID3Lib.dll")]
        private static extern void ID3Field_GetBINARY(IntPtr field, byte[] buffer, int length);
    }
}
