/*
 * Pulls plain text from a file through a Windows IFilter. The constructor loads the filter,
 * Execute walks its chunks and keeps the text chunks, and Dispose releases the COM object, so the
 * order of calls is construct, Execute, then Dispose. With a timeout of zero or more, Execute
 * checks a deadline before each chunk and reports through IsTimeout whether it stopped there. The
 * attribute on Execute lets its catch blocks see access violations raised inside native filter
 * code.
 */
using System;
using System.Linq;
using System.Text;
using EPocalipse.IFilter;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace TalviRia
{
    /// <summary>
    /// Wraps the IFilter for one file. The constructor throws ArgumentException when no filter
    /// loads. The filter holds the file until Dispose releases it.
    /// </summary>
    public class TextExtractor : IDisposable
    {
        /// <summary>
        /// Owned by this object until Dispose, which sets it to null.
        /// </summary>
        private IFilter filter;
        /// <summary>
        /// In seconds; a negative value means no limit.
        /// </summary>
        private long timeout;

        public bool IsTimeout { get; set; }

        public TextExtractor(string filePath, long timeout = -1, Action<string> message = null)
        {
            // Set on the static FilterLoader before loading, so load errors can go to the caller's
            // callback.
            FilterLoader.SetMessage(message);

            filter = FilterLoader.LoadAndInitIFilter(filePath);
            if (filter == null)
            {
                throw new ArgumentException("no filter defined for " + filePath);
            }

            this.timeout = timeout;
            this.IsTimeout = false;
        }

        [HandleProcessCorruptedStateExceptions]
        public bool Execute(out string text, Action<string> message = null)
        {
            var ret = false;

            var sb = new StringBuilder();
            uint fetched = 8192;
            char[] buffer = new char[fetched];
            // With timeout 0 the deadline has already passed, so no chunk is read: IsTimeout is
            // set, Execute returns true and text is "".
            if (this.timeout >= 0)
            {
                // タイムアウトがセットされている場合
                // ※try～catchを多く配置しているのはAccessViorationExceptionをキャッチしたいがため

                // * タイムアウト設定
                DateTime dt = System.DateTime.Now.AddSeconds(this.timeout);

                try
                {
                    var stat = new STAT_CHUNK();
                    while (true)
                    {
                        // * タイムアウトチェック
                        if (dt <= System.DateTime.Now)
                        {
                            this.IsTimeout = true;
                            break;
                        }
                        // Only the end-of-chunks code ends the outer loop.
                        if (filter.GetChunk(out stat) == IFilterReturnCode.FILTER_E_END_OF_CHUNKS)
                        {
                            break;
                        }

                        // Value chunks carry no text and are skipped.
                        if ((stat.flags & CHUNKSTATE.CHUNK_TEXT) != CHUNKSTATE.CHUNK_TEXT)
                            continue;

                        bool fin = false;
                        while (!fin)
                        {
                            // GetText overwrites fetched with the count it actually wrote, so it
                            // is reset to the 8192-character capacity before every call.
                            fetched = 8192;
                            IFilterReturnCode result = filter.GetText(ref fetched, buffer);
                            if (result == IFilterReturnCode.FILTER_E_NO_MORE_TEXT)
                            {
                                break;
                            }
                            else if (result == IFilterReturnCode.FILTER_S_LAST_TEXT)
                            {
                                fin = true;
                            }

                            // Negative codes are failures: nothing is appended and the chunk is
                            // left. Success codes, including last text, add the fetched characters.
                            if ((int)result >= 0)
                            {
                                sb.Append(buffer, 0, (int)fetched);
                            }
                            else
                            {
                                break;
                            }

                        } // End of While(Not fin)
                    }
                    // Also reached after a timeout, so the partial text is returned along with
                    // IsTimeout.
                    ret = true;
                }
                catch (AccessViolationException e)
                {
                    if (message != null)
                    {
                        message(String.Format("AccessViolationException error. {0} {1}", e.Message, e.StackTrace));
                    }
                }
                catch (Exception e)
                {
                    if (message != null)
                    {
                        message(String.Format("Execute(timeout) error. {0} {1}", e.Message, e.StackTrace));
                    }
                }
            }
            else
            {
                // タイムアウトがセットされていない場合
                try
                {
                    // Same chunk walk as the timed branch, without a deadline.
                    var stat = new STAT_CHUNK();
                    while (true)
                    {
                        if (filter.GetChunk(out stat) == IFilterReturnCode.FILTER_E_END_OF_CHUNKS)
                        {
                            break;
                        }

                        if ((stat.flags & CHUNKSTATE.CHUNK_TEXT) != CHUNKSTATE.CHUNK_TEXT)
                            continue;

                        bool fin = false;
                        while (!fin)
                        {
                            fetched = 8192;
                            IFilterReturnCode result = filter.GetText(ref fetched, buffer);
                            if (result == IFilterReturnCode.FILTER_E_NO_MORE_TEXT)
                            {
                                break;
                            }
                            else if (result == IFilterReturnCode.FILTER_S_LAST_TEXT)
                            {
                                fin = true;
                            }

                            if ((int)result >= 0)
                            {
                                sb.Append(buffer, 0, (int)fetched);
                            }
                            else
                            {
                                break;
                            }

                        } // End of While(Not fin)
                    }
                    ret = true;
                }
                catch (AccessViolationException e)
                {
                    if (message != null)
                    {
                        message(String.Format("AccessViolationException error. {0} {1}", e.Message, e.StackTrace));
                    }
                }
                catch (Exception e)
                {
                    if (message != null)
                    {
                        message(String.Format("Execute(no timeout) error. {0} {1}", e.Message, e.StackTrace));
                    }
                }
            }

            // On any caught exception, all text gathered so far is discarded.
            if (ret)
            {
                text = sb.ToString();
            }
            else
            {
                text = "";
            }

            return ret;
        }

        /// <summary>
        /// Releases the COM reference when the filter is a runtime wrapper. Clearing the field
        /// makes a second Dispose do nothing.
        /// </summary>
        public void Dispose()
        {
            if (filter != null && Marshal.IsComObject(filter))
            {
                Marshal.ReleaseComObject(filter);
            }
            filter = null;
        }
    }
}
