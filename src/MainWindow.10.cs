/*
 * Two button handlers run a batch export over srcMboxFiles, awaiting ReadFolderStructure for one
 * mailbox at a time with a mode number (23 or 9), a target folder chosen per mailbox and the
 * matching srchItemDB entry. A mailbox that throws is logged and sets blnErrorOccurred, which
 * later brings up a second warning dialog, while the batch goes on. After the loop, the first
 * handler moves FilesList to ExportedData, merges the per-mailbox logs into one timestamped file
 * and deletes the LogFiles folder. The second handler instead packs the whole output folder into a
 * .tar.gz with Chilkat and deletes the folder once the archive is written. Both then close with
 * cAutoDownloaded_Close, show the final status and open the log file and an output folder in
 * Explorer.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

namespace PSTConverterWizard
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Being async void, this handler lets the UI message loop run while each mailbox is
        /// awaited, and nothing above it can observe a failure, so the outer try turns any stray
        /// exception into a message box.
        /// </summary>
        private async void btnBulkConvert_Click(object sender, EventArgs e)
        {
            // Reset here so the flag reflects only this run; only the per-mailbox catch below sets
            // it true.
            blnErrorOccurred = false;
            try
            {
                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        // Checked once per mailbox before its work starts, so a cancel takes
                        // effect only after the current ReadFolderStructure call returns; the
                        // moving, merging and reporting steps after the loop still run.
                        if (bCancelling.Equals(true)) { break; }
                        string sTempUserofMbox = string.Empty;
                        // Takes the text after the last backslash as the mailbox name, e.g.
                        // "C:\Src\Team\box1" gives "box1"; with no backslash the name stays empty.
                        int x = srcMboxFiles[i].ToString().LastIndexOf(@"\");
                        if (x != -1) { sTempUserofMbox = srcMboxFiles[i].ToString().Substring(x + 1); }
                        string sTargetFolder = string.Empty;
                        // Cleared on every pass so a sub-path left from the previous mailbox is
                        // not handed to the next call.
                        strSelectedFileSubFolder = string.Empty;
                        if (bSingleMailboxPerFolder || sTempUserofMbox.IndexOf(@"\", 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                int nSrcDirLenDBCheck = 0;
                                nSrcDirLenDBCheck = strSourceDirectory.Length;
                                string sTempPathDBCheck = srcMboxFiles[i].ToString();
                                // Relative path below the source directory, skipping the
                                // separator: source "C:\Src" (length 6) and file "C:\Src\A\box"
                                // give "A\box". Substring throws if the file path is not longer
                                // than the source directory plus one character.
                                strSelectedFileSubFolder = sTempPathDBCheck.Substring(nSrcDirLenDBCheck + 1);
                                sTargetFolder = txtOutputFolder.Text + @"\FilesList";
                            }
                            catch (Exception Exx001)
                            {
                                // A mailbox skipped here is neither logged nor counted in
                                // blnErrorOccurred.
                                continue;
                            }
                        }
                        else
                        {
                            // to export all mboxes
                            if (chkAllMboxesToOneFolder.Checked)
                            {
                                // All mailboxes share the FilesList folder, which is moved to
                                // ExportedData after the loop.
                                sTargetFolder = txtOutputFolder.Text + @"\FilesList";
                                if (!Directory.Exists(sTargetFolder))
                                {
                                    DirectoryInfo di = Directory.CreateDirectory(sTargetFolder);
                                }
                            }
                            else
                            // to export each mbox into diff folder
                            {
                                // One folder per mailbox, named after its last path segment, so
                                // mailboxes with the same file name in different source folders
                                // share one target folder.
                                sTargetFolder = txtOutputFolder.Text + @"\" + sTempUserofMbox;
                                if (!Directory.Exists(sTargetFolder))
                                {
                                    DirectoryInfo di = Directory.CreateDirectory(sTargetFolder);
                                }
                            }
                        }
                        // srchItemDB is indexed in step with srcMboxFiles, so both lists must hold
                        // the same number of entries in the same order. A mailbox that fails, an
                        // index out of range among them, is logged and the batch goes on.
                        await ReadFolderStructure(23, null, sTargetFolder, srcMboxFiles[i].ToString(), "", null,
                        null, null, null, strSelectedFileSubFolder, srchItemDB[i]);
                    }
                    catch (Exception ex)
                    {
                        // Logged and flagged rather than rethrown, so one failing mailbox does not
                        // stop the rest of the batch.
                        WriteLogMessage(srcMboxFiles[i] + " failed: " + ex.Message);
                        blnErrorOccurred = true;
                    }
                }
                // Move FilesList to Exported Data
                try
                {
                    SetFileOperationState(-3);
                    string strSourceT = txtOutputFolder.Text + @"\FilesList";
                    string _DestinationPathT = txtOutputFolder.Text + @"\" + "ExportedData";
                    // Runs even after a cancel or when FilesList was never created; any exception
                    // from the move is swallowed by the empty catch.
                    FMove(strSourceT, _DestinationPathT);
                    strSourceT = null;
                    _DestinationPathT = null;
                }
                catch (Exception MExx04)
                {
                }
                // The per-mailbox logs are deleted only once they are merged.
                bool bLogsMerged = false;
                try
                {
                    // Merge All Log Files into One Log File
                    DateTime dtNowIs = DateTime.Now;
                    // No colon in the time: Windows file names cannot hold one.
                    string sDateTimeIs = dtNowIs.ToString("dd.MM.yyyy-HH.mm");
                    // The timestamp uses day.month.year-hour.minute, so two runs within the same
                    // minute produce the same file name.
                    string sLogFileName = "_RALRABEX_" + @"MigrationLogFile_EXP_" + sDateTimeIs + @".log";
                    string sCombinedFilePath = txtOutputFolder.Text.ToString() + @"\" + sLogFileName;
                    // The combined file is written to the output folder root, outside LogFiles, so
                    // it survives the deletion of that folder below.
                    MergeLogFiles(txtOutputFolder.Text.ToString(), sCombinedFilePath);
                    bLogsMerged = true;
                    sDateTimeIs = null;
                    sLogFileName = null;
                    sCombinedFilePath = null;
                }
                catch (Exception MExx04)
                {
                    WriteLogMessage("Merging the log files failed: " + MExx04.Message);
                }
                try
                {
                    // Delete all Log files
                    string sFilesToDelete = txtOutputFolder.Text.ToString() + @"\" + "LogFiles";
                    SetFileOperationState(-2);
                    // Deletes LogFiles recursively; if the merge failed the folder is kept, and a
                    // delete failure is ignored.
                    if (bLogsMerged) Directory.Delete(sFilesToDelete, true);
                    sFilesToDelete = null;
                }
                catch (Exception Exx001)
                {
                }
                // Done Exporting
                string sFinalStatus;
                // The status text reflects only cancellation; failed mailboxes are reported by the
                // separate dialog below.
                if (bCancelling) { sFinalStatus = "Cancelled by user"; } else { sFinalStatus = "Done"; }
                sFinalStatus = sFinalStatus + @": Merged output files saved to: " + txtOutputFolder.Text.Trim();
                try
                {
                    string sTempLogTwo = "ExportData Finished. Merged output files saved to: " + txtOutputFolder.Text.Trim();
                    WriteLogMessage(sTempLogTwo);
                    if (bCancelling) WriteLogMessage(@"Merged e-mails are created in folder '\ExportedData'"); else WriteLogMessage(@"Merged e-mails are created in folder '\ExportedData'");
                }
                catch (Exception MExx098)
                {

                }
                // The output path is read before closing so Explorer can still be pointed at it
                // afterwards.
                string strSourceFolderIs = txtOutputFolder.Text;
                cAutoDownloaded_Close();
                DialogResult resultFinal = TopMostMessageBox.Show(sFinalStatus, sCaption);
                // Shown only when at least one mailbox threw during the loop.
                if (blnErrorOccurred)
                {
                    sFinalStatus = @"Some items didn't move to PST properly and are corrupted.  You should cancel and then attempt to repair manually using Outlook's inbox repair tool.  Consult Outlook's inbox repair documentation for more information.";
                    DialogResult dr = TopMostMessageBox.Show(sFinalStatus, sCaption);
                }
                string strSelectedFile = strLogFolderPath + @"\MigrationLogFile.Log";
                if (File.Exists(strSelectedFile))
                {
                    // explorer.exe opens the existing log file with its associated program; the
                    // path is quoted so spaces survive.
                    System.Diagnostics.Process strus = System.Diagnostics.Process.Start(@"explorer.exe", "\"" + strSelectedFile + "\"");
                }
                if (Directory.Exists(strSourceFolderIs))
                {
                    Process.Start("explorer.exe", "\"" + strSourceFolderIs + "\"");
                }
                sFinalStatus = null;
                strSelectedFile = null;
                strSourceFolderIs = null;
            }
            catch (Exception ExMain)
            {
                // Catches anything outside the inner try blocks, such as a failure while building
                // or showing the final messages, so it cannot escape the async void handler.
                MessageBox.Show(ExMain.Message);
            }
        }

        /// <summary>
        /// Same mailbox loop as above but with mode 9 and writing straight into the output folder
        /// or a per-mailbox subfolder, followed by archiving of the whole output folder.
        /// </summary>
        private async void btnBulkConvert2_Click(object sender, EventArgs e)
        {
            blnErrorOccurred = false;
            try
            {
                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        if (bCancelling.Equals(true)) { break; }
                        string sTempUserofMbox = string.Empty;
                        int x = srcMboxFiles[i].ToString().LastIndexOf(@"\");
                        if (x != -1) { sTempUserofMbox = srcMboxFiles[i].ToString().Substring(x + 1); }
                        // Default target is the output folder itself, kept when the
                        // single-mailbox-per-folder branch is taken.
                        string sTargetFolder = txtOutputFolder.Text;
                        strSelectedFileSubFolder = string.Empty;
                        if (bSingleMailboxPerFolder || sTempUserofMbox.IndexOf(@"\", 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                int nSrcDirLenDBCheck = 0;
                                nSrcDirLenDBCheck = strSourceDirectory.Length;
                                string sTempPathDBCheck = srcMboxFiles[i].ToString();
                                // Same relative-path rule as the first handler; a Substring
                                // failure skips the mailbox via continue without logging it.
                                strSelectedFileSubFolder = sTempPathDBCheck.Substring(nSrcDirLenDBCheck + 1);
                            }
                            catch (Exception Exx001)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            sTargetFolder = txtOutputFolder.Text + @"\" + sTempUserofMbox;
                            // CreateDirectory returns the existing folder when it is already
                            // there, so no Exists check is needed.
                            DirectoryInfo di = Directory.CreateDirectory(sTargetFolder);
                        }
                        await ReadFolderStructure(9, null, sTargetFolder, srcMboxFiles[i].ToString(), "", null,
                        null, null, null, strSelectedFileSubFolder, srchItemDB[i]);
                    }
                    catch (Exception ex)
                    {
                        // As above, a failing mailbox is logged and flagged while the loop
                        // continues with the next index.
                        WriteLogMessage(srcMboxFiles[i] + " failed: " + ex.Message);
                        blnErrorOccurred = true;
                    }
                }
                try
                {
                    // ----> Compress folder
                    string strSourceFolderIs123 = txtOutputFolder.Text;
                    SetFileOperationState(-1);
                    // Each Chilkat step runs only when the previous one returned true, so any
                    // failure leaves the output folder untouched and shows no message.
                    Chilkat.Tar tar = new Chilkat.Tar();
                    bool success = tar.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
                    if (success == true)
                    {
                        // Indicate that we'll be creating a .tar.gz.  The other alternative
                        // is TAR, specified by "tar".
                        tar.WriteFormat = "tarGz";
                        // Adds the whole output folder tree, including the per-mailbox subfolders,
                        // with the folder as the archive root.
                        success = tar.AddDirRoot(strSourceFolderIs123);
                        if (success == true)
                        {
                            // GZip compress the tar to produce the .tar.gz file.
                            success = tar.WriteTarGz(strTarGzFilePath);
                            if (success == true)
                            {
                                SetFileOperationState(-2);
                                // The source folder is removed only after WriteTarGz reports
                                // success, so the data survives a failed write.
                                Directory.Delete(strSourceFolderIs123, true);
                            }
                        }
                    }
                    strSourceFolderIs123 = null;
                    tar = null;
                }
                catch (Exception x1000) { }
                // Done Exporting
                string sFinalStatus;
                if (bCancelling) { sFinalStatus = "Cancelled by user"; } else { sFinalStatus = "Done"; }
                sFinalStatus = sFinalStatus + @": Merged output files saved to: " + txtOutputFolder.Text.Trim();
                string sParentFolderIs = txtOutputFolder.Text;
                // Parent of the output folder, e.g. "D:\Out\Run1" gives "D:\Out"; the final log
                // line and Explorer use it because the output folder itself may be deleted after
                // archiving.
                int nLastSlash = sParentFolderIs.LastIndexOf('\\');
                if (nLastSlash != -1)
                {
                    sParentFolderIs = sParentFolderIs.Substring(0, nLastSlash);
                }
                try
                {
                    string sTempLogTwo = "ExportData Finished. Merged output files saved to: " + sParentFolderIs;
                    WriteLogMessage(sTempLogTwo);
                    if (bCancelling) WriteLogMessage(@"Merged e-mails are created in folder '\ExportedData'"); else WriteLogMessage(@"Merged e-mails are created in folder '\ExportedData'");
                }
                catch (Exception MExx098)
                {

                }
                // Runs after the archive step whether or not it succeeded.
                cAutoDownloaded_Close();
                TopMostMessageBox.Show(sFinalStatus, sCaption);
                // Second dialog appears only when at least one mailbox threw during the loop.
                if (blnErrorOccurred)
                {
                    sFinalStatus = @"Some items didn't move to PST properly and are corrupted.  You should cancel and then attempt to repair manually using Outlook's inbox repair tool.  Consult Outlook's inbox repair documentation for more information.";
                    DialogResult dr = TopMostMessageBox.Show(sFinalStatus, sCaption);
                }
                string strSelectedFile = strLogFolderPath + @"\MigrationLogFile.Log";
                if (File.Exists(strSelectedFile))
                {
                    System.Diagnostics.Process strus = System.Diagnostics.Process.Start(@"explorer.exe", "\"" + strSelectedFile + "\"");
                }
                // Opens the parent folder, where the .tar.gz is expected if strTarGzFilePath
                // points there.
                if (Directory.Exists(sParentFolderIs))
                {
                    Process.Start("explorer.exe", "\"" + sParentFolderIs + "\"");
                }
                sFinalStatus = null;
                sParentFolderIs = null;
                strSelectedFile = null;
            }
            catch (Exception ExMain)
            {
                // Reports any exception escaping the inner blocks, since an async void handler has
                // no caller to receive it.
                MessageBox.Show(ExMain.Message);
            }
        }
    }
}
