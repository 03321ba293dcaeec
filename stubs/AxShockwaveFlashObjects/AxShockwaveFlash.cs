// STAND-IN: the Flash player ActiveX control (Flash.ocx through its AxHost wrapper). Mono cannot
// host an ActiveX control (an AxHost throws when its handle is created) and the player is a
// renderer outside this program, so this plain control takes its place: it keeps the movie it is
// given, plays nothing and shows nothing, and reports the movie loaded and played to its end at once.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace AxShockwaveFlashObjects
{
    public class _IShockwaveFlashEvents_OnReadyStateChangeEvent
    {
        public int newState;

        public _IShockwaveFlashEvents_OnReadyStateChangeEvent(int newState)
        {
            this.newState = newState;
        }
    }

    public delegate void _IShockwaveFlashEvents_OnReadyStateChangeEventHandler(object sender, _IShockwaveFlashEvents_OnReadyStateChangeEvent e);

    public class AxShockwaveFlash : Control, ISupportInitialize
    {
        /// <summary>Ready state of a loaded movie.</summary>
        const int READY_STATE_COMPLETE = 4;

        bool _playing;

        public event _IShockwaveFlashEvents_OnReadyStateChangeEventHandler OnReadyStateChange;

        /// <summary>The saved control state from the designer; nothing reads it.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AxHost.State OcxState { get; set; }

        [DefaultValue(true)]
        public bool Loop { get; set; } = true;

        /// <summary>The movie last loaded.</summary>
        public string Movie { get; private set; }

        /// <summary>A movie here is a single frame.</summary>
        public int TotalFrames
        {
            get { return Movie == null ? 0 : 1; }
        }

        /// <summary>Once played, the movie stands on its last frame.</summary>
        public int FrameNum
        {
            get { return _playing ? TotalFrames - 1 : 0; }
        }

        public void LoadMovie(int layer, string url)
        {
            Movie = url;
            _playing = false;
            if (OnReadyStateChange != null)
                OnReadyStateChange(this, new _IShockwaveFlashEvents_OnReadyStateChangeEvent(READY_STATE_COMPLETE));
        }

        public void Play()
        {
            _playing = Movie != null;
        }

        public void Stop()
        {
            _playing = false;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
