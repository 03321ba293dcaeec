/*
 * Shows a borderless, screen-sized dimming form that fades in, lets a derived form show a child
 * dialog, then fades out and closes with that child's result. On Shown a thread-pool timer raises
 * opacity step by step, and when it ends the ShowChild event fires so a subscriber can open the
 * child. When the child closes, ChildClosed stores its DialogResult and a second timer lowers
 * opacity, after which the form takes that result and closes. Both timers marshal each tick to the
 * UI thread and share one step counter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Timers;
using LogWriterClass = Renridor.CardioGX.Engine.Diagnostics.LogWriter;
using Renridor.CardioGX.Engine;

namespace Renridor.CardioGX.UI.Controls.Dialogs
{
    public class AlphaFormBase : Form
    {

        #region Local Variables

        /// <summary>
        /// Step number shared by both fades; it starts at 1 and is reset to 1 when either fade
        /// ends, so the fade-out begins at step 1 only if the fade-in has already finished.
        /// </summary>
        private int counter = 1;
        /// <summary>
        /// Designer opacity (0.7), saved before the form is hidden; every fade step is a fraction
        /// of it.
        /// </summary>
        private double _oldOpacity;

        /// <summary>
        /// Lengths and intervals are in milliseconds, and their ratio sets the step count: 100 / 30
        /// makes the stop test counter &gt;= 3.33, so each fade ends on its fourth tick.
        /// </summary>
        private double StartAnimationLength = 100;

        private double StartAnimationInterval = 30;

        private double EndAnimationLength = 100;
        private double EndAnimationInterval = 30;

        private System.ComponentModel.IContainer components;

        public AlphaFormBase()
        {
            InitializeComponent();

            this.Left = 0;
            this.Top = 0;
            this.Height = Screen.PrimaryScreen.WorkingArea.Height;
            this.Width = Screen.PrimaryScreen.WorkingArea.Width;

            _oldOpacity = this.Opacity;
            // Starts fully transparent so the first visible frame is the start of the fade-in.
            this.Opacity = 0;
        }

        protected void AlphaForm_Shown(object sender, EventArgs e)
        {
            AnimateStart();
        }

        EventHandler showChildHandler;
        /// <summary>
        /// Raised when the fade-in ends. Add and remove repeat the compare-exchange until no other
        /// thread changed the delegate between the read and the swap, so concurrent subscriptions
        /// are not lost.
        /// </summary>
        protected event EventHandler ShowChild
        {
            add
            {
                EventHandler handler;
                EventHandler comparandHandler;
                do
                {
                    handler = showChildHandler;
                    comparandHandler = handler;
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>
                        (ref showChildHandler, (EventHandler)Delegate.Combine(handler, value), comparandHandler);
                } while (handler != comparandHandler);
            }
            remove
            {
                EventHandler handler;
                EventHandler comparandHandler;
                do
                {
                    handler = showChildHandler;
                    comparandHandler = handler;
                    handler = System.Threading.Interlocked.CompareExchange<EventHandler>
                        (ref showChildHandler, (EventHandler)Delegate.Remove(handler, value), comparandHandler);
                } while (handler != comparandHandler);
            }
        }

        private void OnStartAnimationFinished()
        {
            if (showChildHandler != null)
            {
                showChildHandler(this, EventArgs.Empty);
            }
        }
        #endregion

        /// <summary>
        /// Keeps the child's result for OnEndAnimationFinished, then starts the fade-out.
        /// </summary>
        protected void ChildClosed(object sender, Renridor.CardioGX.Engine.EventArgs<DialogResult> e)
        {
            childDialogResult = e.Value;
            AnimateEnd();
        }

        private void OnEndAnimationFinished()
        {
            // Passes the child's result on to whoever opened this form before closing it.
            this.DialogResult = childDialogResult;
            this.Close();
        }

        DialogResult childDialogResult;

        private void ChildShownEventHandler(object sender, EventArgs e)
        {
            this.Opacity = this._oldOpacity;
        }

        System.Timers.Timer startAnimationTimer;
        System.Timers.Timer endAnimationTimer;

        #region Animation functions

        private void AnimateStart()
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the tick
            // handlers check InvokeRequired.
            startAnimationTimer = new System.Timers.Timer(StartAnimationInterval);
            startAnimationTimer.Elapsed += new ElapsedEventHandler(startAnimation_Elapsed);
            startAnimationTimer.AutoReset = true;
            startAnimationTimer.Start();
        }

        private void AnimateEnd()
        {
            endAnimationTimer = new System.Timers.Timer(EndAnimationInterval);
            endAnimationTimer.Elapsed += new ElapsedEventHandler(endAnimation_Elapsed);
            endAnimationTimer.AutoReset = true;
            endAnimationTimer.Start();
        }

        private void startAnimation_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (!this.InvokeRequired)
                {
                    // Factor counter*30/100 is 0.3, 0.6, 0.9, 1.2 on ticks 1 to 4; times the saved
                    // 0.7 that gives 0.21, 0.42, 0.63, then 0.84 on the tick that stops the timer.
                    this.Opacity = _oldOpacity * (counter * StartAnimationInterval / StartAnimationLength);
                    if (counter >= StartAnimationLength / StartAnimationInterval)
                    {
                        startAnimationTimer.Stop();
                        counter = 1;
                        OnStartAnimationFinished();
                    }
                    else
                    {
                        counter++;
                    }
                }
                else
                {
                    // Re-runs this handler synchronously on the UI thread with the same arguments,
                    // because Opacity must be set there.
                    this.Invoke(new ElapsedEventHandler(startAnimation_Elapsed), new object[] { sender, e });
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged; the timer keeps running and the next tick tries
                // again.
                LogWriterClass.AddMessage("Exception in startAnimation_Elapsed: " + ex.Message);
            }

        }

        private void endAnimation_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (!this.InvokeRequired)
                {
                    // Factor 1 - counter*0.3 is 0.7, 0.4, 0.1 on ticks 1 to 3; the fourth tick
                    // stops the timer and closes the form.
                    this.Opacity = _oldOpacity * (1.0 - counter * EndAnimationInterval / EndAnimationLength);
                    if (counter >= EndAnimationLength / EndAnimationInterval)
                    {
                        endAnimationTimer.Stop();
                        counter = 1;
                        OnEndAnimationFinished();
                    }
                    else
                    {
                        counter++;
                    }
                }
                else
                {
                    this.Invoke(new ElapsedEventHandler(endAnimation_Elapsed), new object[] { sender, e });
                }
            }
            catch (Exception ex)
            {
                LogWriterClass.AddMessage("Exception in endAnimation_Elapsed: " + ex.Message);
            }
        }
        #endregion

        #region Windows Form code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }



        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // AlphaForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(292, 269);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "AlphaForm";
            this.Opacity = 0.7;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AlphaForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Shown += new System.EventHandler(this.AlphaForm_Shown);
            this.ResumeLayout(false);

        }
        #endregion


        #endregion
    }
}
