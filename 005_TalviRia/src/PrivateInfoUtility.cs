/*
 * Extracts plain text from one file, choosing the method by its extension. PDFs go through the
 * external ptcmd.exe, which writes its text to a fixed file in the temp folder that is then read
 * back. .xlsx files are read cell by cell with the Open XML SDK, and other types go through
 * TextExtractor. A PDF run that reports the end page as out of range is retried with the last page
 * it names. A run that does not exit in time leads to every process named ptcmd being killed.
 * Errors are caught and passed to Message, so callers get empty or partial text rather than an
 * exception, except where noted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Diagnostics;


using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace TalviRia
{
    class PrivateInfoUtility
    {
        /// <summary>
        /// Optional error sink shared by all methods here; when null, errors are dropped. The first
        /// GetTextFromFile also hands it to TextExtractor.
        /// </summary>
        public static Action<string> Message { get; set; }

        /// <summary>
        /// Starts ptcmd.exe from the instance folder with the given arguments and no window, then
        /// waits up to timeout seconds. Standard output is read only when the process has exited in
        /// time. Otherwise, or if the start throws, waitForExit stays false and outputs stays "".
        /// </summary>
        private static void ExecPtcmd(string arg, int timeout, out bool waitForExit, out string outputs)
        {
            string path = Path.Combine(GlobalParams.InstancePath, "ptcmd.exe");
            waitForExit = false;
            outputs = "";
            try
            {
                using (var prockess = new Process())
                {
                    prockess.StartInfo.FileName = path;
                    prockess.StartInfo.UseShellExecute = false;
                    prockess.StartInfo.RedirectStandardOutput = true;
                    prockess.StartInfo.RedirectStandardInput = false;
                    prockess.StartInfo.CreateNoWindow = true;
                    prockess.StartInfo.Arguments = arg;
                    prockess.Start();

                    // The wait is in milliseconds: timeout 5 gives 5000, any negative value also
                    // gives 5000, and 0 returns at once. Leaving the using block does not stop a
                    // process that is still running, so callers kill leftover ptcmd processes
                    // themselves.
                    waitForExit = prockess.WaitForExit(timeout < 0 ? 5000 : timeout * 1000);
                    if (waitForExit)
                    {
                        outputs = prockess.StandardOutput.ReadToEnd();
                    }
                }
            }
            catch (Exception e)
            {
                if (Message != null) { Message(string.Format("ExecPtcmd error: {0}", e.ToString())); }
            }
        }

        /// <summary>
        /// Like ExecPtcmd, but output is collected as it arrives through OutputDataReceived rather
        /// than read after exit.
        /// </summary>
        private static void ExecPtcmd2(string arg, int timeout, out bool waitForExit, out string outputs)
        {
            string path = Path.Combine(GlobalParams.InstancePath, "ptcmd.exe");
            waitForExit = false;
            outputs = "";
            StringBuilder stb = new StringBuilder();
            try
            {
                var prockess = new Process();
                prockess.StartInfo.FileName = path;
                prockess.StartInfo.UseShellExecute = false;
                prockess.StartInfo.RedirectStandardOutput = true;
                prockess.OutputDataReceived += delegate (object sender, DataReceivedEventArgs e){
                    // Each line is appended without its line break, and the final null Data adds
                    // nothing.
                    stb.Append(e.Data);
                };
                prockess.StartInfo.RedirectStandardInput = false;
                prockess.StartInfo.CreateNoWindow = true;
                prockess.StartInfo.Arguments = arg;
                prockess.Start();

                // Asynchronous reading can only begin after Start and makes the handler above
                // fire.
                prockess.BeginOutputReadLine();

                waitForExit = prockess.WaitForExit(timeout < 0 ? 5000 : timeout * 1000);
            }
            catch (Exception e)
            {
                if (Message != null) { Message(string.Format("ExecPtcmd2 error: {0}", e.ToString())); }
            }
            // Set outside the try, so whatever arrived before a timeout or an exception is still
            // returned.
            outputs = stb.ToString();
        }

        /// <summary>
        /// Converts a PDF by asking ptcmd for pages 1 to pdfScanPageNum, with a fixed 5-second
        /// limit on each run, and returns the text it wrote or "".
        /// </summary>
        public static string GetTextFromPdfFile(string filePath, long pdfScanPageNum)
        {
            string pdfOut = Path.Combine(AutoDailyDevKit.GlobalParams.TempPath, "pdfOutput.txt");

            var bResult = false;
            var outputs = "";
            try
            {
                // Removing the previous output first means a run that writes nothing cannot return
                // text from an earlier file.
                System.IO.File.Delete(pdfOut);
            }
            catch (Exception e)
            {
                if (Message != null) { Message(string.Format("File.Delete error: {0}", e.ToString())); }
            }
            ExecPtcmd(string.Format("\"{0}\" \"{1}\" -B1 -E{2}", filePath, pdfOut, pdfScanPageNum), 5, out bResult, out outputs);
            if (bResult)
            {
                // Asking for more pages than the document has makes ptcmd print this message. For
                // example, -E10 on a 4-page file prints "...range 1 to 4.", so pgMax is 4 and the
                // tool is run again with -E4. The match needs the CRLF right after the period.
                var m = Regex.Match(outputs, @"The end page [0-9]+ must be within page range 1 to ([0-9]+)\.\r\n", RegexOptions.IgnoreCase);
                if (m.Success)
                {
                    var pgMax = 0;
                    Int32.TryParse(m.Groups[1].Value, out pgMax);
                    // A failed parse leaves 0, so no retry is made.
                    if (pgMax > 0)
                    {
                        try
                        {
                            System.IO.File.Delete(pdfOut);
                        }
                        catch (Exception e)
                        {
                            if (Message != null) { Message(string.Format("File.Delete error: {0}", e.ToString())); }
                        }
                        ExecPtcmd(string.Format("\"{0}\" \"{1}\" -B1 -E{2}", filePath, pdfOut, pgMax), 5, out bResult, out outputs);
                    }
                }
            }
            // False when the last run timed out or could not start. Every process named ptcmd is
            // killed, including ones not started by this call.
            if (!bResult)
            {
                var isKill = false;
                try
                {
                    foreach (var proc in Process.GetProcessesByName("ptcmd"))
                    {
                        proc.Kill();
                        isKill = true;
                    }
                }
                catch (Exception e)
                {
                    if (Message != null) { Message(string.Format("Process.Kill error: {0}", e.ToString())); }
                }
                if (isKill)
                {
                    if (Message != null) { Message(string.Format("ptcmd killed: {0}", filePath)); }
                }
            }

            var PdfText = "";
            // The file is read even after a kill, so text written before the kill can still be
            // returned. An empty file gives "".
            if (System.IO.File.Exists(pdfOut))
            {
                try
                {
                    var pdfOutInfo = new System.IO.FileInfo(pdfOut);
                    if (pdfOutInfo.Length > 0)
                    {
                        PdfText = System.IO.File.ReadAllText(pdfOut);
                    }
                }
                catch (Exception e)
                {
                    if (Message != null) { Message(string.Format("FileInfo/ReadAllText error: {0}", e.ToString())); }
                }
            }

            return PdfText;
        }


        /// <summary>
        /// Opens the workbook read-only and collects every cell of every sheet, in sheet, row and
        /// cell order, joined by tabs. Rows and sheets get no separator of their own, and cells
        /// missing from the XML add nothing, so column positions are lost.
        /// </summary>
        public static string GetTextFromXlsxFile(string filePath)
        {
            var lst = new List<string>();
            try
            {
                using (SpreadsheetDocument document = SpreadsheetDocument.Open(filePath, false))
                {
                    WorkbookPart workbookPart = document.WorkbookPart;
                    // A workbook may have no shared string table; shared-string cells then return
                    // their raw index number.
                    SharedStringTablePart sstpart = workbookPart.GetPartsOfType<SharedStringTablePart>().FirstOrDefault();
                    SharedStringTable sst = (sstpart != null) ? sstpart.SharedStringTable : null;

                    foreach (var sheet in workbookPart.Workbook.Descendants<Sheet>())
                    {
                        var worksheetPart = workbookPart.GetPartById(sheet.Id) as WorksheetPart;
                        // A non-worksheet part, such as a chartsheet, has no cells and is skipped.
                        if (worksheetPart == null) { continue; }

                        foreach (var r in worksheetPart.Worksheet.Descendants<Row>())
                        {
                            foreach (var c in r)
                            {
                                // Each child of a row is cast to Cell.
                                lst.Add(GetCellValue((Cell)c, sst));
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                if (Message != null) { Message(string.Format("GetTextFromXlsxFile error: {0}", e.ToString())); }
            }
            // Cells "A", "1", "B" give "A\t1\tB". After an exception, the values gathered so far
            // are still joined and returned.
            return String.Join("\t", lst.ToArray());
        }

        /// <summary>
        /// A formula cell gives its stored result. A shared-string cell gives the text found at its
        /// index in the table. Any other cell gives its stored text as it stands, such as a number.
        /// </summary>
        private static string GetCellValue(Cell cell, SharedStringTable sTable)
        {
            string value = cell.InnerText;
            // * Cell has formula
            if (cell.CellFormula != null)
            {
                // A formula cell without a stored value throws here. The catch in
                // GetTextFromXlsxFile then ends the whole workbook.
                return cell.CellValue.Text;
            }

            // * Cell has a data type and a shared string table exists
            if (cell.DataType != null && sTable != null)
            {
                // * Cell is a Shared String data type
                if (cell.DataType.Value == CellValues.SharedString)
                {
                    // The cell text is a zero-based index, so "2" selects the third string item.
                    OpenXmlElement sstItem = sTable.ElementAt(Int32.Parse(value));

                    // * Shared string may contain multiple rich text parts; concatenate
                    if (sstItem.HasChildren)
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (OpenXmlElement textRun in sstItem.ChildElements)
                        {
                            // Children other than t and r, such as phonetic hints, are skipped.
                            switch (textRun.LocalName)
                            {
                                // * Base text element
                                case "t":
                                    sb.Append(textRun.InnerText);
                                    break;
                                // * Run element: formatting & rich text
                                case "r":
                                    sb.Append(textRun.InnerText);
                                    break;
                            }
                        }
                        return sb.ToString();
                    }

                    // * Shared string item contains solely a base text element
                    return sstItem.FirstChild.InnerText;
                }
            }

            // * Otherwise return the cell's contained value
            return value;
        }

        /// <summary>
        /// Dispatches on the extension, ignoring case, so ".PDF" and ".Xlsx" also match. Other
        /// files go through TextExtractor with no time limit. A file with no loadable filter makes
        /// the constructor throw, which is caught here and gives "".
        /// </summary>
        public static string GetTextFromFile(string filePath, long pdfScanPageNum)
        {
            var FileText = "";
            var extension = Path.GetExtension(filePath);

            if (String.Compare(extension, ".pdf", true) == 0)
            {
                FileText = GetTextFromPdfFile(filePath, pdfScanPageNum);
            }
            else if (String.Compare(extension, ".xlsx", true) == 0)
            {
                FileText = GetTextFromXlsxFile(filePath);
            }
            else
            {
                try
                {
                    using (var textExtractor = new TextExtractor(filePath, -1, Message))
                    {
                        // Execute gets no message callback here, so its own errors are not
                        // reported.
                        textExtractor.Execute(out FileText);
                    }
                }
                catch (Exception e)
                {
                    if (Message != null) { Message(string.Format("get text from file error. {0} {1}", e.Message, e.StackTrace)); }
                }
            }

            return FileText;
        }

        /// <summary>
        /// Timed variant, with timeout in seconds. A negative value falls back to the overload
        /// above and leaves bTimeout false. Here .xlsx has no case of its own and goes through
        /// TextExtractor. bTimeout becomes true when a ptcmd process was killed or the extractor
        /// hit its deadline.
        /// </summary>
        public static string GetTextFromFile(string filePath, long pdfScanPageNum, int timeout, out bool bTimeout)
        {
            bTimeout = false;
            if (timeout < 0)
            {
                return GetTextFromFile(filePath, pdfScanPageNum);
            }

            var FileText = "";
            var extension = Path.GetExtension(filePath);

            if (String.Compare(extension, ".pdf", true) == 0)
            {
                string pdfOut = Path.Combine(AutoDailyDevKit.GlobalParams.TempPath, "pdfOutput.txt");

                var bResult = false;
                var outputs = "";
                try
                {
                    System.IO.File.Delete(pdfOut);
                }
                catch (Exception e)
                {
                    if (Message != null) { Message("File.Delete error: " + e.ToString()); }
                }
                // Each run gets the full limit, so with a retry, timeout 10 can take up to 20
                // seconds. Timeout 0 waits for nothing, so the run counts as failed and ptcmd is
                // killed.
                ExecPtcmd(string.Format("\"{0}\" \"{1}\" -B1 -E{2}", filePath, pdfOut, pdfScanPageNum), timeout, out bResult, out outputs);
                if (bResult)
                {
                    var m = Regex.Match(outputs, @"The end page [0-9]+ must be within page range 1 to ([0-9]+)\.\r\n", RegexOptions.IgnoreCase);
                    if (m.Success)
                    {
                        var pgMax = 0;
                        Int32.TryParse(m.Groups[1].Value, out pgMax);
                        if (pgMax > 0)
                        {
                            try
                            {
                                System.IO.File.Delete(pdfOut);
                            }
                            catch (Exception e)
                            {
                                if (Message != null) { Message("captureScreens error: " + e.ToString()); }
                            }
                            ExecPtcmd(string.Format("\"{0}\" \"{1}\" -B1 -E{2}", filePath, pdfOut, pgMax), timeout, out bResult, out outputs);
                        }
                    }
                }
                if (!bResult)
                {
                    try
                    {
                        var procs = Process.GetProcessesByName("ptcmd");
                        for (var i = 0; i < procs.Length; ++i)
                        {
                            procs[i].Kill();
                            // Set as soon as one process has been killed, including ptcmd
                            // processes started elsewhere. When none is found, it stays false.
                            bTimeout = true;
                        }
                    }
                    catch (Exception e)
                    {
                        if (Message != null) { Message("Process.Kill error: " + e.ToString()); }
                    }
                }

                // Unlike GetTextFromPdfFile, a failure while reading here is not caught and
                // reaches the caller.
                if (System.IO.File.Exists(pdfOut))
                {
                    var pdfOutInfo = new System.IO.FileInfo(pdfOut);
                    if (pdfOutInfo.Length > 0)
                    {
                        FileText = System.IO.File.ReadAllText(pdfOut);
                    }
                }
            }
            else
            {
                try
                {
                    // Built without a message callback, unlike the first overload.
                    using (var textExtractor = new TextExtractor(filePath, timeout))
                    {
                        textExtractor.Execute(out FileText);
                        // Read before disposal. It is true only when Execute stopped at its
                        // deadline.
                        bTimeout = textExtractor.IsTimeout;
                    }
                }
                catch (Exception e)
                {
                    if (Message != null) { Message("TextExtractor error: " + e.ToString()); }
                }
            }

            return FileText;
        }
    }
}
