/*
 * Checks single controls and pages in isolation. Dialogs are answered from their own Shown event,
 * selection and value events are counted, and the exercise page is hosted in a visible form with
 * the shared online session so its player tiles fill with live heart rates. All walks every
 * descendant depth first, so controls are found by type or text without knowing the layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Renridor.CardioGX.Engine;
using Renridor.CardioGX.UI.Controls;
using Renridor.CardioGX.UI.Controls.Dialogs;
using Renridor.CardioGX.UI.Controls.UserControls;
using Renridor.CardioGX.UI.SessionTool.SelectSession;
using Xunit;

namespace CardioGX.Tests
{
    public class UiControlsTests
    {
        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        [Theory]
        [InlineData("btnYes", DialogResult.Yes)]
        [InlineData("btnNo", DialogResult.No)]
        public void YesNoDialogReturnsTheButtonPressed(string button, DialogResult expected)
        {
            using (var dialog = new DialogForm(DialogFormButtons.YesNo))
            {
                dialog.DialogText = "Stop training session?";
                // Shown fires once the modal loop runs, so the click closes the dialog and
                // ShowDialog returns that button's result.
                dialog.Shown += (sender, e) => ((Button)dialog.Controls.Find(button, true).Single()).PerformClick();
                Assert.Equal(expected, dialog.ShowDialog());
            }
        }

        [Fact]
        public void SelectSessionControlReportsThePickedIndex()
        {
            var control = new SelectSessionControl { SessionInfo = new List<string> { "09:00 Spinning", "18:00 Circuit" } };
            // -2 is not an index the control reports for its two items, so reading 1 proves the
            // event fired.
            int picked = -2;
            control.SelectedIndexChanged += (sender, e) => picked = ((SelectSessionControl)sender).SelectedIndex;

            control.SelectedIndex = 1;

            Assert.Equal(1, picked);
        }

        [Fact]
        public void SelectPageOpensWithItsResources()
        {
            var page = new PageSelectSession();
            page.UpdateSessions(new List<string> { "09:00 Spinning" });
            page.ShowConnectionToBaseStation(1, BaseStationConnectionState.Ok);

            Assert.Equal(BaseStationConnectionState.Ok, page.BaseStationConnectionState);
            Assert.Contains(All(page), c => c.Text == "Next");
        }

        [Fact]
        public void SelectPagePlaysTheAnimationInTheSettingsLanguage()
        {
            var page = new PageSelectSession();
            page.PlayAnimation("intro.swf");

            // Only the file name and the lan query key are checked, not the language value.
            Assert.StartsWith("intro.swf?lan=", All(page).OfType<AxShockwaveFlashObjects.AxShockwaveFlash>().Single().Movie);
        }

        [Fact]
        public void NumericUpDownRaisesValueChangedOnceForEachUserChangeAndNotForCode()
        {
            var upDown = new Renridor.CardioGX.UI.Controls.CommonControls.NumericUpDown();
            int raised = 0;
            upDown.ValueChanged += (sender, e) => raised++;

            // Setting Value from code raises nothing; UpButton raises once and typing 9 into
            // Controls[1] raises again, giving 2.
            upDown.Value = 5;
            Assert.Equal(0, raised);
            upDown.UpButton();
            upDown.Controls[1].Text = "9";
            Assert.Equal(9, upDown.Value);
            Assert.Equal(2, raised);
        }

        [Fact]
        public void SportZoneKeepsTheLowValueTheUserStepsToWithNoOneListening()
        {
            var zone = new SportZone();
            zone.ReInit("Hard", Color.Red, SportZone.SportZoneValueType.HR, 100, 90, 80);

            // Steps down the NumericUpDown showing 80, the last value given to ReInit, to 79;
            // SportZoneLowValue must follow with no handler attached.
            All(zone).OfType<System.Windows.Forms.NumericUpDown>().Single(n => n.Value == 80).DownButton();

            Assert.Equal(79, zone.SportZoneLowValue);
        }

        [Fact]
        public void ExercisePageShowsEachPlayersHeartRateAndZone()
        {
            // Reuses Hardware's online session, with players 41 and 42 on transmitters 1 and 2.
            Renridor.CardioGX.Engine.OnlineMode.IPlayer[] players = Hardware.OnlineSession();
            var page = new PageExercise { Dock = DockStyle.Fill };
            var form = new Form { Size = new Size(1024, 768) };
            form.Controls.Add(page);
            form.Show();
            page.InitOnlineSession(MMU.Instance.HardwareManager, MMU.Instance.OnlineModeManager,
                new OnlineSessionInfo("Spinning", new[] { Color.Red, Color.Green }, new Bitmap[0], false));
            page.InitOnlinePlayers(players);

            // A tile shows a heart rate when any of its labels parses as an integer strictly
            // between 80 and 180.
            Func<Control, bool> showsHeartRate = tile => All(tile).OfType<Label>().Any(l => { int hr; return int.TryParse(l.Text, out hr) && hr > 80 && hr < 180; });
            // A tile is a Panel directly holding a label that ends with one of the two player
            // names.
            Func<List<Control>> tiles = () => All(page).Where(c => c is Panel && c.Controls.OfType<Label>().Any(l => l.Text.EndsWith("Player 41") || l.Text.EndsWith("Player 42"))).ToList();
            DateTime end = DateTime.Now.AddSeconds(40);
            // Pumps messages until both tiles exist and show a heart rate, or for at most 40 s.
            while (DateTime.Now < end && !(tiles().Count == 2 && tiles().All(showsHeartRate)))
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            List<Control> shown = tiles();
            // Page, form and online session are closed before asserting, so a failure leaves none
            // of them open for later tests.
            page.ClosePage();
            form.Close();
            Hardware.EndOnlineSession();

            Assert.Equal(2, shown.Count);
            Assert.All(shown, tile => Assert.True(showsHeartRate(tile)));
            // Compared as ARGB because Color equality also compares names, and each tile must
            // carry one of the session's two zone colours.
            Assert.All(shown, tile => Assert.Contains(tile.BackColor.ToArgb(), new[] { Color.Red.ToArgb(), Color.Green.ToArgb() }));
        }
    }
}
