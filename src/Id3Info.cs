/*
 * Holds the five text fields of an ID3v1 tag, each starting as an empty string rather than null.
 */
namespace AudioTools
{
    class Id3Info 
    {
        public string Title { get; set; } = string.Empty;
        public string Artist { get; set; } = string.Empty;
        public string Album { get; set; } = string.Empty;
        public string Year { get; set; } = string.Empty;
        public string Comment { get; set; } = string.Empty;
    }
}
