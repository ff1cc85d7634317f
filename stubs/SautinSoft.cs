// Stands in for SautinSoft's PdfVision (an HTML renderer) and UseOffice (which drives Microsoft Word). Neither the
// renderer nor Word is rebuilt: PDF output is a small PDF 1.4 of the document's text, without the HTML layout;
// DOC output is the HTML as it is, which Word opens; RTF output is the text in a minimal RTF document.
// Serial is kept and checks nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace SautinSoft
{
    public class PdfVision
    {
        public string Serial { get; set; }
        public PdfPageStyle PageStyle { get; } = new PdfPageStyle();

        /// <summary>
        /// PageStyle is never read, so the PDF always comes out as A4, whatever size is asked for.
        /// </summary>
        public void ConvertHtmlFileToPdfFile(string htmlPath, string pdfPath) => Documents.WritePdf(pdfPath, Documents.Text(File.ReadAllText(htmlPath)));
    }

    public class PdfPageStyle
    {
        public PdfPageSize PageSize { get; } = new PdfPageSize();
    }

    public class PdfPageSize
    {
        // The plain PDF has one page size, A4, whatever is asked.
        public void Auto()
        {
        }
    }

    public class UseOffice
    {
        public enum Direction { HtmlToDoc, HtmlToRtf, HtmlToPdf }

        public string Serial { get; set; }

        /// <summary>
        /// Returns 0 without starting Word, so no Word installation is needed and CloseWord has
        /// nothing to close.
        /// </summary>
        public int InitWord() => 0;

        public void CloseWord()
        {
        }

        public void ConvertFile(string htmlPath, string outputPath, Direction direction)
        {
            if (direction == Direction.HtmlToDoc)
                File.Copy(htmlPath, outputPath, true);
            else if (direction == Direction.HtmlToRtf)
                Documents.WriteRtf(outputPath, Documents.Text(File.ReadAllText(htmlPath)));
            else
                Documents.WritePdf(outputPath, Documents.Text(File.ReadAllText(htmlPath)));
        }
    }

    internal static class Documents
    {
        internal static string Text(string html)
        {
            html = Regex.Replace(html, @"<(head|style|script)\b.*?</\1\s*>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(html, @"<br\s*/?>|</(p|div|tr|li|h\d|pre)>", "\n", RegexOptions.IgnoreCase);
            return WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", ""));
        }

        // One A4 page for each 50 lines of Helvetica text, lines cut at 90 characters.
        internal static void WritePdf(string path, string text)
        {
            List<string> lines = new List<string>();
            foreach (string line in text.Replace("\r", "").Split('\n'))
                for (int i = 0; i == 0 || i < line.Length; i += 90)
                    lines.Add(line.Substring(i, Math.Min(90, line.Length - i)));
            List<string> objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", "", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>" };
            string kids = "";
            for (int page = 0; page * 50 < Math.Max(1, lines.Count); page++)
            {
                StringBuilder content = new StringBuilder("BT /F1 10 Tf 14 TL 50 800 Td\n");
                foreach (string line in lines.Skip(page * 50).Take(50))
                    content.Append('(').Append(line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") '\n");
                content.Append("ET");
                kids += (objects.Count + 1) + " 0 R ";
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (objects.Count + 2) + " 0 R >>");
                objects.Add("<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream");
            }
            objects[1] = "<< /Type /Pages /Kids [" + kids + "] /Count " + (objects.Count - 3) / 2 + " >>";
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            StringBuilder xref = new StringBuilder("0000000000 65535 f \n");
            for (int i = 0; i < objects.Count; i++)
            {
                xref.Append(pdf.Length.ToString("D10")).Append(" 00000 n \n");
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            int start = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Count + 1).Append('\n').Append(xref).Append("trailer\n<< /Size ").Append(objects.Count + 1)
                .Append(" /Root 1 0 R >>\nstartxref\n").Append(start).Append("\n%%EOF\n");
            // Text outside code page 1252 comes out as question marks, whereas the real converters
            // render it with the document's fonts.
            File.WriteAllBytes(path, Encoding.GetEncoding(1252).GetBytes(pdf.ToString()));
        }

        internal static void WriteRtf(string path, string text)
        {
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs20 ");
            foreach (char c in text.Replace("\r", ""))
            {
                if (c == '\\' || c == '{' || c == '}')
                    rtf.Append('\\').Append(c);
                else if (c == '\n')
                    rtf.Append("\\par\n");
                else if (c > 127)
                    rtf.Append("\\u").Append((short)c).Append('?');
                else
                    rtf.Append(c);
            }
            File.WriteAllText(path, rtf.Append('}').ToString());
        }
    }
}
