/*
 * Each test drives the converter's main window end to end. It writes canned mbox text into a fresh
 * folder, loads it as chosen files, fills the text box that a button or menu item reads, clicks
 * it, and waits for a given number of message boxes. It then checks the files and log that were
 * written. Export wraps that sequence and returns the window so a test can read its Boxes. Tests
 * that set the static Chilkat.StandIn.UnlockGranted clear it again in finally, because every other
 * test expects the locked default.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using MimeKit;
using Xunit;

namespace PSTConverterWizard.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// The three messages in this order have the subjects "Plain hello", "HTML hello" and
        /// "Picture", and the third carries the image that later turns up as a-3-dot.png.
        /// </summary>
        private const string AllThree = Mail.Plain + Mail.Html + Mail.Picture;

        // Loads a.mbox (holding text) as a user loads chosen files, sets the target box, runs the job and waits for
        // its boxes.
        private static Window Export(string text, Action<MainWindow> setTarget, Action<MainWindow> start, int boxes)
        {
            // A fresh source folder on every call means that two Export calls against the same
            // target each read their own a.mbox.
            string source = Mail.Folder();
            Window result = null;
            // The window leaves the lambda through result, which is set only after WaitForBoxes
            // returns, so a caller reading Boxes sees every box the job showed.
            Window.Run(window =>
            {
                window.LoadFiles(Mail.Write(source, "a.mbox", text));
                setTarget(window.Main);
                start(window.Main);
                window.WaitForBoxes(boxes);
                result = window;
            });
            return result;
        }

        /// <summary>
        /// Sorting by file name puts a-1 before a-2, which matches message order while the numbers
        /// have one digit.
        /// </summary>
        private static string[] Subjects(string folder) =>
            Directory.GetFiles(folder, "*.eml").OrderBy(file => file).Select(file => MimeMessage.Load(file).Subject).ToArray();

        [Fact]
        public void MigrateWritesEachMessageAsEml()
        {
            string target = Mail.Folder();
            // Output lands in a folder named after the source file, target\a.mbox, with one .eml
            // for each message, and the log has to name the target.
            Export(Mail.Plain + Mail.Html, main => main.textLocation.Text = target, main => main.btnMigrate.PerformClick(), 2);
            Assert.Equal(new[] { "Plain hello", "HTML hello" }, Subjects(target + "\\a.mbox"));
            Assert.Contains(target, Mail.Log());
        }

        [Fact]
        public void MboxExportReadsBackAsTheSameMessages()
        {
            string target = Mail.Folder();
            Export(AllThree, main => main.textLocation.Text = target, main => main.btnExportMbox.PerformClick(), 2);
            // MimeKit's mbox parser has to find exactly three messages and then the end of the
            // stream, so no message may be merged, split or added.
            MimeParser parser = new MimeParser(File.OpenRead(target + "\\a.mbox"), MimeFormat.Mbox);
            string[] subjects = new string[3];
            for (int i = 0; i < 3; i++)
                subjects[i] = parser.ParseMessage().Subject;
            Assert.True(parser.IsEndOfStream);
            Assert.Equal(new[] { "Plain hello", "HTML hello", "Picture" }, subjects);
        }

        [Fact]
        public void MboxExportKeepsTheQuotingOfFromLines()
        {
            string target = Mail.Folder();
            // Mail.Plain already holds a line quoted as ">From": the export has to keep it quoted
            // once, without adding a second ">", and begin with a From_ separator line.
            Export(Mail.Plain, main => main.textLocation.Text = target, main => main.btnExportMbox.PerformClick(), 2);
            string mbox = File.ReadAllText(target + "\\a.mbox");
            Assert.StartsWith("From alice@example.com Mon Jan 01 10:00:00 2024\n", mbox);
            Assert.Contains("\n>From the mboxrd quoting.\n", mbox);
            Assert.DoesNotContain(">>From", mbox);
        }

        [Fact]
        public void MboxExportMakesAMissingOutputFolder()
        {
            // The target's last folder does not exist yet, and the export has to create it;
            // MimeMessage.Load on the mbox reads its first message.
            string target = Mail.Folder() + "\\new";
            Export(Mail.Plain, main => main.textLocation.Text = target, main => main.btnExportMbox.PerformClick(), 2);
            Assert.Equal("Plain hello", MimeMessage.Load(target + "\\a.mbox").Subject);
        }

        [Fact]
        public void PdfAndHtmlButtonsWriteTheirFiles()
        {
            string target = Mail.Folder();
            // The PDF button reads typeEnterTargetPathFolderBox and names files mailbox-number;
            // the header line shows up as the PDF string "(Subject: Plain hello)", and no HTML
            // file may be left beside the PDF.
            Export(Mail.Plain + Mail.Html, main => main.typeEnterTargetPathFolderBox.Text = target, main => main.btnPDF.PerformClick(), 2);
            string pdf = File.ReadAllText(target + "\\a.mbox\\a-1.pdf");
            Assert.StartsWith("%PDF-1.4", pdf);
            Assert.Contains("(Subject: Plain hello)", pdf);
            Assert.False(File.Exists(target + "\\a.mbox\\a-1.html"));

            // The same target is reused here: the plain message comes out inside a pre element,
            // and the HTML message keeps its own markup.
            Export(Mail.Plain + Mail.Html, main => main.typeEnterTargetPathFolderBox.Text = target, main => main.btnHTML.PerformClick(), 2);
            Assert.Contains("<pre>Hello Bob.", File.ReadAllText(target + "\\a.mbox\\a-1.html"));
            Assert.Contains("Hello <b>Bob</b> in HTML.", File.ReadAllText(target + "\\a.mbox\\a-2.html"));
        }

        [Fact]
        public void AFailureIsReportedOnlyForItsOwnRun()
        {
            string failing = Mail.Folder(), target = Mail.Folder();
            // A folder standing where the first run would write a-1.html makes that run fail.
            Directory.CreateDirectory(failing + "\\a.mbox\\a-1.html");
            Window.Run(window =>
            {
                window.LoadFiles(Mail.Write(Mail.Folder(), "a.mbox", Mail.Html));
                window.Main.ImportFilePathTxt.Text = failing;
                window.Main.btnDOC.PerformClick();
                window.WaitForBoxes(2);
                window.Main.ImportFilePathTxt.Text = target;
                window.Main.btnDOC.PerformClick();
                window.WaitForBoxes(3);
                // The extra second after the third box gives a late box from the first run time to
                // appear; the counts then show that only the second run reported success.
                DateTime end = DateTime.Now.AddSeconds(1);
                window.WaitFor(() => DateTime.Now > end);
                Assert.Equal(1, window.Boxes.Count(box => box == "Please check the converted files in the output folder."));
                Assert.Equal(3, window.Boxes.Count);
            });
        }

        [Fact]
        public void DocAndRtfButtonsWriteTheirFiles()
        {
            string target = Mail.Folder();
            // The DOC output keeps the HTML markup as it is.
            Export(Mail.Html, main => main.ImportFilePathTxt.Text = target, main => main.btnDOC.PerformClick(), 1);
            Assert.Contains("Hello <b>Bob</b> in HTML.", File.ReadAllText(target + "\\a.mbox\\a-1.doc"));

            // The RTF output drops the tags, so the body text appears without markup.
            Export(Mail.Html, main => main.ImportFilePathTxt.Text = target, main => main.btnRTF.PerformClick(), 1);
            string rtf = File.ReadAllText(target + "\\a.mbox\\a-1.rtf");
            Assert.StartsWith("{\\rtf1", rtf);
            Assert.Contains("Hello Bob in HTML.", rtf);
        }

        [Fact]
        public void MenuItemsWritePdfAndEml()
        {
            string target = Mail.Folder();
            // Both menu items read txtDestFile, and the second one, whatever its name says, is
            // expected to write .eml files.
            Export(Mail.Plain, main => main.txtDestFile.Text = target, main => main.exportMsgToPDFToolStripMenuItem.PerformClick(), 1);
            Assert.Contains("(Hello Bob.)", File.ReadAllText(target + "\\a.mbox\\a-1.pdf"));

            Export(Mail.Plain, main => main.txtDestFile.Text = target, main => main.exportNsfToPDFForIndexedItemsToolStripMenuItem.PerformClick(), 1);
            Assert.Equal(new[] { "Plain hello" }, Subjects(target + "\\a.mbox"));
        }

        [Fact]
        public void NsfExportMakesOneDocumentEachMessage()
        {
            string target = Mail.Folder();
            // The database is one text file, target\a.mbox.nsf, whose documents are split on blank
            // lines, and the log goes into target\a.mbox\ConvertStatusLog.txt.
            Export(AllThree, main => main.txtSelectedTargetFolder.Text = target, main => main.btnNSF.PerformClick(), 1);
            string[] documents = File.ReadAllText(target + "\\a.mbox.nsf").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(3, documents.Length);
            Assert.Contains("\nSubject: HTML hello\n", documents[1]);
            // Folder is the last item of each document because PutInFolder is called after the
            // other items are set.
            Assert.All(documents, document => Assert.EndsWith("\nFolder: a.mbox", document));
            Assert.Contains("Location of NSF file(s): " + target, File.ReadAllText(target + "\\a.mbox\\ConvertStatusLog.txt"));
        }

        [Fact]
        public void CompressSavesTheImagesAndLeavesThemUnzippedWithoutTheUnlock()
        {
            // The input folder does not exist before the job. Note that OPIM.TXT is checked as
            // input + "OPIM.TXT", which puts it beside the folder as "inOPIM.TXT".
            string input = Mail.Folder() + "\\in";
            Window window = Export(AllThree, main => main.txtInput.Text = input, main => main.btnCompressFile.PerformClick(), 1);
            // Without the unlock, the third message's image is saved byte for byte and no zip is
            // written.
            Assert.Equal(Convert.FromBase64String(Mail.Png), File.ReadAllBytes(input + "\\images\\a.mbox\\a-3-dot.png"));
            Assert.True(File.Exists(input + "\\source\\OPIM_source.INFO"));
            Assert.True(File.Exists(input + "OPIM.TXT"));
            Assert.False(File.Exists(input + "-images.zip"));
            Assert.EndsWith("under the folder " + input, window.Boxes[0]);
        }

        [Fact]
        public void ImagesOfTheSameNameAreKeptForEachMessage()
        {
            string input = Mail.Folder() + "\\in";
            // Two messages holding the same picture get their message number in the file name, so
            // both images survive.
            Export(Mail.Picture + Mail.Picture, main => main.txtInput.Text = input, main => main.btnCompressFile.PerformClick(), 1);
            Assert.Equal(new[] { "a-1-dot.png", "a-2-dot.png" }, Directory.GetFiles(input + "\\images\\a.mbox").Select(Path.GetFileName).OrderBy(name => name));
        }

        [Fact]
        public void CompressZipsTheImagesWhenUnlocked()
        {
            // Two calls to Mail.Folder give two separate folders, each ending in \in.
            string input = Mail.Folder() + "\\in", blocked = Mail.Folder() + "\\in";
            Directory.CreateDirectory(blocked + "-images.zip"); // a folder where the zip would go: writing it fails
            Window failed;
            // The flag is static, so finally has to clear it even when an Export throws; otherwise
            // later tests would run unlocked.
            Chilkat.StandIn.UnlockGranted = true;
            try
            {
                Export(AllThree, main => main.txtInput.Text = input, main => main.btnCompressFile.PerformClick(), 1);
                failed = Export(AllThree, main => main.txtInput.Text = blocked, main => main.btnCompressFile.PerformClick(), 1);
            }
            finally
            {
                Chilkat.StandIn.UnlockGranted = false;
            }
            // The zip holds names relative to the images folder, with forward slashes, and the
            // input folder is removed once the zip is written.
            using (ZipArchive zip = ZipFile.OpenRead(input + "-images.zip"))
            using (MemoryStream png = new MemoryStream())
            {
                zip.GetEntry("a.mbox/a-3-dot.png").Open().CopyTo(png);
                Assert.Equal(Convert.FromBase64String(Mail.Png), png.ToArray());
            }
            Assert.False(Directory.Exists(input));

            // When the zip cannot be written, the images stay where they are and the box still
            // names the blocked folder.
            Assert.True(File.Exists(blocked + "\\images\\a.mbox\\a-3-dot.png"));
            Assert.EndsWith("under the folder " + blocked, failed.Boxes[0]);
        }

        [Fact]
        public void BulkConvertMovesTheEmlAndMergesTheLogs()
        {
            string output = Mail.Folder();
            // With chkAllMboxesToOneFolder set, every .eml goes into ExportedData, and the
            // mailboxes' logs are merged into one file at the output root, with their LogFiles
            // folder removed.
            Export(Mail.Plain + Mail.Html, main => { main.txtOutputFolder.Text = output; main.chkAllMboxesToOneFolder.Checked = true; },
                main => main.btnBulkConvert.PerformClick(), 1);
            Assert.Equal(new[] { "Plain hello", "HTML hello" }, Subjects(output + "\\ExportedData"));
            Assert.False(Directory.Exists(output + "\\LogFiles"));
            string merged = Directory.GetFiles(output, "_RALRABEX_MigrationLogFile_EXP_*.log").Single();
            Assert.Contains("a.mbox: 2 items", File.ReadAllText(merged));
            // Windows refuses ":" in file names, so any time stamp in the merged log's name has to
            // avoid it.
            Assert.DoesNotContain(":", Path.GetFileName(merged)); // a name that Windows takes
        }

        // Each job, handed a mailbox that went missing after it was loaded, logs it, goes on with the next one and
        // ends with its "some items failed" box (the NSF job first shows its own error box).
        [Theory]
        [InlineData("btnMigrate", "textLocation", 3)]
        [InlineData("btnExportMbox", "textLocation", 3)]
        [InlineData("btnDOC", "ImportFilePathTxt", 2)]
        [InlineData("btnRTF", "ImportFilePathTxt", 2)]
        [InlineData("exportMsgToPDFToolStripMenuItem", "txtDestFile", 2)]
        [InlineData("exportNsfToPDFForIndexedItemsToolStripMenuItem", "txtDestFile", 2)]
        [InlineData("btnNSF", "txtSelectedTargetFolder", 3)]
        [InlineData("btnCompressFile", "txtInput", 2)]
        [InlineData("btnBulkConvert", "txtOutputFolder", 2)]
        [InlineData("btnBulkConvert2", "txtOutputFolder", 2)]
        public void AMailboxThatCannotBeReadIsReported(string button, string targetBox, int boxes)
        {
            // Both mailboxes are loaded before a.mbox is deleted, so the job still lists it but
            // cannot read it.
            string source = Mail.Folder(), target = Mail.Folder();
            Window.Run(window =>
            {
                window.LoadFiles(Mail.Write(source, "a.mbox", Mail.Plain), Mail.Write(source, "b.mbox", Mail.Plain));
                File.Delete(source + "\\a.mbox");
                // The controls are non-public fields, so they are reached by reflection, and
                // PerformClick is looked up on the runtime type because buttons and menu items
                // share no type that declares it.
                object Control(string name) => typeof(MainWindow).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window.Main);
                ((Control)Control(targetBox)).Text = target;
                Control(button).GetType().GetMethod("PerformClick").Invoke(Control(button), null);
                window.WaitForBoxes(boxes);
            });
            string log = Mail.Log();
            // Searching only the log text after the a.mbox failure proves that b.mbox was exported
            // afterwards.
            Assert.Contains("b.mbox: 1 items", log.Substring(log.IndexOf(source + "\\a.mbox failed: ")));
        }

        // A file whose name starts with ImportOutlookFilesLog.txt keeps the source's path in its database name; a
        // database that cannot be made there (its folder is missing) is reported too.
        [Fact]
        public void NsfExportReportsADatabaseItCannotMake()
        {
            string source = Mail.Folder();
            Window.Run(window =>
            {
                // The target is a subfolder that does not exist, so the database cannot be made,
                // and the second box has to be the partial-failure message.
                window.LoadFiles(Mail.Write(source, "ImportOutlookFilesLog.txt", Mail.Plain));
                window.Main.txtSelectedTargetFolder.Text = Mail.Folder() + "\\missing";
                window.Main.btnNSF.PerformClick();
                window.WaitForBoxes(2);
                Assert.Equal("Some items could not be exported. Please check the log file for details.", window.Boxes[1]);
            });
            Assert.Contains(source + "\\ImportOutlookFilesLog.txt failed: ", Mail.Log());
        }

        [Fact]
        public void BulkConvertToTarGzNeedsTheUnlock()
        {
            string output = Mail.Folder();
            // Without the unlock, the .eml files stay in the output folder and no .tar.gz is
            // written.
            Export(Mail.Plain, main => main.txtOutputFolder.Text = output, main => main.btnBulkConvert2.PerformClick(), 1);
            Assert.Equal(new[] { "Plain hello" }, Subjects(output + "\\a.mbox"));
            Assert.False(File.Exists(output + ".tar.gz"));

            Chilkat.StandIn.UnlockGranted = true;
            try
            {
                Export(Mail.Plain, main => main.txtOutputFolder.Text = output, main => main.btnBulkConvert2.PerformClick(), 1);
            }
            finally
            {
                Chilkat.StandIn.UnlockGranted = false;
            }
            // Once unlocked, the output folder is archived into output.tar.gz beside it and then
            // removed; entries use forward-slash relative names.
            Assert.False(Directory.Exists(output));
            using (TarInputStream tar = new TarInputStream(new GZipInputStream(File.OpenRead(output + ".tar.gz")), Encoding.UTF8))
            {
                Assert.Equal("a.mbox/a-1.eml", tar.GetNextEntry().Name);
                // MimeMessage.Load reads the first entry's data straight from the tar stream.
                Assert.Equal("Plain hello", MimeMessage.Load(tar).Subject);
            }
        }

        [Fact]
        public void AMessageThatFailsIsLoggedAndTheRestExport()
        {
            string target = Mail.Folder();
            // A folder standing at a-2.eml makes only the second message fail; the first and third
            // still export and the log names item 2 and its subject.
            Directory.CreateDirectory(target + "\\a.mbox\\a-2.eml");
            Window window = Export(AllThree, main => main.textLocation.Text = target, main => main.btnMigrate.PerformClick(), 3);
            Assert.Equal(new[] { "Plain hello", "Picture" }, Subjects(target + "\\a.mbox"));
            Assert.Contains("a.mbox: item 2 (HTML hello) failed", Mail.Log());
            Assert.Equal(3, window.Boxes.Count);
        }

        [Fact]
        public void APersonalFolderKeepsItsPathWhileOtherSourcesGetAFolderEach()
        {
            string source = Mail.Folder(), input = Mail.Folder() + "\\in";
            Window.Run(window =>
            {
                // A source named "Personal Folders.mbox" keeps its images directly under the input
                // folder, while b.mbox gets a folder under images.
                window.LoadFiles(Mail.Write(source, "Personal Folders.mbox", Mail.Picture), Mail.Write(source, "b.mbox", Mail.Picture));
                window.Main.txtInput.Text = input;
                window.Main.btnCompressFile.PerformClick();
                window.WaitForBoxes(1);
            });
            Assert.True(File.Exists(input + "\\Personal Folders.mbox\\Personal Folders-1-dot.png"));
            Assert.True(File.Exists(input + "\\images\\b.mbox\\b-1-dot.png"));
        }

        [Fact]
        public void OneFolderOptionsPutEveryMailboxTogether()
        {
            string input = Mail.Folder() + "\\in", output = Mail.Folder();
            // chkCreateCommonDir drops the per-mailbox folder, so images sit directly in images.
            Export(Mail.Picture, main => { main.txtInput.Text = input; main.chkCreateCommonDir.Checked = true; }, main => main.btnCompressFile.PerformClick(), 1);
            Assert.True(File.Exists(input + "\\images\\a-1-dot.png"));

            // Without chkAllMboxesToOneFolder, bulk convert writes each mailbox to its own folder
            // and makes no ExportedData.
            Export(Mail.Plain, main => main.txtOutputFolder.Text = output, main => main.btnBulkConvert.PerformClick(), 1);
            Assert.Equal(new[] { "Plain hello" }, Subjects(output + "\\a.mbox"));
            Assert.False(Directory.Exists(output + "\\ExportedData"));
        }
    }
}
