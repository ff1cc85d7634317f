/*
 * Handles the button that exports the selected PST/OST files to Notes databases. It opens a Notes
 * session, reads the client version to pick a mail template file, and then works through
 * srcMboxFiles in order. For each file it creates a new NSF from that template, sets ndBlankNsfDB
 * just before the awaited ReadFolderStructure call and clears it afterwards. Failures are logged
 * per file and raise blnErrorOccurred. After the loop it writes status lines, shows a summary and
 * then an error notice if needed, and opens the output folders in Explorer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Domino;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        private async void btnRunExportToNSF_Click(object sender, EventArgs e)
        {
            // Reset so that only failures from this run decide the extra error dialog and the
            // status line.
            blnErrorOccurred = false;
            try
            {
                string origLblCnvtMsg = string.Empty;
                string strV = string.Empty;
                string dv = string.Empty;

                try
                {
                    string sNotesVersion;
                    UpdateProgressBar(-1);
                    sNotesSession = new NotesSessionClass();
                    // The session must be initialized before NotesVersion or GetDatabase is used.
                    sNotesSession.Initialize("");
                    sNotesVersion = sNotesSession.NotesVersion;
                    sNotesVersion = sNotesVersion.Replace("Release ", "");
                    // Keeps the first three characters, for example "9.0.1 FP10" gives "9.0". A
                    // shorter version string throws here and ends in the catch below.
                    dv = sNotesVersion.Substring(0, 3);
                    if (dv.Length > 0)
                    {
                        // Dropping a ".0" and then the dots turns "9.0" into "9", "8.5" into "85"
                        // and "10." into "10", so the template name below is
                        // "FENSALIXMailTemplate90.ntf", "FENSALIXMailTemplate850.ntf" or
                        // "FENSALIXMailTemplate100.ntf".
                        dv = dv.Replace(".0", "");
                        dv = dv.Replace(".", "");
                    }
                    sNotesVersion = null;
                }
                catch
                {
                    // Any failure in session setup or version parsing resets the controls and
                    // returns before any file is touched.
                    strV = "Unable to connect to Domino client. Please make sure IBM Domino client is installed correctly.";
                    DialogResult drexpmsg = TopMostMessageBox.Show(strV, StrBoxHeaderText, MessageBoxButtons.OK);
                    ResetControlsToDefault();
                    return;

                }

                // srcMboxFiles and srchItemDB are read with the same index, so srchItemDB needs at
                // least as many entries.
                for (int iIterator = 0; iIterator < srcMboxFiles.Count; iIterator++)
                {
                    try
                    {
                        // Checked before each file, so once bTotalMessages is true no later file
                        // is exported.
                        if (bTotalMessages == true)
                            break;

                        string strSrcFileName = string.Empty;
                        // Takes the part after the last backslash, so "C:\\pst\\a.pst" gives
                        // "a.pst" and later "a.pst.nsf". With no backslash the name stays empty.
                        int indexOfSlash = srcMboxFiles[iIterator].ToString().LastIndexOf('\\');
                        if (indexOfSlash != -1)
                        {
                            strSrcFileName = srcMboxFiles[iIterator].ToString().Substring(indexOfSlash + 1);
                        }

                        try
                        {
                            NotesDatabase dbNewDB;
                            string sDBTemplate;
                            string sDBNewPath;

                            ndBlankNsfDB = null;
                            ndIdxReplDB = null;
                            dbNewDB = null;


                            sDBTemplate = txtSelectedTargetFolder.Text;
                            strToNSFSubDirectory = string.Empty;
                            // IndexOf equal to 0 means the name begins with
                            // "ImportOutlookFilesLog.txt", ignoring case.
                            if (gbAddSrcPathToDest || strSrcFileName.IndexOf("ImportOutlookFilesLog.txt", 0, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                try
                                {
                                    int sourceDirLength = strSourceDirectory.Length;
                                    string byTradingPartnerDirectory = srcMboxFiles[iIterator].ToString();

                                    //Folder Filter from subdirectory
                                    strToNSFSubDirectory = byTradingPartnerDirectory.Substring(sourceDirLength + 1);

                                    indexOfSlash = strSourceDirectory.LastIndexOf('\\');
                                    if (indexOfSlash != -1)
                                    {
                                        // In this branch the database is named after the last
                                        // segment of the source directory, so "C:\\in" gives
                                        // "in.nsf", not the file's name.
                                        strSrcFileName = strSourceDirectory.Substring(indexOfSlash + 1);
                                    }
                                    // The status log sits in a folder named like the database,
                                    // inside the target folder.
                                    strConvertStatusFile = txtSelectedTargetFolder.Text + "\\" + strSrcFileName + "\\ConvertStatusLog.txt";
                                    sDBNewPath = txtSelectedTargetFolder.Text + "\\" + strSrcFileName + ".nsf";
                                    sDBTemplate = "FENSALIXMailTemplate" + dv + "0.ntf";

                                    dbNewDB = sNotesSession.GetDatabase("", sDBTemplate, true);
                                    ndBlankNsfDB = dbNewDB.CreateFromTemplate("", sDBNewPath, true, 0);
                                    // Gives the "all" ACL entry reader access to the new database.
                                    ndBlankNsfDB.GrantAccess("all", ACLLEVEL.ACLLEVEL_READER);

                                    byTradingPartnerDirectory = null;


                                    sDBNewPath = null;
                                    sDBTemplate = null;
                                }
                                catch (Exception ex)
                                {
                                    // A failure here skips only this file, and is logged and
                                    // reported after the summary.
                                    WriteLogMessage(srcMboxFiles[iIterator] + " failed: " + ex.Message);
                                    blnErrorOccurred = true;
                                    continue;
                                }
                            }
                            else
                            {
                                // Here the database and status folder are named after the file
                                // itself, and strToNSFSubDirectory stays empty.
                                strConvertStatusFile = txtSelectedTargetFolder.Text + "\\" + strSrcFileName + "\\ConvertStatusLog.txt";
                                sDBNewPath = txtSelectedTargetFolder.Text + "\\" + strSrcFileName + ".nsf";
                                sDBTemplate = "FENSALIXMailTemplate" + dv + "0.ntf";
                                dbNewDB = sNotesSession.GetDatabase("", sDBTemplate, true);
                                ndBlankNsfDB = dbNewDB.CreateFromTemplate("", sDBNewPath, true, 0);
                                ndBlankNsfDB.GrantAccess("all", ACLLEVEL.ACLLEVEL_READER);
                                sDBNewPath = null;
                                sDBTemplate = null;
                            }

                            // Awaited, so the next file is not started until this one has been
                            // read. The last argument is the srchItemDB entry at the same index as
                            // the file.
                            await ReadFolderStructure(10, null, "", srcMboxFiles[iIterator].ToString(), strSrcFileName, null, null, null, null, strToNSFSubDirectory, srchItemDB[iIterator]);

                            // Per-file references are cleared so the next iteration starts with
                            // none set.
                            ndBlankNsfDB = null;
                            ndIdxReplDB = null;
                            dbNewDB = null;  //Release the Lotus Notes Database
                            dbNewDB = null;

                            sDBTemplate = null;
                        }
                        catch (Exception ex)
                        {
                            // The dialog is modal, so each failing file stops the loop until the
                            // user closes it.
                            string strExportError = "Something went wrong while exporting last mail item. Please try again with different file.";
                            DialogResult drexperr = TopMostMessageBox.Show(strExportError, StrBoxHeaderText, MessageBoxButtons.OK);
                            // The failed file is logged and reported after the summary, and the
                            // loop goes on with the later files.
                            WriteLogMessage(srcMboxFiles[iIterator] + " failed: " + ex.Message);
                            blnErrorOccurred = true;
                            continue;
                        }

                        strSrcFileName = null;
                    }
                    catch
                    {

                    }
                }

                // Drops the session reference once every file has been handled.
                try { sNotesSession = null; }
                catch { }

                // Success Message
                string sSuccessMsg;
                // The summary depends only on bTotalMessages. Errors are reported by a separate
                // dialog after it.
                if (bTotalMessages == true)
                    sSuccessMsg = "No mail was found in PST / OST file(s)";
                else
                    sSuccessMsg = "Messages were exported successfully.";

                string strNSFLocation = txtSelectedTargetFolder.Text.Trim();
                sSuccessMsg = sSuccessMsg + "\r\n\r\nLocation of NSF file(s): " + strNSFLocation;
                try
                {
                    string strStatusLine = "Location of NSF file(s): " + txtSelectedTargetFolder.Text.Trim();
                    // Any failure while writing status lines is ignored, so the dialogs below
                    // still appear.
                    WriteConvertStatus(strStatusLine);
                    // Three outcomes: no mail writes an empty line, failures write the log notice,
                    // and otherwise a success line is written.
                    if (bTotalMessages == true)
                        WriteConvertStatus("");
                    else if (blnErrorOccurred == true)
                        WriteConvertStatus("Some items could not be exported. Please check the log file for details.");
                    else
                        WriteConvertStatus("Messages were exported successfully.");

                    strStatusLine = null;
                }
                catch
                {
                    /* Don't care */
                }

                // The target path is read before ResetControlsToDefault runs and is used below for
                // Explorer.
                string strDestination = txtSelectedTargetFolder.Text;
                ResetControlsToDefault();
                DialogResult dsuccmsg = TopMostMessageBox.Show(sSuccessMsg, StrBoxHeaderText);
                // Shown after the summary, so a run with failures shows two dialogs in a row.
                if (blnErrorOccurred == true)
                {
                    sSuccessMsg = "Some items could not be exported. Please check the log file for details.";
                    TopMostMessageBox.Show(sSuccessMsg, StrBoxHeaderText);
                }

                // The EMLsExported folder under strExportRootPath is opened as well, next to the
                // NSF target folder.
                string strNSFPath = string.Concat(strExportRootPath, "\\EMLsExported");

                // The exported folder is opened in explorer only if it exists.
                if (Directory.Exists(strNSFPath))
                {
                    Process.Start("explorer.exe", strNSFPath);
                }
                // Both folders can open, each in its own Explorer window.
                if (Directory.Exists(strDestination))
                {
                    Process.Start("explorer.exe", strDestination);
                }

                sSuccessMsg = null;
                strNSFLocation = null;
                strDestination = null;
                strNSFPath = null;
                origLblCnvtMsg = null;
                strV = null;
                dv = null;
            }
            catch (Exception exShowError)
            {
                // Any error not caught earlier shows only its raw message, then the controls are
                // reset.
                DialogResult dr = MessageBox.Show(exShowError.Message);
                ResetControlsToDefault();
            }
        }
    }
}
