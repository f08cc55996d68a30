namespace gc_commons.Common
{
    /// <summary>
    /// One file of a unit's web pages, uploaded under Filename.
    /// </summary>
    public abstract class WebFile
    {
        public string Filename { get; set; }
    }

    /// <summary>
    /// Content is already gzip data; the uploader sends it with a gzip Content-Encoding.
    /// </summary>
    public class CompressedWebFile : WebFile
    {
        public byte[] Content { get; set; }
    }

    public class UncompressedWebFile : WebFile
    {
        public string Content { get; set; }
    }
}
