/*
 * Drives the exercise page end to end in a real window. The constructor starts the shared
 * hardware, hosts the page in a form and wires a controller to a model backed by the server
 * client. It also starts a UI timer that answers any visible dialog. Each test opens a session
 * through the controller and pumps the message loop until the page has loaded. It then clicks the
 * page's own buttons by their text and reloads the server's XML data file to check uploaded
 * results and the session's Running flag. _back, set by the page's Back event, and the dialog
 * texts the timer collects are the state shared across these steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Renridor.CardioGX.UI.Controls;
using Renridor.CardioGX.UI.Controls.Dialogs;
using Renridor.CardioGX.UI.Controls.UserControls;
using Renridor.CardioGX.UI.SessionTool.Exercise;
using Xunit;

namespace CardioGX.Tests
{
    /// <summary>
    /// Sessions run on the exercise page through the ExerciseController, with the engine, the
    /// simulated hardware and the server stand-in; the user's clicks are the page's own buttons and
    /// dialogs are answered as they open.
    /// </summary>
    public class ExerciseTests : IDisposable
    {
        readonly Form _form = new Form { Size = new Size(1024, 768) };
        readonly PageExercise _page = new PageExercise { Dock = DockStyle.Fill };
        readonly ExerciseController _controller;
        /// <summary>
        /// A Windows Forms timer, so its Tick runs inside the message loop that Pump drives with
        /// DoEvents, including while a modal dialog runs its own loop.
        /// </summary>
        readonly System.Windows.Forms.Timer _answer = new System.Windows.Forms.Timer { Interval = 200 };
        readonly List<string> _dialogs = new List<string>();
        /// <summary>
        /// Set by the page's Back event; Closed waits on it, and the tests assert it to show the
        /// page really went back.
        /// </summary>
        bool _back;

        public ExerciseTests()
        {
            Hardware.Start();
            _form.Controls.Add(_page);
            _form.Show();
            _page.Back += (sender, e) => _back = true;
            _controller = new ExerciseController(_page, new ExerciseModel(Server.Client()));
            _answer.Tick += (sender, e) =>
            {
                // ToList copies the open forms first, because clicking an answer closes a dialog
                // and changes Application.OpenForms during the loop.
                foreach (DialogForm dialog in Application.OpenForms.OfType<DialogForm>().Where(d => d.Visible).ToList())
                {
                    _dialogs.Add(dialog.DialogText);
                    // Only the upload-failed question takes RetryAnswer; every other dialog is
                    // answered with Yes.
                    bool retry = dialog.DialogText == Renridor.CardioGX.UI.SessionTool.GalaxyUIStrings.str_hr_data_transfer_failed_text;
                    // Find searches nested controls; First with Visible skips hidden buttons of
                    // that name and throws if none is visible.
                    Button answer = dialog.Controls.Find(retry ? RetryAnswer : "btnYes", true).OfType<Button>().First(b => b.Visible);
                    answer.PerformClick();
                }
            };
            _answer.Start();
        }

        /// <summary>The answer to the upload's retry/delete question; every other question gets Yes.</summary>
        string RetryAnswer { get; set; } = "btnYes";

        public void Dispose()
        {
            _answer.Stop();
            _form.Close();
        }

        /// <summary>
        /// Runs queued messages, timer ticks and dialog answers every 50 ms until the condition
        /// holds or time runs out, then returns without failing, so the assertions that follow
        /// decide. Passing () =&gt; false simply waits the full time.
        /// </summary>
        static void Pump(Func<bool> until, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!until() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        void Click(string text)
        {
            // Controls walks depth first, so the first button anywhere under the page with exactly
            // this text is clicked; First throws when there is none.
            Control button = Controls(_page).First(c => c is Button && c.Text == text);
            ((Button)button).PerformClick();
        }

        /// <summary>
        /// Lazily yields every descendant, each parent before its children, so every call sees the
        /// current control tree.
        /// </summary>
        static IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in Controls(child))
                    yield return grandChild;
            }
        }

        static XElement Session(int id)
        {
            // Reloads the file on each call to see what the server has written since; Single
            // throws if the Id is missing or repeated.
            return XDocument.Load(Server.DataFile).Root.Elements("Session").Single(s => (int)s.Attribute("Id") == id);
        }

        static XElement SessionType()
        {
            return XDocument.Load(Server.DataFile).Root.Element("SessionType");
        }

        static List<XElement> Results(int sessionId)
        {
            return XDocument.Load(Server.DataFile).Root.Elements("Result").Where(r => (int)r.Attribute("SessionId") == sessionId).ToList();
        }

        /// <summary>
        /// Back on the select page, as the program does when the exercise page closes.
        /// </summary>
        void Closed()
        {
            // Waits up to 20 s for Back, then closes the controller either way; the tests assert
            // _back because this does not fail on its own.
            Pump(() => _back, 20);
            _controller.Close();
        }

        void RunSession(int sessionId, int seconds)
        {
            // Reset so a Back from an earlier run does not count for this one.
            _back = false;
            _controller.Open(sessionId);
            // The page counts as loaded once at least two labels mention kcal; after 30 s Start is
            // clicked regardless.
            Pump(() => Controls(_page).OfType<Label>().Count(l => l.Text.Contains("kcal")) >= 2, 30);
            Click("Start");
            Pump(() => false, seconds);
        }

        [Fact]
        public void ARunSessionUploadsEachParticipantsResultsAndASecondUploadIsRefused()
        {
            // 25 s of exercise gives each participant heart rate and calorie data to upload.
            RunSession(2, 25);
            Click("Stop");
            // The Stop button turning disabled marks the stop as handled; the further 6 s lets the
            // summary rows and the upload finish.
            Pump(() => !Controls(_page).Any(c => c is Button && c.Text == "Stop" && c.Enabled), 5);
            Pump(() => false, 6);
            // Read before Back leaves the page; ToDictionary throws if two summary rows share a
            // zone name.
            Dictionary<string, string> rows = Controls(_page).OfType<SportZoneSummaryRowControl>()
                .ToDictionary(r => r.SummaryData.Name, r => r.Controls.Find("lblSportZoneLimits", true).Single().Text);
            Click("Back");
            Closed();

            Assert.NotEmpty(rows);
            Dictionary<string, string> limits = SessionType().Elements("Zone")
                .ToDictionary(z => (string)z.Attribute("Name"), z => (string)z.Attribute("Lower") + " - " + (string)z.Attribute("Upper") + "%");
            Assert.All(rows, row => Assert.Equal(limits[row.Key], row.Value));
            List<XElement> results = Results(2);
            // The collected dialog texts are the failure message, showing which questions were
            // asked if the page never went back.
            Assert.True(_back, string.Join(" | ", _dialogs));
            Assert.Equal(new[] { 1, 2 }, results.Select(r => (int)r.Attribute("ExerciserId")).OrderBy(id => id));
            Assert.All(results, r => Assert.InRange((int)r.Attribute("HRAvg"), 85, 175));
            Assert.All(results, r => Assert.True((int)r.Attribute("KCal") > 0));
            Assert.False((bool)Session(2).Attribute("Running"));

            // Second run of the same session: answering No to the upload-failed question leaves
            // the results at the first run's two.
            RetryAnswer = "btnNo";
            _dialogs.Clear();
            RunSession(2, 4);
            Click("Stop");
            Pump(() => false, 8);
            Click("Back");
            Closed();

            Assert.Contains(_dialogs, text => text == Renridor.CardioGX.UI.SessionTool.GalaxyUIStrings.str_hr_data_transfer_failed_text);
            Assert.Equal(2, Results(2).Count);
            Assert.True(_back);
        }

        [Fact]
        public void AnOpenedSessionShowsItsSessionTypesAdvertisementsFittedToTheBox()
        {
            _back = false;
            _controller.Open(1);
            // Single throws unless the page holds exactly one ScrollableImage.
            ScrollableImage box = Controls(_page).OfType<ScrollableImage>().Single();
            Pump(() => box.Images.Count > 0, 30);
            List<Image> shown = box.Images.ToList();
            Click("Back");
            Closed();

            List<Bitmap> sent = SessionType().Elements("Advertisement")
                .Select(a => new Bitmap(new MemoryStream(Convert.FromBase64String((string)a.Attribute("Image"))))).ToList();
            Assert.Equal(3, shown.Count);
            for (int i = 0; i < sent.Count; i++)
            {
                var image = (Bitmap)shown[i];
                // One side must equal the box's client size less 2 pixels; the image size is the
                // failure message.
                Assert.True(image.Width == box.ClientSize.Width - 2 || image.Height == box.ClientSize.Height - 2, image.Size.ToString());
                // Compares the source's corner pixel with the shown image's centre, so the check
                // holds only where the source has one colour at both.
                Assert.Equal(sent[i].GetPixel(0, 0), image.GetPixel(image.Width / 2, image.Height / 2));
            }
        }

        [Fact]
        public void BackingOutOfARunningSessionUploadsNothingAndResetsItsStatus()
        {
            RunSession(3, 4);
            // Read while the session runs, before Back resets the flag.
            bool runningOnServer = (bool)Session(3).Attribute("Running");
            Click("Back");
            Closed();

            Assert.True(runningOnServer);
            Assert.True(_back);
            Assert.Empty(Results(3));
            Assert.False((bool)Session(3).Attribute("Running"));
        }
    }
}
