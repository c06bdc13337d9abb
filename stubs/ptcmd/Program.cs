// Stand-in for ptcmd.exe, the PDF-to-text program the personal-information monitor runs:
//   ptcmd "<pdf>" "<out.txt>" -B<first> -E<last>
// writes the text of pages first..last to out.txt (UTF-8). An end page past the document is
// refused with "The end page N must be within page range 1 to M." on standard output, from
// which the caller reads the page count. Done with PdfPig.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;

namespace ptcmd
{
    class Program
    {
        static int Main(string[] args)
        {
            // Started as "<folder>\ptcmd.exe" under Mono, the base folder is taken as the one above
            // <folder>, so PdfPig is not found; it is looked for beside this program's file.
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location.Replace('\\', Path.DirectorySeparatorChar));
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
            {
                string file = Path.Combine(folder, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(file) ? Assembly.LoadFrom(file) : null;
            };
            return Convert(args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static int Convert(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Write("Usage: ptcmd \"<pdf>\" \"<out.txt>\" -B<first> -E<last>\r\n");
                return 1;
            }
            int first = 1;
            int last = 0;
            try
            {
                for (int i = 2; i < args.Length; i++)
                {
                    if (args[i].StartsWith("-B", StringComparison.OrdinalIgnoreCase)) { first = int.Parse(args[i].Substring(2)); }
                    if (args[i].StartsWith("-E", StringComparison.OrdinalIgnoreCase)) { last = int.Parse(args[i].Substring(2)); }
                }

                using (PdfDocument document = PdfDocument.Open(args[0]))
                {
                    int pages = document.NumberOfPages;
                    if (last == 0) { last = pages; }
                    if (last > pages)
                    {
                        // The caller's pattern needs the CRLF, whatever the platform's new line.
                        Console.Write("The end page {0} must be within page range 1 to {1}.\r\n", last, pages);
                        return 1;
                    }

                    var text = new StringBuilder();
                    for (int number = first; number <= last; number++)
                    {
                        text.Append(ContentOrderTextExtractor.GetText(document.GetPage(number)));
                        text.Append("\r\n");
                    }
                    File.WriteAllText(args[1], text.ToString());
                }
            }
            catch (Exception e)
            {
                Console.Write("{0}: {1}\r\n", args[0], e.Message);
                return 1;
            }
            return 0;
        }
    }
}
