using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using MimeKit;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Reads the mailbox file source (mbox) and hands each message on as mode asks: 3, 4, 9 and 23 write .eml
        /// files (23 also keeps the source's log lines under txtOutputFolder\LogFiles), 6 writes .html, 5, 7, 8 and
        /// 20 turn that HTML into .pdf, .rtf, .doc and .pdf, 10 makes a Notes document, 12 writes to an mbox file,
        /// 22 saves the image attachments, and ImportType.UNIX_MAILBOX appends to the IMAP folder dest. The output
        /// folder is dest, plus subFolder when given. A message that fails is logged and sets blnErrorOccurred; the
        /// rest go on. node is null at every call, which means the whole source.
        /// </summary>
        private async Task ReadFolderStructure(int mode, TreeNode node, string dest, string source, string storeName, bool? emptyFolders,
            Aspose.Email.Clients.Imap.ImapClient asposeClient, Chilkat.Imap chilkatImap, MailBee.ImapMail.Imap mailBeeImap, string subFolder, TreeNode sourceNode)
        {
            string strOutDir = string.IsNullOrEmpty(subFolder) ? dest : dest + "\\" + subFolder;
            string strName = source.Substring(source.LastIndexOf('\\') + 1);
            if (strName.LastIndexOf('.') > 0)
                strName = strName.Substring(0, strName.LastIndexOf('.'));
            string strSourceLog = null;
            if (mode == 23)
            {
                Directory.CreateDirectory(txtOutputFolder.Text + "\\LogFiles");
                strSourceLog = txtOutputFolder.Text + "\\LogFiles\\" + strName + ".log";
            }
            void WriteSourceLog(string strLine)
            {
                WriteLogMessage(strLine);
                if (strSourceLog != null)
                    File.AppendAllText(strSourceLog, strLine + Environment.NewLine);
            }

            Aspose.Email.Storage.Mbox.MboxStorageWriter mboxWriter = (Aspose.Email.Storage.Mbox.MboxStorageWriter)ObjStatusMbox;
            bool blOwnWriter = mode == 12 && mboxWriter == null;
            // The mbox file mirrors the source's relative path; the folder that holds it is made when missing.
            if (blOwnWriter)
            {
                Directory.CreateDirectory(strOutDir.Substring(0, strOutDir.LastIndexOf('\\')));
                mboxWriter = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(strOutDir, false);
            }
            else if (mode != 10 && mode != 12 && mode != (int)ImportType.UNIX_MAILBOX)
                Directory.CreateDirectory(strOutDir);

            int n = 0;
            Encoding latin1 = Encoding.GetEncoding(28591);
            using (FileStream stream = File.OpenRead(source))
            {
                MimeParser parser = new MimeParser(stream, MimeFormat.Mbox);
                while (!parser.IsEndOfStream)
                {
                    MimeMessage message = await parser.ParseMessageAsync();
                    string strFile = strOutDir + "\\" + strName + "-" + ++n;
                    try
                    {
                        // MimeKit keeps the mboxrd quoting, so one '>' comes off each body line of '>'s followed by "From ".
                        foreach (MimePart part in message.BodyParts.OfType<MimePart>())
                        {
                            string strContent = new StreamReader(part.Content.Stream, latin1).ReadToEnd();
                            part.Content = new MimeContent(new MemoryStream(latin1.GetBytes(Regex.Replace(strContent, "^>(>*From )", "$1", RegexOptions.Multiline))), part.Content.Encoding);
                        }
                        if (mode == 3 || mode == 4 || mode == 9 || mode == 23)
                            await message.WriteToAsync(strFile + ".eml");
                        else if (mode == 5 || mode == 6 || mode == 7 || mode == 8 || mode == 20)
                        {
                            File.WriteAllText(strFile + ".html", ToHtml(message));
                            if (mode == 5)
                                pdfVision.ConvertHtmlFileToPdfFile(strFile + ".html", strFile + ".pdf");
                            else if (mode == 8)
                                objWord.ConvertFile(strFile + ".html", strFile + ".doc", SautinSoft.UseOffice.Direction.HtmlToDoc);
                            else if (mode == 7)
                                objWord.ConvertFile(strFile + ".html", strFile + ".rtf", SautinSoft.UseOffice.Direction.HtmlToRtf);
                            else if (mode == 20)
                                uSp.ConvertFile(strFile + ".html", strFile + ".pdf", SautinSoft.UseOffice.Direction.HtmlToPdf);
                            if (mode != 6)
                                File.Delete(strFile + ".html");
                        }
                        else if (mode == 10)
                        {
                            Domino.NotesDocument document = ndBlankNsfDB.CreateDocument();
                            document.ReplaceItemValue("Form", "Memo");
                            document.ReplaceItemValue("From", message.From.ToString());
                            document.ReplaceItemValue("SendTo", message.To.ToString());
                            document.ReplaceItemValue("Subject", message.Subject);
                            document.ReplaceItemValue("PostedDate", message.Date.LocalDateTime);
                            document.ReplaceItemValue("Body", message.TextBody ?? message.HtmlBody);
                            document.PutInFolder(storeName);
                            document.Save(true, false);
                        }
                        else if (mode == 12)
                            mboxWriter.WriteMessage(message);
                        else if (mode == 22)
                        {
                            foreach (MimePart part in message.Attachments.OfType<MimePart>().Where(part => part.ContentType.MediaType == "image"))
                                using (FileStream image = File.Create(strFile + "-" + part.FileName))
                                    await part.Content.DecodeToAsync(image);
                        }
                        else
                        {
                            // The append-to-existing-mailbox option leaves dest empty: the mail goes to the inbox.
                            string strFolder = string.IsNullOrEmpty(subFolder) ? dest : dest + "/" + subFolder;
                            if (strFolder.Length == 0)
                                strFolder = Strings.StrInbox;
                            if (asposeClient != null)
                                asposeClient.AppendMessage(strFolder, message);
                            else if (chilkatImap != null)
                            {
                                if (!chilkatImap.AppendMime(strFolder, message.ToString()))
                                    throw new IOException("The message could not be appended to " + strFolder);
                            }
                            else
                                mailBeeImap.UploadMessage(message, strFolder);
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteSourceLog(source + ": item " + n + " (" + message.Subject + ") failed: " + ex.Message);
                        blnErrorOccurred = true;
                    }
                }
            }
            if (blOwnWriter)
                mboxWriter.Dispose();
            WriteSourceLog(sourceNode.Text + ": " + n + " items");
        }

        // A header block, then the HTML body, or the text body in <pre>.
        private static string ToHtml(MimeMessage message)
        {
            return "<html><head><meta charset=\"utf-8\"></head><body><p>From: " + WebUtility.HtmlEncode(message.From.ToString())
                + "<br>To: " + WebUtility.HtmlEncode(message.To.ToString()) + "<br>Date: " + message.Date.ToString("R")
                + "<br>Subject: " + WebUtility.HtmlEncode(message.Subject) + "</p>"
                + (message.HtmlBody ?? "<pre>" + WebUtility.HtmlEncode(message.TextBody) + "</pre>") + "</body></html>";
        }
    }
}
