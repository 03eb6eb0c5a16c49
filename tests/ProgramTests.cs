/*
 * Tests the activation program end to end by running its Main on a background STA thread and
 * acting on each form it opens. Each test starts from an empty registry branch and an empty
 * appdata folder. Results are read back from the registry keys and the License.xml file the
 * program writes, and from message boxes it shows. Run hands the forms to the steps in the order
 * they open, so each test's steps must match the program's sequence of forms.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

namespace CvsActivation.Tests
{
    /// <summary>
    /// Each test runs Program.Main as the program does, with HOME and MONO_REGISTRY_PATH set by
    /// the test project to a folder of its own, and answers the forms that Main opens.
    /// </summary>
    public class ProgramTests
    {
        /// <summary>
        /// Main is non-public, so it is found and called through reflection.
        /// </summary>
        private static readonly MethodInfo Main = typeof(Activation).Assembly
            .GetType("CvsActivation.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
        private static readonly string AppData = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "appdata");
        /// <summary>
        /// This path exists only because the static constructor points Common AppData at AppData.
        /// </summary>
        private static readonly string LicenseFile = Path.Combine(AppData, "CADnorm", "License.xml");
        private const string Caption = "CADnorm CVS";

        /// <summary>
        /// Runs once before the first test. It copies the shell-folders values.xml from the build
        /// output into MONO_REGISTRY_PATH, with "/usr/share" replaced by AppData, so the program's
        /// Common AppData folder lands inside the test folder.
        /// </summary>
        static ProgramTests()
        {
            // The copy of stubs/registry, whose Common AppData points into the tests' folder.
            string shellFolders = Path.Combine("LocalMachine", "software", "microsoft", "windows",
                "currentversion", "explorer", "shell folders", "values.xml");
            string stub = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry", shellFolders));
            string copy = Path.Combine(Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH"), shellFolders);
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.WriteAllText(copy, stub.Replace("/usr/share", AppData));
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so this wipe runs before every test. Passing
        /// false makes the delete succeed when the key does not exist yet.
        /// </summary>
        public ProgramTests()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\FenraVan", false);
            if (Directory.Exists(AppData)) Directory.Delete(AppData, true);
        }

        /// <summary>
        /// Null when the key or value is absent, which is how a run that never set the code shows
        /// up.
        /// </summary>
        private static object CvsCode =>
            Registry.CurrentUser.OpenSubKey(@"Software\FenraVan\CADnorm")?.GetValue("CvsCode");

        private static string StoredRequest =>
            (string)Registry.CurrentUser.OpenSubKey(@"Software\FenraVan\CADnorm\Cvs")?.GetValue("Request");

        /// <summary>
        /// Runs Main on an STA thread and hands each form it opens, in turn, to the next step,
        /// on the form's own thread; returns once Main has returned.
        /// </summary>
        private static void Run(string[] args, params Action<Form>[] steps)
        {
            // Set on Main's thread and read by the polling loop below.
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                // Invoke wraps exceptions Main throws in a TargetInvocationException, so the inner
                // one is kept. The thread is a background thread, so a Main that never returns
                // does not keep the test process alive.
                try { Main.Invoke(null, new object[] { args }); }
                catch (Exception e) { error = e.InnerException ?? e; }
            }) { IsBackground = true };
            // WinForms and the clipboard both need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            List<Form> seen = new List<Form>();
            foreach (Action<Form> step in steps)
            {
                Form form = null;
                // Polls every 50 ms. Checking error first makes a Main that threw fail at once
                // instead of waiting the full 20 seconds.
                for (Stopwatch watch = Stopwatch.StartNew(); form == null; Thread.Sleep(50))
                {
                    Assert.Null(error);
                    Assert.True(watch.ElapsedMilliseconds < 20000, "no form was shown");
                    try
                    {
                        // Takes the newest visible form with a handle that no earlier step has
                        // received. A message box opened over the main form is therefore found
                        // after it.
                        form = Application.OpenForms.Cast<Form>()
                            .LastOrDefault(f => f.Visible && f.IsHandleCreated && !seen.Contains(f));
                    }
                    catch (InvalidOperationException)
                    {
                        // The list changed while it was read.
                    }
                }
                seen.Add(form);
                // Invoke runs the step on the form's own UI thread and blocks until it returns.
                form.Invoke(step, form);
            }
            // Once the last step closes its form, Main is expected to end within 20 seconds.
            Assert.True(thread.Join(20000), "Main did not return");
            Assert.Null(error);
        }

        private static Control Find(Form form, string name) => form.Controls.Find(name, true).Single();

        /// <summary>
        /// Joins the text of four boxes, for example txtReq1 to txtReq4, into one code.
        /// </summary>
        private static string Shown(Form form, string name) =>
            string.Concat(Enumerable.Range(1, 4).Select(i => Find(form, name + i).Text));

        private static void Click(Form form, string name) => ((Button)Find(form, name)).PerformClick();

        /// <summary>A step that reads a message box's text into the list and closes it.</summary>
        private static Action<Form> Message(List<string> messages) => form =>
        {
            // The caption is the form's Text. The body is read from the message box form's private
            // field msgbox_text.
            messages.Add(form.Text + ": " + form.GetType()
                .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
            form.Close();
        };

        [Fact]
        public void FirstStartShowsSerialOfThisVolumeAndKeepsRequestCode()
        {
            string serial = null, request = null, again = null;
            Run(new string[0], form =>
            {
                serial = Shown(form, "txtSerial");
                request = Shown(form, "txtReq");
                Click(form, "cmdCancel");
            });
            // A second start must show the same request code that the first start stored.
            Run(new string[0], form =>
            {
                again = Shown(form, "txtReq");
                Click(form, "cmdCancel");
            });

            // GetSerial's rule on the volume serial, the first 8 hex digits of the filesystem id.
            Process stat = Process.Start(new ProcessStartInfo("stat", "-f -c %i /")
                { RedirectStandardOutput = true, UseShellExecute = false });
            // Takes the upper 32 bits of the hex id that stat prints, as 8 uppercase hex digits.
            string volume = (Convert.ToUInt64(stat.StandardOutput.ReadToEnd().Trim(), 16) >> 32).ToString("X8");
            // Each character's code times 9 is written in hex. For example, '0' gives 48 × 9 =
            // 432, which is 1B0, and 'A' gives 65 × 9 = 585, which is 249. Eight characters give
            // 24 digits, and the first 16 are kept.
            string expected = string.Concat(volume.Select(c => ((int)c * 9).ToString("X"))).Substring(0, 16);
            Assert.Equal(expected, serial);
            Assert.Matches("^[0-9A-F]{16}$", request);
            Assert.Equal(request, StoredRequest);
            Assert.Equal(request, again);
        }

        [Fact]
        public void CopyButtonsCopyCodesAndPasteButtonPastes()
        {
            string serial = null, request = null, copiedSerial = null, copiedRequest = null, pasted = null;
            Run(new string[0], form =>
            {
                serial = Shown(form, "txtSerial");
                request = Shown(form, "txtReq");
                Click(form, "cmdSerial");
                copiedSerial = Clipboard.GetText();
                Click(form, "cmdReq");
                copiedRequest = Clipboard.GetText();
                Clipboard.SetText("0123-4567");
                Click(form, "cmdDef");
                pasted = Find(form, "txtDef1").Text;
                Click(form, "cmdCancel");
            });

            Assert.Equal(serial, copiedSerial);
            Assert.Equal(request, copiedRequest);
            Assert.Equal("0123-4567", pasted);
        }

        [Theory]
        [InlineData("0123456789ABCDEF")]
        [InlineData("")]
        public void WrongCodeIsRefused(string code)
        {
            List<string> messages = new List<string>();
            // With the "Cvs" arguments, a refusal is also expected to record -1 as CvsCode.
            Run(new[] { "Cvs", "7" }, form =>
            {
                Find(form, "txtDef1").Text = code;
                Click(form, "cmdValid");
            }, Message(messages));

            // Exactly one message box, and no license file, may result.
            Assert.Equal(new[] { Caption + ": Code d'activation non valide" }, messages);
            Assert.False(File.Exists(LicenseFile));
            Assert.Equal(-1, CvsCode);
        }

        [Fact]
        public void CancelRecordsMinusOneOnlyWhenCalledAsCvs()
        {
            // Cancelling without arguments leaves CvsCode unset.
            Run(new string[0], form => Click(form, "cmdCancel"));
            Assert.Null(CvsCode);

            Run(new[] { "Cvs", "7" }, form => Click(form, "cmdCancel"));
            Assert.Equal(-1, CvsCode);
        }

        [Theory]
        [InlineData("FEDCBA9876543210", "FEDCBA9876543210")]
        [InlineData("FEDCBA98", null)]
        public void StoredLicenceThatDoesNotMatchShowsFormAgain(string fileRequest, string expected)
        {
            Run(new string[0], form => Click(form, "cmdCancel"));
            // A full 16-digit Request in the file is expected to be shown as it is. The 8-digit
            // one instead falls back to the request stored by the first run.
            expected = expected ?? StoredRequest;
            Directory.CreateDirectory(Path.GetDirectoryName(LicenseFile));
            // Writes an activation code that does not match, under CADnorm/Cvs/Codes.
            new XElement("CADnorm", new XElement("Cvs", new XElement("Codes",
                new XAttribute("Activation", "0123456789ABCDEF"),
                new XAttribute("Request", fileRequest)))).Save(LicenseFile);

            string request = null;
            Run(new string[0], form =>
            {
                request = Shown(form, "txtReq");
                Click(form, "cmdCancel");
            });

            Assert.Equal(expected, request);
        }
    }
}
