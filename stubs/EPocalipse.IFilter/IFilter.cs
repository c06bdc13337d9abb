// Stand-in for the C# IFilter wrapper (EPocalipse.IFilter, not served here): the text filter
// interface, its return codes and chunk description, as the text extractor uses them. The codes
// keep the values of the Windows filter HRESULTs, so failures are negative as int.
namespace EPocalipse.IFilter
{
    public interface IFilter
    {
        /// <summary>
        /// Moves to the next chunk; FILTER_E_END_OF_CHUNKS when there is none.
        /// </summary>
        IFilterReturnCode GetChunk(out STAT_CHUNK pStat);

        /// <summary>
        /// Copies up to pcwcBuffer characters of the current chunk into awcBuffer and sets
        /// pcwcBuffer to the count copied. FILTER_S_LAST_TEXT comes with the chunk's last
        /// characters, FILTER_E_NO_MORE_TEXT when none are left.
        /// </summary>
        IFilterReturnCode GetText(ref uint pcwcBuffer, char[] awcBuffer);
    }

    public enum IFilterReturnCode : uint
    {
        S_OK = 0,
        FILTER_E_END_OF_CHUNKS = 0x80041700,
        FILTER_E_NO_MORE_TEXT = 0x80041701,
        FILTER_S_LAST_TEXT = 0x00041709,
    }

    [System.Flags]
    public enum CHUNKSTATE
    {
        CHUNK_TEXT = 0x1,
    }

    public struct STAT_CHUNK
    {
        public CHUNKSTATE flags;
    }
}
