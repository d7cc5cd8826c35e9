/*
 * Reads the log file named by the first argument as UTF-8, gives its text to SlipReader and writes
 * the resulting HTML page to a fixed file under c:\temp, creating that folder first if needed.
 */
using System;
using System.IO;
using System.Text;

namespace ReceiptView
{
    class Program
    {
        static void Main(string[] args)
        {
            if (!Directory.Exists(@"c:\temp\"))
                Directory.CreateDirectory(@"c:\temp\");

            // The first argument is the log file path.
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: ReceiptView <path to log.xml>");
                return;
            }
            string source = args[0];
            string result = @"c:\temp\Receipt.html";

            string sourceXml = File.ReadAllText(source, Encoding.UTF8);
            SlipReader slipReader = new SlipReader(sourceXml, source);

            string html = slipReader.AsHtml;
            // WriteAllText replaces any earlier Receipt.html.
            File.WriteAllText(result, html);

        }
    }
}
