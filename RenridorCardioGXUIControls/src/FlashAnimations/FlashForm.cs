/*
 * Plays a Flash movie in a borderless, screen-sized form and closes the form once the movie
 * reaches its last frame. The background colour equals the TransparencyKey, so only the movie is
 * drawn. The frame total is read from the player when its ready state changes, and a 100 ms
 * Windows Forms timer polls the current frame until it equals that total minus one.
 */
using System;
using AxShockwaveFlashObjects;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Resources;

namespace Renridor.CardioGX.UI.Controls.FlashAnimations
{
    public class FlashForm : Form
    {
        /// <summary>
        /// Stays zero until the player reports ready state 4; while it is zero, ticks do nothing.
        /// </summary>
        int frameCount;

        private System.ComponentModel.IContainer components;

        private AxShockwaveFlashObjects.AxShockwaveFlash flashPlayer;

        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Last frame number seen by a poll; starting at -1 keeps it from matching before the first
        /// poll.
        /// </summary>
        private int lastFrame = -1;

        delegate void Empty();

        public FlashForm()
        {
            InitializeComponent();

            this.Top = 0;
            this.Left = 0;
            this.Height = Screen.PrimaryScreen.WorkingArea.Height;
            this.Width = Screen.PrimaryScreen.WorkingArea.Width;
            this.BackColor = Color.FromArgb(1, 1, 1);

            this.flashPlayer.OnReadyStateChange += new _IShockwaveFlashEvents_OnReadyStateChangeEventHandler(flashPlayer_OnReadyStateChange);
            // With looping off the movie stays on its final frame, so a later poll can observe it.
            this.flashPlayer.Loop = false;

            timer.Interval = 100;

            timer.Tick += new EventHandler(_timer_Tick);
        }

        private void flashPlayer_OnReadyStateChange(object sender, _IShockwaveFlashEvents_OnReadyStateChangeEvent e)
        {
            if (e.newState == 4 && frameCount == 0)
            {
                frameCount = this.flashPlayer.TotalFrames;
            }
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            if (frameCount != 0)
            {
                // Closing comes one tick after the final frame was recorded: with 50 frames, a
                // poll stores 49 and the next tick matches 50 - 1.
                if (lastFrame == frameCount - 1)
                {
                    this.timer.Stop();
                    //now do the invoke for closing the form.
                    this.Invoke(new Empty(this.Close));
                    return;
                }

                if (!this.IsDisposed)
                    lastFrame = this.flashPlayer.FrameNum;
            }
        }

        /// <summary>
        /// Loads into layer 0 and starts polling before playback begins.
        /// </summary>
        public void playFlash(string filename)
        {
            this.flashPlayer.LoadMovie(0, filename);
            this.timer.Start();
            this.flashPlayer.Play();
        }


        private void FlashForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Stops polling so no further tick reads the closed player.
            timer.Stop();
        }


        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlashForm));
            this.flashPlayer = new AxShockwaveFlashObjects.AxShockwaveFlash();
            ((System.ComponentModel.ISupportInitialize)(this.flashPlayer)).BeginInit();
            this.SuspendLayout();
            // 
            // flashPlayer
            // 
            resources.ApplyResources(this.flashPlayer, "flashPlayer");
            this.flashPlayer.Name = "flashPlayer";
            this.flashPlayer.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("flashPlayer.OcxState")));
            // 
            // FlashForm
            // 
            this.BackColor = System.Drawing.SystemColors.ActiveBorder;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.flashPlayer);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FlashForm";
            this.ShowInTaskbar = false;
            this.TransparencyKey = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(1)))), ((int)(((byte)(1)))));
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FlashForm_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.flashPlayer)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
