using System;
using System.IO;
using System.Windows.Forms;

namespace PSTConverterWizard
{
	public partial class MainWindow : Form
	{
        /// <summary>
        /// onClick for Migrate button. Exports every source file to the target location,
        /// writes the scan log, reports the result and opens the exported data. While an IMAP
        /// migration runs, the button reads "Stop Migration" and asks that migration to stop.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnMigrate_Click(object sender, EventArgs e)
		{
			if (btnMigrate.Text == Strings.strKillMigration)
			{
				isAllMailMigration = true;
				return;
			}
			blnErrorOccurred = false;
			try
			{
				// Files are processed in list order, and srchItemDB[i] is read alongside
				// srcMboxFiles[i], so both lists must hold at least Count entries in matching
				// order.
				for (int i = 0; i < srcMboxFiles.Count; i++)
				{
					try
					{
						// bISLiveMode is tested before each file, so the stop flag ends the loop
						// only between files. The one being read finishes first.
						if (bISLiveMode)
							break;

						//Create/Configure/Prepare structure for exporting the data.
						string strMBoxFileName = string.Empty;
						int last3 = srcMboxFiles[i].ToString().LastIndexOf('\\');
						// With no backslash in the path, the file name stays empty. The name
						// prefix test below then fails, unless bISMboxMode is set.
						if (last3 != -1)
						{
							strMBoxFileName = srcMboxFiles[i].ToString().Substring(last3 + 1);
							strCurrentMboxFileName = strMBoxFileName;
						}

						string strTargetDirectoryPath = textLocation.Text; // This will be target directory name
						strPSTMailBoxName = string.Empty;

						if (bISMboxMode || strMBoxFileName.IndexOf(StringStore.Get(42534), 0, StringComparison.OrdinalIgnoreCase) == 0)
						{
                            try
                            {
                                // The mailbox name is the source path minus the source folder and
                                // its separator. With a source folder of C:\in and a file at
                                // C:\in\a\b, the name is a\b. A path shorter than the folder plus
                                // one character makes Substring throw, and that file is skipped.
                                int srcDirLen = strSourceDirectory.Length;
                                //This is the full name of a MBOX file
                                string strExtractedImapMboxFilePath = srcMboxFiles[i].ToString();

                                //This will help to set the Migration UserMailbox name.
                                strPSTMailBoxName = strExtractedImapMboxFilePath.Substring(srcDirLen + 1);
                                strExtractedImapMboxFilePath = null;//This will not be required more
                            }
                            catch(Exception eFCS)
                            {
                                continue;
                            }
						}
                        else
						{
							// In this mode each source file gets its own subfolder under the
							// target, named after the file. CreateDirectory does nothing if the
							// folder already exists.
							strTargetDirectoryPath = textLocation.Text + StringStore.Get(3417) + strMBoxFileName;
							DirectoryInfo di = System.IO.Directory.CreateDirectory(strTargetDirectoryPath);
							di = null;
						}

						// Each file is awaited before the next starts, so exports run one at a
						// time while the UI stays responsive. Any exception from this file is
						// logged by the catch below, and the loop moves on to the next file.
						await ReadFolderStructure(3, null, strTargetDirectoryPath, srcMboxFiles[i].ToString(), "", null, null, null, null, strPSTMailBoxName, srchItemDB[i]);
					}
					catch (Exception ex)
					{
						WriteLogMessage(srcMboxFiles[i] + " failed: " + ex.Message);
						blnErrorOccurred = true;
					}
				}

				string strMessage;
				// The wording reports whether the run was stopped or finished, because the stop
				// flag stays set after the loop ends.
				if (bISLiveMode)
					strMessage = StringStore.Get(42738);
				else
					strMessage = StringStore.Get(42777);
                strMessage = strMessage + StringStore.Get(42846) + textLocation.Text.Trim();

				try
				{
                    string strScanFileString = StringStore.Get(42913) + textLocation.Text.Trim();
                    WriteLogMessage(strScanFileString);
                    if (bISLiveMode)
                        WriteLogMessage(StringStore.Get(42952));
                    else
                        WriteLogMessage(StringStore.Get(43007));
                }
				catch
				{
				}

				string strExportLocation = textLocation.Text;
				// The scan log is closed before the dialogs are shown, so it is complete while the
				// user reads the result.
				CloseScanFile();
                DialogResult resultViewScanFile = TopMostMessageBox.Show(strMessage, this.strMessageBoxString);
				if (blnErrorOccurred)
				{
					strMessage = StringStore.Get(43092);
					TopMostMessageBox.Show(strMessage, this.strMessageBoxString);
				}

				// The extra file is opened only if it exists, and the target folder only if it
				// still exists, so Process.Start is never given a missing path.
				string strMoveBatchesName = strLogFolderPath + StringStore.Get(4046);
				if (File.Exists(strMoveBatchesName))
					System.Diagnostics.Process.Start(StringStore.Get(43362), strMoveBatchesName);
				if (Directory.Exists(strExportLocation))
					System.Diagnostics.Process.Start(StringStore.Get(43362), strExportLocation);
			}
			catch (Exception geterror)
			{
				// Any error outside the per-file loop ends the export, and its message is shown in
				// a plain message box.
				System.Windows.Forms.MessageBox.Show(geterror.Message);
			}
		}

