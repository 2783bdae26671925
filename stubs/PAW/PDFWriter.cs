// Part of the stand-in writer plug-in PAW.dll: a plain stand-in for the PDF renderer. It writes each mail as a
// minimal valid PDF (standard Helvetica, no embedded font): subject, from, to, cc, date and the body text,
// on pages of the size and orientation of the PDF settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CDT.SysMessagingItems;
using CDT.Writer.SysWriterCommon;

namespace PAW
{
    public class PDFWriter : WriterBase
    {
        private const int FontSize = 10;
        private const int Leading = 14;
        private const int Margin = 50;

        public PDFWriter(CreateWriterParams p_objParams)
        {
        }

        public override void AddFolder(Folder p_objFolder)
        {
        }

        public override void AddItem(Folder p_objFolder, CreateParams p_objCreateParams)
        {
            Export(p_objCreateParams.objGenericMsgItem, () =>
            {
                Mail l_objMail = (Mail)p_objCreateParams.objGenericMsgItem;
                List<string> l_objLines = new List<string>();
                l_objLines.Add("Subject: " + l_objMail.Subject);
                l_objLines.Add("From: " + l_objMail.SenderName + " <" + l_objMail.SenderEmailAddress + ">");
                l_objLines.Add("To: " + l_objMail.To);
                l_objLines.Add("Cc: " + l_objMail.CC);
                l_objLines.Add("Date: " + l_objMail.SentOn.ToString("yyyy-MM-dd HH:mm:ss"));
                l_objLines.Add("");
                l_objLines.AddRange((l_objMail.Body ?? "").Replace("\r", "").Split('\n'));

                Directory.CreateDirectory(p_objCreateParams.DestinationFolderPath);
                File.WriteAllBytes(p_objCreateParams.DestinationFolderPath + p_objCreateParams.DestinationFileNameWithoutExtension + ".pdf",
                    CreatePdf(l_objLines, p_objCreateParams.pdfPageDetails));
            });
        }

        private static byte[] CreatePdf(List<string> p_objLines, PDFSettings p_objSettings)
        {
            int l_iWidth = 595, l_iHeight = 842;
            if (p_objSettings != null && p_objSettings.Paper_Size == "Letter")
            {
                l_iWidth = 612;
                l_iHeight = 792;
            }
            if (p_objSettings != null && p_objSettings.Paper_Orientation == "Landscape")
            {
                int l_iSwap = l_iWidth;
                l_iWidth = l_iHeight;
                l_iHeight = l_iSwap;
            }

            // Helvetica averages about half its size a character: wrap lines at the page's width
            int l_iCharsPerLine = (l_iWidth - 2 * Margin) * 2 / FontSize;
            List<string> l_objWrapped = new List<string>();
            foreach (string l_strLine in p_objLines)
            {
                string l_strRest = l_strLine;
                do
                {
                    l_objWrapped.Add(l_strRest.Substring(0, Math.Min(l_iCharsPerLine, l_strRest.Length)));
                    l_strRest = l_strRest.Substring(Math.Min(l_iCharsPerLine, l_strRest.Length));
                } while (l_strRest.Length > 0);
            }
            int l_iLinesPerPage = (l_iHeight - 2 * Margin) / Leading;
            int l_iPageCount = (l_objWrapped.Count + l_iLinesPerPage - 1) / l_iLinesPerPage;

            // objects: 1 catalog, 2 pages, 3 font, then a page and its content stream for each page
            List<string> l_objObjects = new List<string>();
            l_objObjects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            StringBuilder l_objKids = new StringBuilder();
            for (int i = 0; i < l_iPageCount; i++)
                l_objKids.Append((4 + 2 * i) + " 0 R ");
            l_objObjects.Add("<< /Type /Pages /Kids [" + l_objKids + "] /Count " + l_iPageCount + " >>");
            l_objObjects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int i = 0; i < l_iPageCount; i++)
            {
                StringBuilder l_objContent = new StringBuilder("BT /F1 " + FontSize + " Tf " + Leading + " TL " + Margin + " " + (l_iHeight - Margin) + " Td\n");
                for (int j = i * l_iLinesPerPage; j < Math.Min(l_objWrapped.Count, (i + 1) * l_iLinesPerPage); j++)
                    l_objContent.Append("(" + l_objWrapped[j].Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj T*\n");
                l_objContent.Append("ET");
                l_objObjects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + l_iWidth + " " + l_iHeight + "] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
                l_objObjects.Add("<< /Length " + Latin1(l_objContent.ToString()).Length + " >>\nstream\n" + l_objContent + "\nendstream");
            }

            MemoryStream l_objPdf = new MemoryStream();
            List<long> l_objOffsets = new List<long>();
            Write(l_objPdf, "%PDF-1.4\n");
            for (int i = 0; i < l_objObjects.Count; i++)
            {
                l_objOffsets.Add(l_objPdf.Length);
                Write(l_objPdf, (i + 1) + " 0 obj\n" + l_objObjects[i] + "\nendobj\n");
            }
            long l_lXref = l_objPdf.Length;
            StringBuilder l_objXref = new StringBuilder("xref\n0 " + (l_objObjects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long l_lOffset in l_objOffsets)
                l_objXref.Append(l_lOffset.ToString("D10") + " 00000 n \n");
            l_objXref.Append("trailer\n<< /Size " + (l_objObjects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + l_lXref + "\n%%EOF\n");
            Write(l_objPdf, l_objXref.ToString());
            return l_objPdf.ToArray();
        }

        private static byte[] Latin1(string p_strText)
        {
            return Encoding.GetEncoding(1252).GetBytes(p_strText);
        }

        private static void Write(MemoryStream p_objStream, string p_strText)
        {
            byte[] l_objBytes = Latin1(p_strText);
            p_objStream.Write(l_objBytes, 0, l_objBytes.Length);
        }
    }
}
