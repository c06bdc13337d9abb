// Stand-in for the C# IFilter wrapper's loader (EPocalipse.IFilter, not served here). Windows
// looks up the filter registered for the file type; here only plain-text files have one, and
// other types get null, as Windows gives for a type with no filter.
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace EPocalipse.IFilter
{
    public static class FilterLoader
    {
        private static readonly string[] PlainTextExtensions = { ".txt", ".csv", ".log", ".xml", ".htm", ".html" };

        private static Action<string> message;

        /// <summary>
        /// Where load errors are reported; null reports nowhere.
        /// </summary>
        public static void SetMessage(Action<string> message)
        {
            FilterLoader.message = message;
        }

        /// <summary>
        /// The filter for the file, already reading it, or null when the type has no filter or
        /// the file cannot be read.
        /// </summary>
        public static IFilter LoadAndInitIFilter(string path)
        {
            if (!PlainTextExtensions.Contains(Path.GetExtension(path).ToLowerInvariant()))
            {
                return null;
            }
            try
            {
                return new PlainTextFilter(ReadText(File.ReadAllBytes(path)));
            }
            catch (Exception e)
            {
                if (message != null) { message(String.Format("LoadAndInitIFilter error: {0} {1}", path, e.Message)); }
                return null;
            }
        }

        /// <summary>
        /// By the byte order mark when there is one, else UTF-8 when the bytes are valid UTF-8,
        /// else the system's default code page.
        /// </summary>
        private static string ReadText(byte[] bytes)
        {
            try
            {
                using (var reader = new StreamReader(new MemoryStream(bytes), new UTF8Encoding(false, true), true))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (DecoderFallbackException)
            {
                return Encoding.Default.GetString(bytes);
            }
        }
    }

    /// <summary>
    /// The whole text as one text chunk.
    /// </summary>
    internal class PlainTextFilter : IFilter
    {
        private readonly string text;
        private bool chunkGiven;
        private int position;

        public PlainTextFilter(string text)
        {
            this.text = text;
        }

        public IFilterReturnCode GetChunk(out STAT_CHUNK pStat)
        {
            pStat = new STAT_CHUNK();
            if (chunkGiven)
            {
                return IFilterReturnCode.FILTER_E_END_OF_CHUNKS;
            }
            chunkGiven = true;
            pStat.flags = CHUNKSTATE.CHUNK_TEXT;
            return IFilterReturnCode.S_OK;
        }

        public IFilterReturnCode GetText(ref uint pcwcBuffer, char[] awcBuffer)
        {
            if (position >= text.Length)
            {
                pcwcBuffer = 0;
                return IFilterReturnCode.FILTER_E_NO_MORE_TEXT;
            }
            int count = Math.Min(Math.Min((int)pcwcBuffer, awcBuffer.Length), text.Length - position);
            text.CopyTo(position, awcBuffer, 0, count);
            position += count;
            pcwcBuffer = (uint)count;
            return position >= text.Length ? IFilterReturnCode.FILTER_S_LAST_TEXT : IFilterReturnCode.S_OK;
        }
    }
}
