/*
 * Copies each mailbox file listed in srcMboxFiles to an IMAP server, one file per loop pass, and
 * then reports the result. For each file it opens a client, works out a destination folder and
 * creates it if needed, then hands the client, folder and remote path to ReadFolderStructure,
 * which does the copying. The client is a Chilkat connection when cIsIMAPMigrate is checked;
 * otherwise it is an Aspose or a MailBee client, chosen by intMigrationMethod. Form fields carry
 * state between passes and to other code: remotePath, isMakeFolder, ceImapClient, ceMailClient and
 * mailBeeImapClient. After the loop the code builds a summary from importType, writes log lines,
 * calls ResoreAfterMigration and shows the summary.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.ServiceProcess;
using MailBee.ImapMail;
using MailBee;
using System.Diagnostics;
using Chilkat;


namespace PSTConverterWizard
{
	public partial class MainWindow : Form
	{

		#region Panel 2 Migration

		/// <summary>
		/// Files are handled one after another, because each ReadFolderStructure call is awaited
		/// before the next pass starts. srchItemDB is indexed with the same i as srcMboxFiles, so
		/// it needs at least as many entries.
		/// </summary>
		private async System.Threading.Tasks.Task StartMigrate()
		{
			try
			{
				for (int i = 0; i < srcMboxFiles.Count; i++)
				{
					try
					{
						// Cleared on every pass so that a path set by a root-source file is not
						// reused by a later file that never sets it.
						remotePath = string.Empty;
						
						if (cIsIMAPMigrate.Checked)
						{
							Chilkat.Imap imap;
							
							bool success;

							try
							{
								imap = new Chilkat.Imap();

								// If the unlock returns false or throws, the run stops before any
								// file is copied: ResoreAfterMigration runs and the method
								// returns.
								success = imap.UnlockComponent("CHILKAT_UNLOCK_CODE");

								if (success != true) {
									MessageBox.Show("Couldn't unlock Chilkist component !", MAIN_APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
									ResoreAfterMigration();
									return;
								}
							}
							catch
							{
								MessageBox.Show("Couldn't unlock Chilkist component !", MAIN_APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
								ResoreAfterMigration();
								return;
							}
							
							// The Chilkat connection always uses SSL on intLocalPort. A failed
							// connect or login throws an IOException, which reaches the per-file
							// catch and ends the run.
							imap.Ssl = true;
							imap.Port = intLocalPort;
							success = imap.Connect(strDestIMAPAddress);
							
							bool blnSuccess = true;
							if (success == true) {
								blnSuccess = imap.Login(strDestEmailAddress, strDestEmailPassword);

								if (blnSuccess == true) {
									// When isAllMailMigration is set, the loop ends at this point
									// and the summary below uses MSG_ALL_MAIL_ITEMS.
									if (isAllMailMigration)
										break;

									string imapFolderName = string.Empty;
									// The folder name is the text after the last backslash, so
									// "C:\mail\Inbox" gives "Inbox". A path with no backslash
									// leaves the name empty.
									int indPos = srcMboxFiles[i].ToString().LastIndexOf('\\');
									if (indPos != -1)
									{
										imapFolderName = srcMboxFiles[i].ToString().Substring(indPos + 1);
									}
									string strDestFolder;
									// The base folder is the text box value, prefixed with
									// Strings.strIMAPFolderPrefix when bolFailedAppendAdded is
									// set.
									strDestFolder = (bolFailedAppendAdded ? Strings.strIMAPFolderPrefix : "") + txtIMAPFoldername.Text.ToString();
									try
									{
										// There are three cases. A non-root source without append
										// gets one subfolder per file, except for PST, which keeps
										// the base folder and creates nothing here. Append mode
										// empties the destination. A root source keeps the base
										// folder and sets remotePath instead.
										if (!isIMAPSrcRoot)
										{
											if (!chkAppendMailbox.Checked)
											{
												if (importType != (int)ImportType.OUTLOOK_PST)
												{
													strDestFolder = strDestFolder + Path.DirectorySeparatorChar + imapFolderName;

													// If the subfolder cannot be created, the code
													// retries under "Migrate" plus the base name, giving
													// for example "Migrate\Backup\Inbox". Success there
													// also sets isMakeFolder, which changes how later
													// passes build folder names.
													blnSuccess = imap.CreateMailbox(strDestFolder);
													if (!blnSuccess)
													{
														strDestFolder = "Migrate" + Path.DirectorySeparatorChar + txtIMAPFoldername.Text.ToString();
														blnSuccess = imap.CreateMailbox(strDestFolder);
														if (blnSuccess)
														{
															CreateIMAPFolderList(strDestFolder);
															isMakeFolder = true;
															strDestFolder = strDestFolder + Path.DirectorySeparatorChar + imapFolderName;
															blnSuccess = imap.CreateMailbox(strDestFolder);
														}
													}
												}
											}
											else
											{
												strDestFolder = string.Empty;
											}
										}
										else
										{
											if (chkAppendMailbox.Checked)
											{
												strDestFolder = string.Empty;
											}
											// remotePath is the file path relative to
											// strSourceDirectory plus one separator: "C:\src" and
											// "C:\src\a\Inbox" give "a\Inbox".
											remotePath = srcMboxFiles[i].ToString().Substring(strSourceDirectory.Length + 1);
										}
									}
									catch { }

									// blnSuccess still holds the login result unless a
									// CreateMailbox call ran, so the PST, append and root cases
									// reach the copy step.
									if (blnSuccess)
									{
										// Both fields are set before the copy step, so other code
										// sees the current connection and the current source path.
										ceImapClient = imap;
										cmnSubDestFolder = srcMboxFiles[i].ToString();
										// The import type passed is always UNIX_MAILBOX, whatever
										// importType is. The Chilkat client goes in the eighth
										// argument, and the Aspose and MailBee arguments are null.
										await ReadFolderStructure(
											(int)ImportType.UNIX_MAILBOX,
											null,
											strDestFolder,
											srcMboxFiles[i].ToString(),
											"",
											isEmptyMailFolders,
											null,
											imap,
											null,
											remotePath,
											srchItemDB[i]);
										try
										{
											success = imap.Disconnect();
										}
										catch { }
									}
									else
									{
										// The dialog offers only OK. For WinMail or Exchange, and
										// for WinBox, a help link is also opened. The run then
										// stops, and the remaining files are skipped.
										DialogResult oDr;
										if ((importType == (int)ImportType.MICROSOFT_WINMAIL) ||
											(importType == (int)ImportType.MICROSOFT_EXCHANGE))
										{
											oDr = MessageBox.Show("Unable to Create Mailbox " + txtIMAPFoldername.Text + ", please verify and create Mailbox else " +
												"mail migration will failed for all mails. Do you want to continue?",
												MAIN_APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
											System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(HELP_WINMAIL_CREATEFOLDER_LINK));
										}
										else if (importType == (int)ImportType.MICROSOFT_WINBOX)
										{
											oDr = MessageBox.Show("Unable to Create Mailbox " + txtIMAPFoldername.Text + ", please verify and create Mailbox else " +
												"mail migration will failed for all mails. Do you want to continue?",
												MAIN_APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
											System.Diagnostics.Process.Start(HELP_WINMAILOE_CREATEFOLDER_LINK);
										}
										else if ((importType == (int)ImportType.OUTLOOK_PST) ||
											(importType == (int)ImportType.OUTLOOK_OST_COM) ||
											(importType == (int)ImportType.OUTLOOK_NSF) ||
											(importType == (int)ImportType.DOMINO_NSF) ||
											(importType == (int)ImportType.IBM_VERSE) ||
											(importType == (int)ImportType.LOTUS_NOTES))
											oDr = MessageBox.Show("Unable to Create Mailbox " + txtIMAPFoldername.Text + ", please verify and create Mailbox else " +
												"mail migration will failed for all mails. Do you want to continue?",
												MAIN_APP_TITLE, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
										ResoreAfterMigration();
										return;
									}
									imapFolderName = null;
									strDestFolder = null;
								}
								else
									throw new IOException("Could not log in to " + strDestIMAPAddress + " as " + strDestEmailAddress);
							}
							else
								throw new IOException("Could not connect to " + strDestIMAPAddress);
							imap = null;
						}
						else
						{
							string strDestFolder = string.Empty;
							string imapFolderName = string.Empty;

							strDestFolder = (bolFailedAppendAdded ? Strings.strIMAPFolderPrefix : "") + txtIMAPFoldername.Text.ToString();
							Aspose.Email.Clients.Imap.ImapClient imapClient = null;
							// A MailBee instance is created here in every case. In auto mode it is
							// passed along unused and never disconnected.
							MailBee.ImapMail.Imap mailBeeClient = new MailBee.ImapMail.Imap();

							if (isAllMailMigration)
								break;

							int indPos = srcMboxFiles[i].ToString().LastIndexOf('\\');
							if (indPos != -1)
							{
								imapFolderName = srcMboxFiles[i].ToString().Substring(indPos + 1);
							}

							// CLI_MODE_AUTO selects the Aspose client. Every other value selects
							// MailBee.
							if (intMigrationMethod == (int)IMAPServerMode.CLI_MODE_AUTO)
							{
								imapClient = new Aspose.Email.Clients.Imap.ImapClient(strDestIMAPAddress, intLocalPort, strDestEmailAddress, strDestEmailPassword);
								imapClient.Timeout = 400000;

								try
								{
									if (!isIMAPSrcRoot)
									{
										if (!chkAppendMailbox.Checked)
										{
											if (importType != (int)ImportType.OUTLOOK_PST)
											{
												if (isMakeFolder)
												{ 
													// When an earlier pass set isMakeFolder, backslashes
													// in the name are replaced with
													// Path.AltDirectorySeparatorChar before it is
													// appended.
													imapFolderName = imapFolderName.Replace('\\', (char)Path.AltDirectorySeparatorChar);
													strDestFolder = strDestFolder + Path.DirectorySeparatorChar + imapFolderName;
												}
												else
													strDestFolder = strDestFolder + Path.DirectorySeparatorChar + imapFolderName;
											}

											// Unlike the Chilkat branch, this one creates the
											// folder only when it does not already exist, and it
											// has no "Migrate" fallback.
											if (!imapClient.ExistFolder(strDestFolder))
											{
												imapClient.CreateFolder(strDestFolder);
											}
										}
										else
										{
											strDestFolder = string.Empty;
										}
									}
									else
									{
										if (chkAppendMailbox.Checked)
										{ 
											strDestFolder = string.Empty;
										}
										int iSrcDirLen1 = strSourceDirectory.Length;
										string strFilePath1 = srcMboxFiles[i].ToString();
										remotePath = strFilePath1.Substring(iSrcDirLen1 + 1);
										strFilePath1 = null;
									}
								}
								catch
								{
									// A failed connect, login or folder step ends the run through the
									// catch below, as every other failure for a file does.
									imapClient.Dispose();
									throw;
								}
								ceMailClient = imapClient;
							}
							else
							{
								try
								{
									mailBeeClient = new MailBee.ImapMail.Imap();
									// Connect and then Login. A false result from either one
									// throws an IOException that names the server.
									if (mailBeeClient.Connect(strDestIMAPAddress, intLocalPort))
									{
										if (mailBeeClient.Login(strDestEmailAddress, strDestEmailPassword))
										{
											if (!isIMAPSrcRoot)
											{
												if (!chkAppendMailbox.Checked)
												{
													if (importType != (int)ImportType.OUTLOOK_PST)
													{
														if (isMakeFolder)
															strDestFolder = strDestFolder + Path.DirectorySeparatorChar + imapFolderName.Replace('\\', (char)Path.AltDirectorySeparatorChar);
														else
															strDestFolder = strDestFolder + Path.DirectorySeparatorChar + imapFolderName;
													}

													// An empty result from the folder lookup filtered on
													// strDestFolder is taken to mean the folder is
													// missing, so it is created.
													FolderCollection fcCollTemp = mailBeeClient.DownloadFolders(false, null, strDestFolder);
													if (fcCollTemp.Count == 0)
													{
														mailBeeClient.CreateFolder(strDestFolder);
													}
													fcCollTemp = null;
												}
												else
												{
													strDestFolder = string.Empty;
												}
											}
											else
											{
												if (chkAppendMailbox.Checked)
												{
													strDestFolder = string.Empty;
												}
												int iSrcDirLen = strSourceDirectory.Length;
												string strFilePath = srcMboxFiles[i].ToString();
												remotePath = strFilePath.Substring(iSrcDirLen + 1);
												strFilePath = null;
											}
											// The shared field is set only after login and the
											// folder step have succeeded.
											mailBeeImapClient = mailBeeClient;
											try
											{
												// Debug logging goes to Imapclient.log in
												// strLogFolderPath and is capped at 5 MB. A failure
												// while setting it up is ignored.
												if (isDebugLogEnabled)
												{
													mailBeeClient.Log.Enabled = true;
													mailBeeClient.Log.Filename = strLogFolderPath + "\\" + "Imapclient.log";
													mailBeeClient.Log.MaxSize = 5 * 1024 * 1024; // log limit 5MB

												}
											}
											catch { }
										}
										else
											throw new IOException("Could not log in to " + strDestIMAPAddress + " as " + strDestEmailAddress);
									}
									else
										throw new IOException("Could not connect to " + strDestIMAPAddress);
								}
								catch
								{
									// A failed connect, login or folder step ends the run through the
									// catch below, as every other failure for a file does.
									throw;
								}
							}

							cmnSubDestFolder = srcMboxFiles[i].ToString();
							// Exactly one of imapClient and mailBeeClient is used, depending on
							// intMigrationMethod. The other is passed as null or as an unused instance.
							await ReadFolderStructure(
								(int)ImportType.UNIX_MAILBOX,
								null,
								strDestFolder,
								srcMboxFiles[i].ToString(),
								"",
								isEmptyMailFolders,
								imapClient,
								 null, mailBeeClient, remotePath
								, srchItemDB[i]);

							// Cleanup errors are swallowed, so a failed disconnect does not stop
							// the next file.
							try
							{
								// Releases only the client that matches intMigrationMethod, the same test
								// used to pick it above.
								if (intMigrationMethod == (int)IMAPServerMode.CLI_MODE_AUTO)
									imapClient.Dispose();
								else
									mailBeeClient.Disconnect();
							}
							catch { }
							strDestFolder = null;
							imapClient = null;
							mailBeeClient = null;
							imapFolderName = null;
						}
					}
					catch (Exception ex)
					{
						// Only the exception message is shown. Files not yet handled are skipped,
						// and no summary or finish log is written.
						DialogResult oDr = MessageBox.Show(ex.Message);
						ResoreAfterMigration();
						return;
					}
				}

				// The summary is MSG_ALL_MAIL_ITEMS or MSG_END_ITEMS, followed by a message for
				// the type, followed by the folder name. For example, PST without append gives
				// MSG_END_ITEMS + OUTLOOK_NONEMPTYFOLDERS_MSG + folder. An importType not listed
				// gets only the prefix.
				string strCommencement = txtIMAPFoldername.Text.Trim();
				string strT = string.Empty;
				if (chkAppendMailbox.Checked)
				{
					// In append mode the folder name is blanked, so neither the summary nor the
					// log line names a folder.
					strCommencement = "";
					if (isAllMailMigration)
						strT = MSG_ALL_MAIL_ITEMS;
					else
						strT = MSG_END_ITEMS;

					if (importType == (int)ImportType.MICROSOFT_WINMAIL) strT = strT + MSWINMAIL_DAT_MSG + strCommencement;
					else if (importType == (int)ImportType.MICROSOFT_EXCHANGE) strT = strT + EML_FORMAT_MSG + strCommencement;
					else if (importType == (int)ImportType.MICROSOFT_WINBOX) strT = strT + MSWINMAILOE_DBX_MSG + strCommencement;
					else if (importType == (int)ImportType.OUTLOOK_PST) strT = strT + OUTLOOK_TYPEPST_MSG + strCommencement;
					else if (importType == (int)ImportType.OUTLOOK_OST_COM) strT = strT + OUTLOOK_TYPEOST_MSG + strCommencement;
					else if ((importType == (int)ImportType.OUTLOOK_NSF) || (importType == (int)ImportType.DOMINO_NSF) ||
						(importType == (int)ImportType.IBM_VERSE) || (importType == (int)ImportType.LOTUS_NOTES))
						strT = strT + LOTNOTESTYPENSF_MSG + strCommencement;
				}
				else
				{
					if (isAllMailMigration)
						strT = MSG_ALL_MAIL_ITEMS;
					else
						strT = MSG_END_ITEMS;

					if (importType == (int)ImportType.MICROSOFT_WINMAIL) strT = strT + WINMAIL_NONEMPTYFOLDERS_MSG + strCommencement;
					else if (importType == (int)ImportType.MICROSOFT_EXCHANGE) strT = strT + EML_NONEMPTYEFOLDERS_MSG + strCommencement;
					else if (importType == (int)ImportType.MICROSOFT_WINBOX) strT = strT + WINMAILOE_NONEMPTYFOLDERS_MSG + strCommencement;
					else if (importType == (int)ImportType.OUTLOOK_PST) strT = strT + OUTLOOK_NONEMPTYFOLDERS_MSG + strCommencement;
					else if (importType == (int)ImportType.OUTLOOK_OST_COM) strT = strT + OUTLOOK_NONEMPTYFOLDERS_MSG + strCommencement;
					else if ((importType == (int)ImportType.OUTLOOK_NSF) || (importType == (int)ImportType.DOMINO_NSF) ||
						(importType == (int)ImportType.IBM_VERSE) || (importType == (int)ImportType.LOTUS_NOTES))
						strT = strT + LOTNOTES_NONEMPTYFOLDERSNSF_MSG + strCommencement;
				}

				try
				{
					// The log line uses the same type mapping, and the stopped or finished line
					// depends on isAllMailMigration. Errors while logging are ignored.
					string strLog = string.Empty;
					if (importType == (int)ImportType.MICROSOFT_WINMAIL) strLog = LOG_WINMAIL_FOLDER_MSG + strCommencement;
					else if (importType == (int)ImportType.MICROSOFT_EXCHANGE) strLog = LOG_EML_FOLDER_MSG + strCommencement;
					else if (importType == (int)ImportType.MICROSOFT_WINBOX) strLog = LOG_WINMAILOE_FOLDER_MSG + strCommencement;
					else if (importType == (int)ImportType.OUTLOOK_PST) strLog = LOG_OUTLOOKPST_FOLDER_MSG + strCommencement;
					else if (importType == (int)ImportType.OUTLOOK_OST_COM) strLog = LOG_OUTLOOKOST_FOLDER_MSG + strCommencement;
					else if ((importType == (int)ImportType.OUTLOOK_NSF) || (importType == (int)ImportType.DOMINO_NSF) ||
						(importType == (int)ImportType.IBM_VERSE) || (importType == (int)ImportType.LOTUS_NOTES))
						strLog = LOG_LOTNOTES_FOLDER_MSG + strCommencement;
					WriteLogMessage(strLog);
					if (isAllMailMigration)
						WriteLogMessage(LOG_MIGRATION_STOPPED_MSG);
					else
						WriteLogMessage(LOG_MIGRATION_FINISHED_MSG);
					strLog = null;
				}
				catch { }

				// The form is restored before the summary dialog, which is modal.
				ResoreAfterMigration();


				// The dialog result is not used. If blnErrorOccurred was set during the run, a
				// second dialog follows.
				DialogResult rez = TopMostMessageBox.Show(strT, MAIN_APP_TITLE);
				if (blnErrorOccurred)
				{
					strT = MSG_WANT_TOVIEWDETAILEDLOGINFO;
					TopMostMessageBox.Show(strT, MAIN_APP_TITLE);
				}

				// The log file is opened in Notepad whenever it exists, whether or not errors
				// occurred.
				string strLogFile = strLogFolderPath + "\\" + LOG_FILE_NAME;
				if (File.Exists(strLogFile))
				{
					System.Diagnostics.Process.Start("notepad.exe", strLogFile);
				}

				strCommencement = null;
				strT = null;
				strLogFile = null;
			}
			catch (Exception ex)
			{
                // An exception outside the per-file handling shows its message and restores the
                // form. Nothing is logged.
                string strErr = ex.Message; 
				DialogResult oDr = MessageBox.Show(strErr);
                ResoreAfterMigration();
			}
		}
		#endregion
    }
} 
