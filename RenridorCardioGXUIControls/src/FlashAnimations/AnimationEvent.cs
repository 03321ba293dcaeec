/*
 * Plays an animation file once after a delay, shown modally over a parent control. A
 * System.Timers.Timer raises EventStartProcessor on a thread-pool thread. The handler stops the
 * timer and, when it is off the parent's UI thread, calls itself again there through
 * Control.Invoke. On the UI thread it shows a FlashForm, wrapped in an AlphaForm when
 * UseAlphaBackground is set, if the file exists, then raises AnimationFinished. Start and Stop
 * only toggle the timer.
 */
using System;
using System.Timers;
using System.Windows.Forms;
using Renridor.CardioGX.UI.Controls.Dialogs;

namespace Renridor.CardioGX.UI.Controls.FlashAnimations
{
    class AnimationEvent
    {
        private string _animationFileName;
        private System.Timers.Timer _timer;
        private Control _parentControl;
        private bool useAlphaBackground = false;

        public string AnimationFileName
        {
            get { return _animationFileName; }
            set { _animationFileName = value; }
        }

        public double TimerInterval
        {
            get { return _timer.Interval; }
            set { _timer.Interval = value; }
        }

        public bool IsStarted
        {
            get { return _timer.Enabled; }
        }

        public bool UseAlphaBackground
        {
            get
            {
                return useAlphaBackground;
            }
            set
            {
                useAlphaBackground = value;
            }
        }

        public AnimationEvent(string animationFileName, int interval, Control parent)
        {
            _timer = new System.Timers.Timer();
            _timer.Enabled = false;
            _timer.Interval = interval;
            _animationFileName = animationFileName;
            _parentControl = parent;
            // AutoReset is true, but the handler stops the timer on every tick, so each Start
            // gives one playback.
            _timer.AutoReset = true;
            _timer.Elapsed += new ElapsedEventHandler(EventStartProcessor);
        }

        public void Start()
        {
            _timer.Enabled = true;
        }

        public void Stop()
        {
            _timer.Enabled = false;
        }
        
        public event EventHandler<EventArgs> AnimationFinished;

        private void EventStartProcessor(object sender, ElapsedEventArgs e)
        {
            _timer.Stop();
            // Elapsed arrives off the UI thread, so the first pass normally takes the else branch.
            if (_parentControl.InvokeRequired == false)
            {
                string fileName = _animationFileName;
                // A missing file skips playback but still raises AnimationFinished.
                if (System.IO.File.Exists(fileName))
                {
                    using (FlashForm flashForm = new FlashForm())
                    {
                        // With the alpha background, the AlphaForm wrapping the flash form is what
                        // gets shown modally.
                        if(useAlphaBackground)
                            using (AlphaForm alphaForm = new AlphaForm(flashForm))
                            {
                                flashForm.playFlash(fileName);
                                alphaForm.ShowDialog(_parentControl);
                            }
                        else
                        {
                            flashForm.playFlash(fileName);
                            flashForm.ShowDialog(_parentControl);
                        }
                    }
                }
                if (AnimationFinished != null)
                    AnimationFinished(this, EventArgs.Empty);
            }
            else
            {
                try
                {
                    // Invoke blocks until the UI-thread pass, including playback, completes. Any
                    // exception from it is only logged by stack trace, and AnimationFinished is
                    // then not raised.
                    _parentControl.Invoke(new ElapsedEventHandler(EventStartProcessor), new object[] { sender, e });
                    Renridor.CardioGX.Engine.Diagnostics.LogWriter.AddMessage("##_parentControl EventStartProcessor Invoked.");
                }
                catch (Exception ex)
                {
                    Renridor.CardioGX.Engine.Diagnostics.LogWriter.AddMessage("##EventStartProcessor exception: " + ex.StackTrace);
                }
            }

        }

    }
}
