/*
 * Tests drive SlipReader in two ways: through the assembly entry point with a log file path,
 * reading back the page written to a fixed path, and directly through the constructor and AsHtml.
 * They check one slip block per ReceiptLine in order, an error page for malformed content, and a
 * not-found message for another namespace.
 */
using System.IO;
using Xunit;

namespace ReceiptView.Tests
{
    public class SlipReaderTests
    {
        [Fact]
        public void MainWritesOneSlipPerReceiptLineInOrder()
        {
            string log = Path.GetFullPath("two-lines.xml");
            // The slip markup is escaped inside ReceiptLine, so "&amp;amp;" decodes in two steps
            // to "&", which the page is expected to show re-escaped as "&amp;".
            File.WriteAllText(log,
                "<POSLog xmlns='http://www.nrf-arts.org/IXRetail/namespace/'><Transaction>"
                + "<ReceiptLine>&lt;Slip&gt;&lt;Line&gt;MILK 1L      1.20&lt;/Line&gt;&lt;Line&gt;BREAD &amp;amp; CO  2.00&lt;/Line&gt;&lt;/Slip&gt;</ReceiptLine>"
                + "<ReceiptLine>&lt;Print&gt;&lt;Text&gt;TOTAL        3.20&lt;/Text&gt;&lt;/Print&gt;</ReceiptLine>"
                + "</Transaction></POSLog>");

            // Invoke takes an object array of arguments, so the string array is wrapped as the
            // single args parameter of Main.
            typeof(SlipReader).Assembly.EntryPoint.Invoke(null, new object[] { new[] { log } });

            string page = File.ReadAllText(Path.GetFullPath(@"c:\temp\Receipt.html"));
            Assert.Contains("<title>" + log + "</title>", page);
            // Splitting on the slip div leaves a leading chunk plus one piece per slip, so a
            // length of 3 means exactly two slips.
            string[] slips = page.Split("<div class='slip'>");
            Assert.Equal(3, slips.Length);
            Assert.Contains("<pre>MILK 1L      1.20\nBREAD &amp; CO  2.00\n</pre>", slips[1]);
            Assert.Contains("<pre>TOTAL        3.20\n</pre>", slips[2]);
        }

        [Fact]
        public void LogThatIsNotXmlGivesTheErrorPage()
        {
            string html = new SlipReader("<POSLog><ReceiptLine>", "broken.xml").AsHtml;

            Assert.Contains("ERROR ON READING SLIP IMAGE.", html);
            Assert.Contains("System.Xml.XmlException", html);

            // The namespace matches here, but the ReceiptLine text is not markup, so an
            // XmlException is still expected.
            html = new SlipReader("<POSLog xmlns='http://www.nrf-arts.org/IXRetail/namespace/'><ReceiptLine>TOTAL 3.20</ReceiptLine></POSLog>", "plain.xml").AsHtml;

            Assert.Contains("ERROR ON READING SLIP IMAGE.", html);
            Assert.Contains("System.Xml.XmlException", html);
        }

        [Fact]
        public void ReceiptLineInAnotherNamespaceIsNotFound()
        {
            // A ReceiptLine outside the expected namespace should give the not-found message
            // rather than the error page.
            string html = new SlipReader("<POSLog xmlns='urn:other'><ReceiptLine>&lt;a&gt;x&lt;/a&gt;</ReceiptLine></POSLog>", "other.xml").AsHtml;

            Assert.Contains("NO SLIP IMAGE FOUND", html);
            Assert.DoesNotContain("ERROR ON READING SLIP IMAGE.", html);
        }
    }
}
