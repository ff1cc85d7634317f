using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// All tests share one UI thread, the log and the stand-ins' settings, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PSTConverterWizard.Tests
{
    // Runs a test against a shown MainWindow on the one UI thread that all tests share. A WinForms timer closes each
    // other form as it opens (the jobs end in modal message boxes) and keeps its text in Boxes.
    internal sealed class Window
    {
        private static readonly Control Host = StartUiThread();
        internal readonly List<string> Boxes = new List<string>();
        internal MainWindow Main;
        private readonly HashSet<Form> closed = new HashSet<Form>();
        private string fileNamesToType;

        private static Control StartUiThread()
        {
            Control host = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                host = new Control();
                host.CreateControl();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            return host;
        }

        internal static void Run(Action<Window> body)
        {
            Exception failure = null;
            Host.Invoke(new Action(() =>
            {
                Window window = new Window { Main = new MainWindow() };
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                try
                {
                    window.Main.Show();
                    timer.Tick += (sender, e) => window.CloseOthers();
                    timer.Start();
                    body(window);
                }
                catch (Exception ex)
                {
                    failure = ex;
                }
                timer.Dispose();
                window.Main.Dispose();
            }));
            if (failure != null)
                ExceptionDispatchInfo.Capture(failure).Throw();
        }

        private void CloseOthers()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form != Main && form.Visible && closed.Add(form)).ToList())
            {
                if (fileNamesToType != null && form.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm")
                {
                    // The Files... dialog: type the names into its file name box and press Open.
                    ((ComboBox)Private(typeof(FileDialog), "fileNameComboBox").GetValue(Main.openFileDialog1)).Text = fileNamesToType;
                    fileNamesToType = null;
                    ((Button)Private(typeof(FileDialog), "openSaveButton").GetValue(Main.openFileDialog1)).PerformClick();
                    continue;
                }
                FieldInfo text = Private(form.GetType(), "msgbox_text");
                lock (Boxes)
                    Boxes.Add(text == null ? form.Text : (string)text.GetValue(form));
                form.BeginInvoke(new Action(form.Close));
            }
        }

        private static FieldInfo Private(Type type, string name) => type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);

        // Pumps the window's messages until done holds.
        internal void WaitFor(Func<bool> done, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Boxes so far: " + string.Join(" | ", Boxes));
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        internal void WaitForBoxes(int count, int seconds = 60) => WaitFor(() => Boxes.Count >= count, seconds);

        // Chooses files with the Files... button, typing them into its dialog as a user types them, and loads them.
        internal void LoadFiles(params string[] paths)
        {
            fileNamesToType = string.Join(" ", paths.Select(path => "\"" + path + "\""));
            Main.btnFiles.PerformClick();
            Assert.Null(fileNamesToType);
        }
    }
}
