/*
 * Prepares an output folder named by the input text box, extracts each selected mailbox source
 * into it, then packs the images subfolder into a zip archive beside that folder. Marker and info
 * files and new folders are written only when absent, and each one is reported to RGE.WriteOPIM
 * with its type. Sources are extracted one at a time, in order, by awaiting ReadFolderStructure,
 * and a failing source is logged and skipped rather than stopping the run. The work folder is
 * deleted only after the archive is fully written. The user is then shown the outcome, and the
 * viewer executable and the output folder are opened when they exist.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Resources;
using System.ServiceProcess;
using System.Windows.Forms;
using EseView;
using MailBee;
using MailBee.ImapMail;
using Aspose.Email.Storage.Pst;
using System.IO.Compression;
using System.Linq;

namespace PSTConverterWizard
{
	public partial class MainWindow : System.Windows.Forms.Form
	{
      private async void btnCompressFile_Click(object sender, System.EventArgs e)
      {
        // Cleared for this run; the per-source catch sets it, and it decides the extra warning
        // shown at the end.
        blnErrorOccurred = false;
        try
        {
          string sInputDir=txtInput.Text;

          // Existing files are left as they are, so running again does not overwrite earlier
          // output.
          if (!File.Exists(sInputDir+"OPIM.TXT"))
          {
            var oSWriter = new StreamWriter(sInputDir+ "OPIM.TXT");
            oSWriter.Write(opim.Archive);
            oSWriter.Flush();
            oSWriter.Close();
            RGE.WriteOPIM(sInputDir+"OPIM.TXT", OPIMType.Text);
            oSWriter = null;
          }
          // The source subfolder receives the INFO and PkgInfo files written below.
          sInputDir=sInputDir+"\\source\\";

          if (!Directory.Exists(sInputDir))
          {
            DirectoryInfo outputDir = Directory.CreateDirectory(sInputDir);
            RGE.WriteOPIM(sInputDir, OPIMType.Directory);
          }


          string fileName2;

          fileName2 = sInputDir+"\\"+"OPIM_source"+".INFO";

          if (!File.Exists(fileName2))
          {
            var fStream = new FileStream(sInputDir+"\\"+"OPIM_source"+".INFO", FileMode.Create, FileAccess.Write);
            fStream.Write(opim.Info, 0, opim.Info.Length);
            fStream.Close();
            RGE.WriteOPIM(sInputDir+"\\"+"OPIM_source"+".INFO", OPIMType.Info);
            fStream = null;
          }




          fileName2 = sInputDir+"\\"+"OPIM_source"+".PkgInfo";

          if (!File.Exists(fileName2))
          {
            var fStream = new FileStream(sInputDir+"\\"+"OPIM_source"+".PkgInfo", FileMode.Create, FileAccess.Write);
            fStream.Write(opim.PkgInfo, 0, opim.PkgInfo.Length);
            fStream.Close();
            RGE.WriteOPIM(sInputDir+"\\"+"OPIM_source"+".PkgInfo", OPIMType.PkgInfo);
            fStream = null;
          }

          // The path is rebuilt from the text box, because sInputDir still points at the source
          // subfolder.
          sInputDir = txtInput.Text;

          sInputDir=sInputDir+"\\images\\";

          if (!Directory.Exists(sInputDir))
          {
            DirectoryInfo outputDir = Directory.CreateDirectory(sInputDir);
            RGE.WriteOPIM(sInputDir, OPIMType.Directory);
          }

          for (int iLoop=0;iLoop<srcMboxFiles.Count;++iLoop)
          {
            // Checked on every pass, so once bItemChecked is set the remaining sources are skipped
            // and the end message reports that extraction stopped.
            if (bItemChecked==false)
            {
              try
              {
                string srcSubDir=string.Empty;
                int nPos=srcMboxFiles[iLoop].ToString().LastIndexOf('\\');
                if (nPos!=-1)
                {
                  srcSubDir=srcMboxFiles[iLoop].ToString().Substring(nPos+1);
                }

                string outputDir=txtInput.Text;
                strSubFolder=string.Empty;




                // For these sources the output keeps the path relative to strSourceDirectory; for
                // example, a source directory "C:\src" (length 6) and a file "C:\src\a\b.pst" give
                // Substring(7) = "a\b.pst".
                if (chkDirFiles==true|| srcSubDir.IndexOf("Personal Folder",0,StringComparison.OrdinalIgnoreCase)==0)
                {
                  try{
                    int nnLen=strSourceDirectory.Length;
                    string pstFileName2=srcMboxFiles[iLoop].ToString();
                    strSubFolder=pstFileName2.Substring(nnLen+1);
                    pstFileName2=null;
                  }catch(Exception ex) 
                  {
                    // A source whose path is shorter than strSourceDirectory is skipped without a
                    // log entry and without setting the error flag.
                    continue;
                  }
                }
                else
                {
                  // Other sources go either straight into the shared images folder or into a
                  // per-source subfolder that is created on demand.
                  if (chkCreateCommonDir.Checked)
                    outputDir=sInputDir;
                  else
                  {
                    outputDir=sInputDir+"\\"+srcSubDir;
                    if (!Directory.Exists(outputDir))
                    {
                      DirectoryInfo outputDir2 = Directory.CreateDirectory(outputDir);
                      RGE.WriteOPIM(outputDir, OPIMType.Directory);
                    }
                  }
                }

                string resultsDir=outputDir+"\\"+srcSubDir+"\\images\\";
                // srchItemDB is read at the same index as srcMboxFiles, so it must hold at least
                // as many entries.
                await ReadFolderStructure(22,null,outputDir,srcMboxFiles[iLoop].ToString(),"",null,null,null,null,strSubFolder,srchItemDB[iLoop]);
                srcSubDir=null;
                outputDir=null;
                resultsDir=null;
              }catch(Exception ex)
              {
                this.WriteLogMessage(srcMboxFiles[iLoop]+" failed: "+ex.Message);
                blnErrorOccurred=true;
                continue;
              }
            }
          }

          bool bZippingDone=false;

          // The archive sits beside the work folder rather than inside it, so deleting the folder
          // later keeps the zip.
          string archPath = txtInput.Text+"-images.zip";
          try
          {
            int iOKToAppend = -1;
            // Progress is signalled with -1 before zipping and with -2 after a successful write.
            this.USBLogProgressChanged(iOKToAppend);
            Chilkat.Zip zip = new Chilkat.Zip();
            bool success;
            success = zip.UnlockComponent("CHILKAT_UNLOCK_CODE");
            if (success)
            {
              success = zip.NewZip(archPath);
              if (success)
              {
                bool isFilesCompressed = true;

                string dirPath=txtInput.Text+"\\images\\";
                // The append result replaces the flag, so bZippingDone depends on the files
                // actually being added.
                isFilesCompressed = zip.AppendFiles(dirPath, isFilesCompressed);
                if(isFilesCompressed) 
                {
                  bZippingDone=true;
                }
                dirPath=null;
              }

              success = zip.WriteZipAndClose();
              // Both the append and the write must succeed before the work folder is removed.
              bZippingDone = bZippingDone && success;
              // The work folder is deleted only after a successful append and write, so nothing is
              // lost when zipping fails; delete errors are ignored.
              if(bZippingDone) 
              {
                this.USBLogProgressChanged(-2);
                try
                {
                  DirectoryInfo di = new DirectoryInfo(txtInput.Text);
                  di.Delete(true);
                }
                catch(Exception){}
              }
            }
            zip=null;
          }
          catch(Exception)
          {
            // A zip exception is only reported here; the method still goes on to the summary,
            // which then names the unzipped folder.
            MessageBox.Show("Images Zipping is not successful ");
          }
          string msg;
          if (bItemChecked)
          {
            msg="Database extraction is stopped";
          }
          else
          {
            msg="Database is extracted successfully";
          }
          // The summary names the archive when zipping succeeded, and otherwise the trimmed input
          // folder.
          if (bZippingDone)
          {
            msg+=" under the folder "+archPath;
          }
          else
          {
            msg+=" under the folder "+txtInput.Text.Trim();
          }

          string strExeDir=string.Empty;

          if (bZippingDone)
          {
            // After zipping, the folder to open is the parent of the input path; for example,
            // "C:\out\run" gives "C:\out\".
            int npos=txtInput.Text.LastIndexOf('\\');
            if (npos!=-1)
            {
              strExeDir=txtInput.Text.Substring(0);
              strExeDir=strExeDir.Remove(npos+1);
            }
          }
          else
          {
            strExeDir=txtInput.Text;
          }

          try
          {
            string strLog="Output folder: "+strExeDir;
            this.WriteLogMessage(strLog);
            if (bItemChecked)
              this.WriteLogMessage("Extraction stopped");
            else
              this.WriteLogMessage("Extraction completed");
            strLog=null;
          }
          catch(Exception){}

          string modelName="UltraRedb_Viewer.exe";

          this.CreateUserConfigFile();

          // The messages are shown in order: outcome first, then the partial-failure warning, then
          // the compression notice.
          MainWindow.TopMostMessageBox.Show(msg,this.strAppTitle);
          if (blnErrorOccurred)
            MainWindow.TopMostMessageBox.Show("Some items could not be extracted. Please check the log file for details.",this.strAppTitle);
          if (bCompress)
          {
            msg="Windows10Migrator executable is encrypted successfully";
            MainWindow.TopMostMessageBox.Show(msg,this.strAppTitle);
          }

          string strExePath=this.strExeStartPath+modelName;
          // The viewer is launched only if it exists in the start folder.
          if (File.Exists(strExePath))
          {
            Process p=Process.Start("explorer.exe",strExePath);
          }
          // The output folder is opened only if it still exists, which after a successful zip is
          // the parent folder.
          if (Directory.Exists(strExeDir))
            System.Diagnostics.Process.Start("explorer.exe", strExeDir);
        }
        catch(Exception ex)
        {
          // Only errors not caught by the per-source or zip handlers reach this handler, and they
          // end the run after showing their message.
          DialogResult res = MessageBox.Show(ex.Message); 
        }

      }
    }
}
