/*
 * Two button handlers run the same batch over the paths in srcMboxFiles. Each awaits
 * ReadFolderStructure once per path, in list order, with mode 5 in btnPDF_Click and mode 6 in
 * btnPDF_Click1, passing srchItemDB[i] alongside. For each path the handler chooses either a
 * relative filter string or an output folder before that call. A failing path is logged and sets
 * blnErrorOccurred instead of stopping the batch. After the loop ends, or blnScanFlagV stops it,
 * closing lines are logged and shown, and the log file and target folder are opened if they exist.
 */
#region Namespace
using System;
using System.Diagnostics;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using System.Security.Principal;
#endregion

namespace PSTConverterWizard
{
    public partial class MainWindow : System.Windows.Forms.Form
    {

        /// <summary>
        /// This is async void, so the UI stays responsive while each ReadFolderStructure call is
        /// awaited. Items are still handled one at a time, because each await completes before the
        /// next iteration starts.
        /// </summary>
        private async void btnPDF_Click(object sender, EventArgs e)
        {
            // Cleared on every click so the error dialog after the loop reflects only this run.
            blnErrorOccurred = false;
            try
            {
                try
                {
                    // The converter object is built before the loop, and any failure while
                    // creating or configuring it is swallowed so the batch still runs.
                    this.pdfVision = new SautinSoft.PdfVision();
                    this.pdfVision.Serial = "11111111111";
                    this.pdfVision.PageStyle.PageSize.Auto();
                }
                catch { }
                // srchItemDB is indexed with the same i, so it needs at least as many entries as
                // srcMboxFiles. A shorter list throws inside the per-item try, and that item is
                // logged as failed.
                for (int i = 0; i < srcMboxFiles.Count; ++i)
                {
                    try
                    {
                        // The flag is read only at the top of each pass, so setting it skips all
                        // later paths without interrupting the call in progress. The same flag
                        // then picks the closing message.
                        if (blnScanFlagV)
                        {
                            break;
                        }
                        string strSourceExtension = string.Empty;
                        // strSourceExtension becomes the text after the last backslash, e.g.
                        // C:\Mail\Inbox gives Inbox. With no backslash it stays empty.
                        int length = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (length != -1)
                        {
                            strSourceExtension = srcMboxFiles[i].ToString().Substring(length + 1);
                        }
                        string strEnterTargetFolderNew = typeEnterTargetPathFolderBox.Text;
                        strFilterProfile = string.Empty;
                        // This branch runs when blnDistributeMessage is set or the last segment
                        // starts with the stored text, compared ignoring case. It keeps the typed
                        // target folder and passes a filter instead.
                        if (blnDistributeMessage || strSourceExtension.IndexOf(StringStore.Get(42534), 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Mailbox
                            try
                            {
                                int sourceLen = this.strSourceDirectory.Length;
                                string strDisplayMailBoxpath = srcMboxFiles[i].ToString();
                                // The filter is the path relative to strSourceDirectory with the
                                // separator skipped: source C:\Src (length 6) and item C:\Src\A\B
                                // give Substring(7), which is A\B.
                                strFilterProfile = strDisplayMailBoxpath.Substring(sourceLen + 1);
                            }
                            catch (Exception)
                            {
                                // A path shorter than strSourceDirectory makes Substring throw.
                                // The item is then skipped with no log entry, and blnErrorOccurred
                                // is not set.
                                continue;
                            }
                        }
                        else
                        {
                            // join if necessary
                            if (chkoutputfolderNew.Checked)
                            {
                                strEnterTargetFolderNew = typeEnterTargetPathFolderBox.Text;
                            }
                            else
                            {
                                // Otherwise each source gets its own subfolder named after its
                                // last path segment, created before ReadFolderStructure runs.
                                // CreateDirectory does nothing if the folder already exists.
                                strEnterTargetFolderNew = typeEnterTargetPathFolderBox.Text + StringStore.Get(3417) + strSourceExtension;
                                DirectoryInfo dirNew = Directory.CreateDirectory(strEnterTargetFolderNew);
                            }
                        }
                        // Any exception from one item is logged so the remaining items still
                        // run.
                        await ReadFolderStructure(5, null, strEnterTargetFolderNew, srcMboxFiles[i].ToString(), "", null, null, null, null, strFilterProfile, srchItemDB[i]);
                    }
                    catch (Exception ex)
                    {
                        // The log line names the failing source, and the loop moves on to the next
                        // index.
                        WriteLogMessage(srcMboxFiles[i] + " failed: " + ex.Message);
                        blnErrorOccurred = true;
                    }
                }
                string strConvertModeDesc;
                if (blnScanFlagV)
                {
                    strConvertModeDesc = StringStore.Get(42738);
                }
                else
                {
                    strConvertModeDesc = StringStore.Get(42777);
                }
                // The message uses the trimmed target path, while the folder opened at the end
                // uses the untrimmed text.
                strConvertModeDesc += StringStore.Get(42846) + typeEnterTargetPathFolderBox.Text.Trim();
                // Logging failures here are ignored so they cannot stop the dialogs and folder
                // opening below.
                try
                {
                    String strCmdLine = StringStore.Get(42913) + typeEnterTargetPathFolderBox.Text.Trim();
                    WriteLogMessage(strCmdLine);
                    if (blnScanFlagV)
                    {
                        WriteLogMessage(StringStore.Get(42952));
                    }
                    else
                    {
                        WriteLogMessage(StringStore.Get(43007));
                    }
                    strCmdLine = null;
                }
                catch { }

                // Read before ResetControls, so the folder opened at the end is the one the box
                // held for this run, whatever ResetControls changes.
                string strTargetFolder = typeEnterTargetPathFolderBox.Text;
                ResetControls();
                MainWindow.TopMostMessageBox.Show(strConvertModeDesc, this.strMessageBoxCaption);
                // The second dialog appears only after the first is closed, and only when
                // blnErrorOccurred is set, as the per-item catch does.
                if (this.blnErrorOccurred)
                {
                    strConvertModeDesc = StringStore.Get(43092);
                    DialogResult drDisplayErrorLog = MainWindow.TopMostMessageBox.Show(strConvertModeDesc, this.strMessageBoxCaption);
                }
                string strLogFile = this.strLogFolderPath + StringStore.Get(4046);
                if (File.Exists(strLogFile))
                {
                    // Each path is passed as the argument to the program named by
                    // StringStore.Get(43362), and only if it exists: the log file first, then the
                    // target folder.
                    Process prcConvert = Process.Start(StringStore.Get(43362), strLogFile);
                }
                if (Directory.Exists(strTargetFolder))
                {
                    Process prcConvert = Process.Start(StringStore.Get(43362), strTargetFolder);
                }
            }
            catch (Exception ex)
            {
                // Any exception outside the per-item handling ends the handler with only its
                // message shown. This includes exceptions from the dialogs or Process.Start.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as btnPDF_Click, with mode 6 and no converter object created. The lists, flags
        /// and target box are shared in the same way.
        /// </summary>
        private async void btnPDF_Click1(object sender, EventArgs e)
        {
            blnErrorOccurred = false;
            try
            {
                for (int i = 0; i < srcMboxFiles.Count; ++i)
                {
                    try
                    {
                        if (blnScanFlagV)
                        {
                            break;
                        }
                        string strSourceExtension = string.Empty;
                        int length = srcMboxFiles[i].ToString().LastIndexOf('\\');
                        if (length != -1)
                        {
                            strSourceExtension = srcMboxFiles[i].ToString().Substring(length + 1);
                        }
                        string strEnterTargetFolderNew = typeEnterTargetPathFolderBox.Text;
                        strFilterProfile = string.Empty;
                        if (blnDistributeMessage || strSourceExtension.IndexOf(StringStore.Get(42534), 0, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Mailbox
                            try
                            {
                                int sourceLen = this.strSourceDirectory.Length;
                                string strDisplayMailBoxpath = srcMboxFiles[i].ToString();
                                strFilterProfile = strDisplayMailBoxpath.Substring(sourceLen + 1);
                            }
                            catch (Exception)
                            {
                                // As in btnPDF_Click, a path outside strSourceDirectory is skipped
                                // silently.
                                continue;
                            }
                        }
                        else
                        {
                            // join if necessary
                            if (chkoutputfolderNew.Checked)
                            {
                                strEnterTargetFolderNew = typeEnterTargetPathFolderBox.Text;
                            }
                            else
                            {
                                strEnterTargetFolderNew = typeEnterTargetPathFolderBox.Text + StringStore.Get(3417) + strSourceExtension;
                                DirectoryInfo dirNew = Directory.CreateDirectory(strEnterTargetFolderNew);
                            }
                        }
                        // Mode 6 is the only argument that differs from the call in btnPDF_Click.
                        await ReadFolderStructure(6, null, strEnterTargetFolderNew, srcMboxFiles[i].ToString(), "", null, null, null, null, strFilterProfile, srchItemDB[i]);
                    }
                    catch (Exception ex)
                    {
                        WriteLogMessage(srcMboxFiles[i] + " failed: " + ex.Message);
                        blnErrorOccurred = true;
                    }
                }
                string strConvertModeDesc;
                if (blnScanFlagV)
                {
                    strConvertModeDesc = StringStore.Get(42738);
                }
                else
                {
                    strConvertModeDesc = StringStore.Get(42777);
                }
                strConvertModeDesc += StringStore.Get(42846) + typeEnterTargetPathFolderBox.Text.Trim();
                try
                {
                    String strCmdLine = StringStore.Get(42913) + typeEnterTargetPathFolderBox.Text.Trim();
                    WriteLogMessage(strCmdLine);
                    if (blnScanFlagV)
                    {
                        WriteLogMessage(StringStore.Get(42952));
                    }
                    else
                    {
                        WriteLogMessage(StringStore.Get(43007));
                    }
                    strCmdLine = null;
                }
                catch { }

                // Captured before ResetControls for the same reason as in btnPDF_Click.
                string strTargetFolder = typeEnterTargetPathFolderBox.Text;
                ResetControls();
                MainWindow.TopMostMessageBox.Show(strConvertModeDesc, this.strMessageBoxCaption);
                if (this.blnErrorOccurred)
                {
                    strConvertModeDesc = StringStore.Get(43092);
                    DialogResult drDisplayErrorLog = MainWindow.TopMostMessageBox.Show(strConvertModeDesc, this.strMessageBoxCaption);
                }
                string strLogFile = this.strLogFolderPath + StringStore.Get(4046);
                if (File.Exists(strLogFile))
                {
                    Process prcConvert = Process.Start(StringStore.Get(43362), strLogFile);
                }
                if (Directory.Exists(strTargetFolder))
                {
                    Process prcConvert = Process.Start(StringStore.Get(43362), strTargetFolder);
                }
            }
            catch (Exception ex)
            {
                // The dialog result is not read, and the handler ends once the message is closed.
                DialogResult   result= MessageBox.Show(ex.Message);
            }
        }
    }
}
