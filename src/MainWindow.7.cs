/*
 * Runs a batch conversion over the mailbox files in srcMboxFiles from either of two near-identical
 * handlers, which differ only in the first argument given to ReadFolderStructure (8 or 7) and one
 * local's name. Each handler sets up a UseOffice object and then walks srcMboxFiles in order. For
 * each file it picks an output directory and a relative folder name, then awaits
 * ReadFolderStructure with the srchItemDB entry at the same index. Shared fields carry state:
 * bIsHookExists ends the loop and selects the stop message, blnErrorOccurred records per-file
 * failures, and strFolderName is reset for every file before being passed in. After the loop the
 * Office object is closed, the outcome is logged and shown, and the log file and output folder are
 * opened in Explorer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace PSTConverterWizard
{
    public partial class MainWindow
    {
        /// <summary>
        /// As async void, this handler cannot be awaited and its exceptions cannot be observed by a
        /// caller; anything not caught per file lands in the outer catch, which only shows the
        /// message text.
        /// </summary>
        private async void FinishBtn_clk()
        {
            // Cleared at the start of every run so that the follow-up notice at the end reflects
            // only failures from this run's files.
            blnErrorOccurred = false;
            try
            {
                // Values from getGlobalSetting are stored as Base64 and decoded to ASCII before
                // use, a pattern repeated throughout. If construction or decoding throws, the
                // empty catch leaves objWord holding its previous value, and the InitWord block
                // below runs against that value.
                try
                {
                    objWord = new SautinSoft.UseOffice();
                    objWord.Serial = Encoding.ASCII.GetString(Convert.FromBase64String(Convert.ToString(objMigAppDB.getGlobalSetting(15054))));
                }
                catch { }
                try
                {
                    // A status of 4 ends the run before any file is touched: the text from setting
                    // 15044 is shown and the method returns, skipping CloseWord and every
                    // completion step. An exception from InitWord is ignored, and the loop still
                    // runs.
                    int messageStatus = objWord.InitWord();

                    if (messageStatus == 4)
                    {
                        string message = Encoding.ASCII.GetString(Convert.FromBase64String(Convert.ToString(objMigAppDB.getGlobalSetting(15044))));
                        TopMostMessageBox.Show(message, strMessageBoxCaption);
                        return;
                    }
                }
                catch { }

                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        // Checked once per file, so a stop takes effect between files: the current
                        // file finishes, later ones are skipped, and the completion text below
                        // switches to the stopped variant.
                        if (bIsHookExists == true)
                        {
                            break;
                        }
                        string strName = string.Empty;
                        // strName is whatever follows the last backslash; for example,
                        // C:\src\a\box.mbox gives box.mbox. With no backslash it stays empty.
                        int iIndex = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (iIndex != -1)
                        {
                            strName = srcMboxFiles[i].ToString().Substring((iIndex + 1));
                        }
                        string strTmpDir = ImportFilePathTxt.Text;
                        strFolderName = string.Empty;
                        // Taken when the checkbox flag is set or the file name begins,
                        // case-insensitively, with the text from setting 7. Output then stays at
                        // the root of ImportFilePathTxt.Text, and strFolderName carries the
                        // source-relative path instead of a new subfolder being made.
                        if (bEnableChkBox == true || strName.IndexOf(Encoding.ASCII.GetString(Convert.FromBase64String(Convert.ToString(objMigAppDB.getGlobalSetting(7)))), 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                int src_replace_content = strSourceDirectory.Length;
                                string folder_name = srcMboxFiles[i].ToString();

                                // Cuts off the source root plus one separator character. With
                                // strSourceDirectory C:\src (length 6) and file C:\src\a\box.mbox,
                                // Substring(7) gives a\box.mbox. A path shorter than that makes
                                // Substring throw, and the catch skips the file with no log entry
                                // and without setting blnErrorOccurred.
                                strFolderName = folder_name.Substring((src_replace_content + 1));
                                folder_name = null;
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            // When chkSubDir is checked, the file goes straight into the output
                            // root. Otherwise it gets its own folder named after it: D:\out with
                            // box.mbox gives D:\out\box.mbox. CreateDirectory succeeds if that
                            // folder already exists, and a failure there is logged by the per-file
                            // catch.
                            if (chkSubDir.Checked == true)
                            {
                                strTmpDir = ImportFilePathTxt.Text;
                            }
                            else
                            {
                                strTmpDir = ImportFilePathTxt.Text + "\\" + strName;
                                DirectoryInfo dirInfo = Directory.CreateDirectory(strTmpDir);
                                dirInfo = null;
                            }
                        }
                        // srchItemDB is indexed in step with srcMboxFiles, so both lists must hold
                        // the same files in the same order. Any exception from this file is
                        // logged by the catch below, and the loop moves on to the next mailbox.
                        await ReadFolderStructure(8, null, strTmpDir, srcMboxFiles[i].ToString(), "", null, null, null, null, strFolderName, srchItemDB[i]);
                        strName = null;
                        strTmpDir = null;
                    }
                    catch (Exception ex)
                    {
                        // Records the file path and error text; the loop then continues with the
                        // next index.
                        WriteLogMessage(srcMboxFiles[i] + " failed: " + ex.Message);
                        blnErrorOccurred = true;
                    }
                }
                try
                {
                    // Closes the Office session once per batch, after the loop ends or is stopped;
                    // a failure here is ignored so the completion steps still run.
                    objWord.CloseWord();
                }
                catch { }
                string strMigCompletionMessage = string.Empty;
                // The message starts with setting 15053 when the loop was stopped and setting
                // 15183 otherwise; setting 15066 and the trimmed output path are appended in both
                // cases.
                if (bIsHookExists == true)
                {
                    strMigCompletionMessage = Encoding.ASCII.GetString(Convert.FromBase64String(Convert.ToString(objMigAppDB.getGlobalSetting(15053))));
                }
                else
                {
                    strMigCompletionMessage = Encoding.ASCII.GetString(Convert.FromBase64String(Convert.ToString(objMigAppDB.getGlobalSetting(15183))));
                }

                strMigCompletionMessage = strMigCompletionMessage + Encoding.ASCII.GetString(Convert.FromBase64String(Convert.ToString(objMigAppDB.getGlobalSetting(15066)))) + ImportFilePathTxt.Text.Trim();
                try
                {
                    // Kept in its own try so that a failed decode or log write does not block the
                    // message boxes and Explorer windows below.
                    var strOpenLogsFolderMsg = Encoding.ASCII.GetString(Convert.FromBase64String(Convert.ToString(objMigAppDB.getGlobalSetting(15067)))) + ImportFilePathTxt.Text.Trim();
                    WriteLogMessage(strOpenLogsFolderMsg);
                    if (bIsHookExists == true)
                    {
                        WriteLogMessage("Migration was stopped by the user.");
                    }
                    else
                    {
                        WriteLogMessage("Migration completed successfully.");
                    }
                    strOpenLogsFolderMsg = null;
                }
                catch { }
                // The output path is saved before the checkboxes are cleared and the modal boxes
                // shown, and this saved value is what Explorer opens below.
                string strFolderPath = ImportFilePathTxt.Text;
                UnmarkAllCheckBox();
                DialogResult dlgResult = TopMostMessageBox.Show(strMigCompletionMessage, strMessageBoxCaption);

                // Shown only when at least one file threw inside the loop; files skipped by the
                // Substring catch do not count.
                if (blnErrorOccurred == true)
                {
                    strMigCompletionMessage = "Please check the converted files in the output folder.";
                    dlgResult = TopMostMessageBox.Show(strMigCompletionMessage, strMessageBoxCaption);
                }
                // The completed-job log is looked up under strLogFolderPath, not the output
                // folder, using the file name held by objMigAppDB.
                string strFileName = strLogFolderPath + "\\" + objMigAppDB.CompletedJobLogFileName;
                if (File.Exists(strFileName))
                {
                    // Each path is wrapped in quotes so that a path with spaces reaches Explorer
                    // as one argument; a missing target is skipped without notice.
                    Process prss = Process.Start("explorer.exe", "\"" + strFileName + "\"");
                }
                if (Directory.Exists(strFolderPath))
                {
                    Process pros = Process.Start("explorer.exe", "\"" + strFolderPath + "\"");
                }
                strMigCompletionMessage = null;
                strFolderPath = null;
                strFileName = null;
            }
            catch (Exception exMain)
            {
                // Catches failures outside the per-file handling, such as in the completion steps;
                // everything after the failing step is skipped and only the bare message is shown.
                System.Windows.Forms.MessageBox.Show(exMain.Message);
            }
        }

        /// <summary>
        /// Runs the same steps as FinishBtn_clk in the same order, except that ReadFolderStructure
        /// receives 7 instead of 8; the two bodies share no code, so an edit to one does not reach
        /// the other.
        /// </summary>
        private async void performEventHandler()
        {
            blnErrorOccurred = false;
            try
            {
                try
                {
                    objWord = new SautinSoft.UseOffice();
                    objWord.Serial = Encoding.ASCII.GetString(Convert.FromBase64String(Convert.ToString(objMigAppDB.getGlobalSetting(15054))));
                }
                catch { }
                try
                {
                    int messageStatus = objWord.InitWord();

                    // Same early exit: a status of 4 shows the text from setting 15044 and returns
                    // before the loop without calling CloseWord.
                    if (messageStatus == 4)
                    {
                        string message = Encoding.ASCII.GetString(Convert.FromBase64String(Convert.ToString(objMigAppDB.getGlobalSetting(15044))));
                        DialogResult result = TopMostMessageBox.Show(message, strMessageBoxCaption);
                        return;
                    }
                }
                catch { }

                for (int i = 0; i < srcMboxFiles.Count; i++)
                {
                    try
                    {
                        // Same between-file stop check as in FinishBtn_clk.
                        if (bIsHookExists == true)
                        {
                            break;
                        }
                        string strName = string.Empty;
                        int iIndex = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (iIndex != -1)
                        {
                            strName = srcMboxFiles[i].ToString().Substring((iIndex + 1));
                        }
                        string strTmpDir = ImportFilePathTxt.Text;
                        strFolderName = string.Empty;
                        if (bEnableChkBox == true || strName.IndexOf(Encoding.ASCII.GetString(Convert.FromBase64String(Convert.ToString(objMigAppDB.getGlobalSetting(7)))), 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                int src_replace_content = strSourceDirectory.Length;
                                string folder_name = srcMboxFiles[i].ToString();
                                // Same relative-path rule: the length of strSourceDirectory plus
                                // one separator is removed, and a path too short for that skips
                                // the file without logging it.
                                strFolderName = folder_name.Substring((src_replace_content + 1));
                                folder_name = null;
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (chkSubDir.Checked == true)
                            {
                                strTmpDir = ImportFilePathTxt.Text;
                            }
                            else
                            {
                                strTmpDir = ImportFilePathTxt.Text + "\\" + strName;
                                DirectoryInfo dirInfo = Directory.CreateDirectory(strTmpDir);
                                dirInfo = null;
                            }
                        }
                        // First argument 7 here; every other argument, including srchItemDB[i]
                        // taken at the file's index, matches the other handler.
                        await ReadFolderStructure(7, null, strTmpDir, srcMboxFiles[i].ToString(), "", null, null, null, null, strFolderName, srchItemDB[i]);
                        strName = null;
                        strTmpDir = null;
                    }
                    catch (Exception ex)
                    {
                        WriteLogMessage(srcMboxFiles[i] + " failed: " + ex.Message);
                        blnErrorOccurred = true;
                    }
                }
                try
                {
                    objWord.CloseWord();
                }
                catch { }
                string strMigCompletionMessage = string.Empty;
                if (bIsHookExists == true)
                {
                    strMigCompletionMessage = Encoding.ASCII.GetString(Convert.FromBase64String(Convert.ToString(objMigAppDB.getGlobalSetting(15053))));
                }
                else
                {
                    strMigCompletionMessage = Encoding.ASCII.GetString(Convert.FromBase64String(Convert.ToString(objMigAppDB.getGlobalSetting(15183))));
                }
                strMigCompletionMessage = strMigCompletionMessage + Encoding.ASCII.GetString(Convert.FromBase64String(Convert.ToString(objMigAppDB.getGlobalSetting(15066)))) + ImportFilePathTxt.Text.Trim();
                try
                {
                    var strOpenLogsFolderMsg = Encoding.ASCII.GetString(Convert.FromBase64String(Convert.ToString(objMigAppDB.getGlobalSetting(15067)))) + ImportFilePathTxt.Text.Trim();
                    WriteLogMessage(strOpenLogsFolderMsg);
                    if (bIsHookExists == true)
                    {
                        WriteLogMessage("Migration was stopped by the user.");
                    }
                    else
                    {
                        WriteLogMessage("Migration completed successfully.");
                    }
                    strOpenLogsFolderMsg = null;
                }
                catch { }
                string strFolderPath = ImportFilePathTxt.Text;
                UnmarkAllCheckBox();
                DialogResult dlgResult = TopMostMessageBox.Show(strMigCompletionMessage, strMessageBoxCaption);
                // As in FinishBtn_clk, only exceptions caught per file trigger this second notice.
                if (blnErrorOccurred == true)
                {
                    strMigCompletionMessage = "Please check the converted files in the output folder.";
                    dlgResult = TopMostMessageBox.Show(strMigCompletionMessage, strMessageBoxCaption);
                }
                string strCompletedLogFilePath = strLogFolderPath + "\\" + objMigAppDB.CompletedJobLogFileName;
                // Opened only if the completed-job log exists under strLogFolderPath; the output
                // folder check that follows is independent of this one.
                if (File.Exists(strCompletedLogFilePath))
                {
                    Process prss = Process.Start("explorer.exe", "\"" + strCompletedLogFilePath + "\"");
                }
                if (Directory.Exists(strFolderPath))
                {
                    Process pros = Process.Start("explorer.exe", "\"" + strFolderPath + "\"");
                }
                strMigCompletionMessage = null;
                strFolderPath = null;
                strCompletedLogFilePath = null;
            }
            catch (Exception exMain)
            {
                System.Windows.Forms.MessageBox.Show(exMain.Message);
            }
        }
    }
}
