/*
 * Two menu click handlers on the MainWindow form export each entry of srcMboxFiles through
 * ReadFolderStructure into the folder named in txtDestFile. For each file, they either store a
 * path relative to strSourceDirectory in strNSFFile, or pick txtDestFile itself or a per-file
 * subfolder as the target. A failure on one file is logged with WriteLogMessage and sets
 * blnErrorOccurred, which is shared form state reset at the start of each handler. The first
 * handler starts a UseOffice Word engine in uSp before the loop and closes it afterwards; the
 * second never touches uSp. Both then show a summary, clear the form fields, and open the log file
 * and the destination folder in Explorer when they exist.
 */
using System;
using System.IO;
using System.Windows.Forms;
using SautinSoft;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Sets up the Word engine in uSp before any file is read, calls ReadFolderStructure with
        /// mode 20 for each source file, and closes the engine once the loop ends.
        /// </summary>
        private async void exportMsgToPDFToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Reset here so the log prompt at the end reflects only errors from this run.
            blnErrorOccurred = false;
            try
            {
                // Errors while creating the engine or setting its serial are swallowed, so the
                // handler goes on regardless of the outcome.
                try
                {
                    uSp = new UseOffice();
                    uSp.Serial = ZenreVia.GST.get("SerV");
                }
                catch { }
                try
                {
                    int nStatus = uSp.InitWord();
                    // Only status 4 ends the handler early, before any file is read; any other
                    // status goes on to the loop.
                    if (nStatus == 4)
                    {
                        string strMsg = ZenreVia.GST.get("MSOff");

                        TopMostMessageBox.Show(strMsg, strTitle);
                        return;
                    }
                }
                catch { }
                for (int j1 = 0; j1 < srcMboxFiles.Count; j1++)
                {
                    // Any failure on one file is logged so the remaining files are still
                    // processed.
                    try
                    {
                        // isPDF is checked at the top of every pass, so once it is true the
                        // remaining files are not processed.
                        if (isPDF)
                            break;

                        string strFName = string.Empty;
                        // Takes the text after the last backslash, e.g. C:\src\a\b.nsf gives
                        // b.nsf; with no backslash strFName stays empty.
                        int nPos = srcMboxFiles[j1].ToString().LastIndexOf('\\');
                        if (nPos != -1)
                        {
                            strFName = srcMboxFiles[j1].ToString().Substring(nPos + 1);
                        }
                        string srcMboxFile = txtDestFile.Text;
                        strNSFFile = string.Empty;
                        // Keeps the path relative to the source root, e.g. strSourceDirectory
                        // C:\src (length 6) and file C:\src\a\b.nsf give Substring(7) = a\b.nsf.
                        if (bFullHierarchy || strFName.IndexOf(ZenreVia.GST.get("ExMbox"), 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                int fNameStPos = strSourceDirectory.Length;
                                string subfolderPathOfOriginalFile = srcMboxFiles[j1].ToString();
                                strNSFFile = subfolderPathOfOriginalFile.Substring(fNameStPos + 1);
                            }
                            catch (Exception Ex)
                            {
                                // A file whose path is shorter than the source root is skipped
                                // here without a log entry.
                                continue;
                            }
                        }
                        else
                        {
                            // With the PDF format option checked, output goes straight into
                            // txtDestFile; otherwise a subfolder named after the file is created,
                            // e.g. D:\out\b.nsf.
                            if (rbtnPDFFormat.Checked)
                            {
                                srcMboxFile = txtDestFile.Text;
                            }
                            else
                            {
                                srcMboxFile = txtDestFile.Text + "\\" + strFName;
                                DirectoryInfo di = Directory.CreateDirectory(srcMboxFile);
                            }
                        }
                        // srchItemDB is indexed in step with srcMboxFiles, so it needs at least as
                        // many entries as there are source files.
                        await ReadFolderStructure(20, null, srcMboxFile, srcMboxFiles[j1].ToString(), string.Empty, null, null, null, null, strNSFFile, srchItemDB[j1]);
                    }
                    catch (Exception ex)
                    {
                        WriteLogMessage(srcMboxFiles[j1] + " failed: " + ex.Message);
                        blnErrorOccurred = true;
                    }
                }
                try
                {
                    // Closed once after all files, including when some of them failed; errors
                    // while closing are ignored.
                    uSp.CloseWord();
                }
                catch { }

                string strSuccessMsg;
                // isPDF selects which of two fetched strings opens the summary, and the trimmed
                // destination path is appended to it.
                if (isPDF)
                    strSuccessMsg = ZenreVia.GST.get("MSPDF");
                else
                    strSuccessMsg = ZenreVia.GST.get("MFPDF");

                strSuccessMsg = strSuccessMsg + ": " + txtDestFile.Text.Trim();
                // Logging is wrapped so that a failure here cannot stop the summary from being
                // shown.
                try
                {
                    string path = ZenreVia.GST.get("outPath") + txtDestFile.Text.Trim();
                    WriteLogMessage(path);
                    if (isPDF)
                        WriteLogMessage(ZenreVia.GST.get("PDFMd"));
                    else
                        WriteLogMessage(ZenreVia.GST.get("PDFFMd"));
                }
                catch { }

                // The destination is copied before ClearFields runs, and the Explorer launch at
                // the end uses this copy.
                string destFile = txtDestFile.Text;

                // Finally initialize the Destination file textbox to null
                ClearFields();

                DialogResult openOutPath = TopMostMessageBox.Show(strSuccessMsg, strTitle);
                // A second message follows the summary only when at least one file failed.
                if (blnErrorOccurred)
                {
                    strSuccessMsg = ZenreVia.GST.get("LogMsg");
                    DialogResult logPath = TopMostMessageBox.Show(strSuccessMsg, strTitle);
                }

                // The log file path is joined by plain concatenation, with no separator added.
                string strLogPath = strLogFolderPath + ZenreVia.GST.get("logfile");
                if (File.Exists(strLogPath))
                {
                    System.Diagnostics.Process.Start("explorer.exe", strLogPath);
                }
                // Explorer is opened only if the saved destination exists as a folder.
                if (Directory.Exists(destFile))
                    System.Diagnostics.Process.Start("explorer.exe", destFile);
            }
            catch (System.Exception Ex)
            {
                // Any error outside the per-file handling shows its message and skips the rest of
                // the summary steps.
                MessageBox.Show(Ex.Message);
            }
        }

        /// <summary>
        /// Follows the same flow as the handler above but starts no Word engine, and calls
        /// ReadFolderStructure with mode 4 for each file.
        /// </summary>
        private async void exportNsfToPDFForIndexedItemsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Reset so only failures from this run trigger the log prompt.
            blnErrorOccurred = false;
            try
            {
                for (int j1 = 0; j1 < srcMboxFiles.Count; j1++)
                {
                    try
                    {
                        // Once isPDF is true, the loop ends before the next file is read.
                        if (isPDF)
                            break;
                        string strFName = string.Empty;
                        int nPos = srcMboxFiles[j1].ToString().LastIndexOf('\\');
                        if (nPos != -1)
                        {
                            strFName = srcMboxFiles[j1].ToString().Substring(nPos + 1);
                        }
                        string srcMboxFile = txtDestFile.Text;
                        strNSFFile = string.Empty;
                        // Same rule as above: a full hierarchy or a name beginning with the
                        // fetched prefix keeps the relative path in strNSFFile.
                        if (bFullHierarchy || strFName.IndexOf(ZenreVia.GST.get("ExMbox"), 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                int fNameStPos = strSourceDirectory.Length;
                                string subfolderPathOfOriginalFile = srcMboxFiles[j1].ToString();
                                strNSFFile = subfolderPathOfOriginalFile.Substring(fNameStPos + 1);
                            }
                            catch { continue; }
                        }
                        else
                        {
                            if (rbtnPDFFormat.Checked)
                            {
                                srcMboxFile = txtDestFile.Text;
                            }
                            else
                            {
                                srcMboxFile = txtDestFile.Text + "\\" + strFName;
                                DirectoryInfo di = Directory.CreateDirectory(srcMboxFile);
                            }
                        }
                        string strMBoxFile = srcMboxFile + "\\" + strFName + ZenreVia.GST.get("destEML");
                        // With the office engine never started here, a failure inside this read is
                        // logged per file and the loop moves to the next one.
                        await ReadFolderStructure(4, null, srcMboxFile, srcMboxFiles[j1].ToString(), string.Empty, null, null, null, null, strNSFFile, srchItemDB[j1]);
                    }
                    catch (Exception ex)
                    {
                        // The file path and the exception message are logged, and the flag set
                        // here controls the extra prompt at the end.
                        WriteLogMessage(srcMboxFiles[j1] + " failed: " + ex.Message);
                        blnErrorOccurred = true;
                    }
                }
                string strSuccessMsg;
                if (isPDF)
                    strSuccessMsg = ZenreVia.GST.get("MSPDF");
                else
                    strSuccessMsg = ZenreVia.GST.get("MFPDF");

                strSuccessMsg = strSuccessMsg + ": " + txtDestFile.Text.Trim();
                try
                {
                    string path = ZenreVia.GST.get("outPath") + txtDestFile.Text.Trim();
                    WriteLogMessage(path);
                    if (isPDF)
                        WriteLogMessage(ZenreVia.GST.get("PDFMd"));
                    else
                        WriteLogMessage(ZenreVia.GST.get("PDFFMd"));
                }
                catch { }

                // Saved before ClearFields, and used later for the Explorer launch.
                string destFile = txtDestFile.Text;

                ClearFields();

                TopMostMessageBox.Show(strSuccessMsg, strTitle);

                // The log prompt is shown only when blnErrorOccurred was set during the loop.
                if (blnErrorOccurred)
                {
                    DialogResult logPath = TopMostMessageBox.Show(ZenreVia.GST.get("LogMsg"), strTitle);
                }

                string strLogPath = strLogFolderPath + ZenreVia.GST.get("logfile");

                if (File.Exists(strLogPath))
                {
                    System.Diagnostics.Process.Start("explorer.exe", strLogPath);
                }


                // Explorer opens the destination only if that folder exists.
                if (Directory.Exists(destFile))
                    System.Diagnostics.Process.Start("explorer.exe", destFile);
            }
            catch (System.Exception Ex)
            {
                // Errors outside the per-file handling end the handler with a plain message box.
                MessageBox.Show(Ex.Message);
            }
        }
    }
}
