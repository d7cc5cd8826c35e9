/*
 * Turns an ARTS transaction log into one HTML page of receipt slips. The constructor parses the
 * log and keeps a parse failure in _error instead of throwing. AsHtml selects every ReceiptLine
 * element, parses each line's text as its own XML document and runs it through the OPOSPrint.xsl
 * stylesheet found beside the assembly. Wrap frames the joined result, or an error page built from
 * the stored exception, with the source name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;

namespace ReceiptView
{
    public class SlipReader
    {
        private readonly string _sourceName;
        private readonly XmlDocument _logXml;
        /// <summary>
        /// Holds the latest failure, from loading in the constructor or from a transform in AsHtml;
        /// it is only read when the built body is empty.
        /// </summary>
        private Exception _error;

        public SlipReader(string logXml, string sourceName)
        {
            _sourceName = sourceName;
            _logXml = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the log are not fetched
            // while loading.
            _logXml.XmlResolver = null;
            try
            {
                _logXml.LoadXml(logXml);
            }
            catch (Exception ex)
            {
                _error = ex;
            }
        }

        public string AsHtml
        {
            get
            {
                XmlNamespaceManager xmlns = new XmlNamespaceManager(_logXml.NameTable);
                xmlns.AddNamespace("arts", "http://www.nrf-arts.org/IXRetail/namespace/");
                // The prefix maps to the ARTS namespace, so ReceiptLine elements in any other
                // namespace are not matched; // searches the whole document.
                XmlNodeList receiptLines = _logXml.SelectNodes("//arts:ReceiptLine", xmlns);
                string html = null;
                if (receiptLines != null)
                {
                    // InnerText joins all text beneath each element, so a line holding escaped
                    // markup yields that markup as a string to be parsed again.
                    var receipts = receiptLines.Cast<XmlNode>().Select(line => line.InnerText).ToArray();
                    try
                    {
                        html = BuildImage(receipts);
                    }
                    catch (XmlException ex)
                    {
                        // Only XmlException is caught; the first bad line aborts the whole build,
                        // so html stays null even if earlier lines succeeded.
                        _error = ex;
                    }
                }

                // An empty result covers a load failure, a receipt line that is not XML and a log
                // without receipt lines; the stored error decides which message is shown.
                if (string.IsNullOrWhiteSpace(html))
                    html = _error != null ? BuildErrorMessage() : "NO SLIP IMAGE FOUND";

                return Wrap(html);
            }
        }

        private string BuildErrorMessage()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<div>ERROR ON READING SLIP IMAGE.</div>");
            sb.AppendLine("<div>Slip may only be acquired from a transaction log file, or partial transaction log valid \"ReceiptImage\" element.</div>");
            sb.AppendLine("<div>Error details:</div>");
            // The exception's ToString, with message and stack trace, is placed into the div as
            // is.
            sb.Append("<div>" + _error + "</div>");
            return sb.ToString();
        }

        private string Wrap(string image)
        {
            return "<html><head><title>" + _sourceName + "</title></head><body>"
                   + "<div style='font-family:Calibri'>" + _sourceName + "</div><hr />"
                   + image + "</body></html>";
        }

        private string BuildImage(IEnumerable<string> receipts)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string receipt in receipts)
            {
                sb.Append("<div class='slip'>");
                sb.Append(TransformXmlToHtml(receipt));
                sb.Append("</div>");
                sb.Append("<hr />");
            }
            return sb.ToString();
        }

        private string TransformXmlToHtml(string xml)
        {
            // The stylesheet is reopened and compiled again for every receipt line, and each
            // output is collected into this StringWriter.
            StringWriter html = new StringWriter(new StringBuilder());
            using (XmlReader xsltReader = GetXsltReader())
            {
                if (xsltReader != null)
                {
                    using (XmlReader xmlReader = GetXmlReader(xml))
                    {
                        XslCompiledTransform xslt = new XslCompiledTransform();
                        xslt.Load(xsltReader);
                        // A fresh XPathDocument is built per receipt; a line that is not
                        // well-formed XML throws here, and AsHtml shows the error page.
                        xslt.Transform(new XPathDocument(xmlReader), null, html);
                    }
                }
                else
                    Console.WriteLine("No xsltReader");
            }
            return html.ToString();
        }

        private XmlReader GetXsltReader()
        {
            // The stylesheet must sit in the same folder as the running assembly.
            string location = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar + "OPOSPrint.xsl";
            if (location == null)
                return null;
            return XmlReader.Create(location);
        }

        private static XmlReader GetXmlReader(string xml)
        {
            return XmlReader.Create(new StringReader(xml));
        }
    }
}
