using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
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
        private const string AllThree = Mail.Plain + Mail.Html + Mail.Picture;

        // Loads a.mbox (holding text) as a user loads chosen files, sets the target box, runs the job and waits for
        // its boxes.
        private static Window Export(string text, Action<MainWindow> setTarget, Action<MainWindow> start, int boxes)
        {
            string source = Mail.Folder();
            Window result = null;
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

        private static string[] Subjects(string folder) =>
            Directory.GetFiles(folder, "*.eml").OrderBy(file => file).Select(file => MimeMessage.Load(file).Subject).ToArray();

        [Fact]
        public void MigrateWritesEachMessageAsEml()
        {
            string target = Mail.Folder();
            Export(Mail.Plain + Mail.Html, main => main.textLocation.Text = target, main => main.btnMigrate.PerformClick(), 2);
            Assert.Equal(new[] { "Plain hello", "HTML hello" }, Subjects(target + "\\a.mbox"));
            Assert.Contains(target, Mail.Log());
        }
    }
}