        /// <summary>
        /// Exports every source file to a MBOX file at the target location,
        /// writes the scan log, reports the result and opens the exported data.
        /// </summary>
        private async void ExportMboxFiles()
		{
			blnErrorOccurred = false;
			try
			{
				for (int i = 0; i < srcMboxFiles.Count; i++)
				{
					try
					{
						if (bISLiveMode)
							break;

						string strMBoxFileName = string.Empty;
						int last3 = srcMboxFiles[i].ToString().LastIndexOf('\\');
						if (last3 != -1)
						{
							strMBoxFileName = srcMboxFiles[i].ToString().Substring(last3 + 1);
						}

						string strTargetDirectoryPath = string.Empty;
						strPSTMailBoxName = string.Empty;

						// Every file is written to the target folder itself, and the mailbox name
						// becomes its relative path under the source folder.
						if (bISMboxMode || strMBoxFileName.IndexOf(StringStore.Get(42534), 0, StringComparison.OrdinalIgnoreCase) == 0)
						{
                            try
                            {
                                int srcDirLen = strSourceDirectory.Length;
                                //This is the full name of a MBOX file
                                string strExtractedImapMboxFilePath = srcMboxFiles[i].ToString();

                                //This will help to set the Migration UserMailbox name.
                                strPSTMailBoxName = strExtractedImapMboxFilePath.Substring(srcDirLen + 1);
                                strTargetDirectoryPath = textLocation.Text;
                                strExtractedImapMboxFilePath = null;//This will not be required more
                            }
                            catch(Exception eFCS)
                            {
                                continue;
                            }
						}
                        else
						{
							strMBoxFileName = string.Empty;
							last3 = srcMboxFiles[i].ToString().LastIndexOf('\\');
							if (last3 != -1)
							{
								strMBoxFileName = srcMboxFiles[i].ToString().Substring(last3 + 1);
								strTargetDirectoryPath = textLocation.Text + StringStore.Get(3417) + strMBoxFileName + StringStore.Get(5969);
                                // Every file gets its own writer, also when its folder or MBOX
                                // file is there from an earlier export, which it then replaces.
                                DirectoryInfo di = System.IO.Directory.CreateDirectory(strTargetDirectoryPath);

                                //Destination MBOX file name
                                strMboxDestinationFile = textLocation.Text + StringStore.Get(3417) + strMBoxFileName;

                                // Only one writer is kept open at a time. The previous one
                                // is disposed before a new one is created, so each file
                                // gets its own output.
                                if (ObjStatusMbox != null)
                                {
                                    ((Aspose.Email.Storage.Mbox.MboxStorageWriter)ObjStatusMbox).Dispose();
                                    ObjStatusMbox = null;
                                }
                                ObjStatusMbox = new Aspose.Email.Storage.Mbox.MboxrdStorageWriter(strMboxDestinationFile, false);
                                di = null;
                            }
						}

						// Mode 12 is passed here, where the Migrate button passes 3.
						await ReadFolderStructure(12, null, strTargetDirectoryPath, srcMboxFiles[i].ToString(), "", null, null, null, null, strPSTMailBoxName, srchItemDB[i]);
					}
					catch (Exception ex)
					{
						WriteLogMessage(srcMboxFiles[i] + " failed: " + ex.Message);
						blnErrorOccurred = true;
					}
				}
				// The last file's writer is closed, so its mailbox is complete on disk.
				if (ObjStatusMbox != null)
				{
					((Aspose.Email.Storage.Mbox.MboxStorageWriter)ObjStatusMbox).Dispose();
					ObjStatusMbox = null;
				}

				string strMessage;
				if (bISLiveMode)
					strMessage = StringStore.Get(42738);
				else
					strMessage = StringStore.Get(42777);
				string strLocation = textLocation.Text.Trim();
				// When nSaveType is 18, a different location wording is used in the completion
				// message.
				if (nSaveType == 18)
					strMessage = strMessage + StringStore.Get(56901) + strLocation;
				else
					strMessage = strMessage + StringStore.Get(57026) + strLocation;

				try
				{
                    string strScanFileString = StringStore.Get(42913) + textLocation.Text.Trim();
                    WriteLogMessage(strScanFileString);
                    if (bISLiveMode)
                        WriteLogMessage(StringStore.Get(42952));
                    else
                        WriteLogMessage(StringStore.Get(43007));
                }
				catch
				{
				}

				string strExportLocation = textLocation.Text;
				CloseScanFile();
                TopMostMessageBox.Show(strMessage, this.strMessageBoxString);
				if (blnErrorOccurred)
				{
					strMessage = StringStore.Get(43092);
					DialogResult resultEvaluation = TopMostMessageBox.Show(strMessage, this.strMessageBoxString);
				}

				string strMoveBatchesName = strLogFolderPath + StringStore.Get(4046);
				if (File.Exists(strMoveBatchesName))
					System.Diagnostics.Process.Start(StringStore.Get(43362), strMoveBatchesName);
				if (Directory.Exists(strExportLocation))
					System.Diagnostics.Process.Start(StringStore.Get(43362), strExportLocation);
			}
			catch (Exception geterror)
			{
				System.Windows.Forms.MessageBox.Show(geterror.Message);
			}
		}
	}
}
