/*
 * Holds the settings for one online session: a name, an array of colors, an array of bitmaps and a
 * flag, all fixed at construction and exposed read-only. The arrays are stored and returned as the
 * same instances, so a caller who changes their elements changes what every getter sees.
 */
using System;
using System.Drawing;

namespace Renridor.CardioGX.UI.Controls
{
    public class OnlineSessionInfo
    {
        private string _sessionName;
        private Color[] _sportZonesColor;
        private Bitmap[] _advertisements;
        private bool _highlightInstructor;

        /// <summary>
        /// Both arrays must be non-null or ArgumentNullException is thrown, with advertisements
        /// checked first; sessionName is not checked and may be null.
        /// </summary>
        public OnlineSessionInfo(string sessionName, Color[] sportZonesColor,
            Bitmap[] advertisements, bool highlightInstructor)
        {
            if (advertisements == null)
            {
                throw new ArgumentNullException("advertisements");
            }
            if (sportZonesColor == null)
            {
                throw new ArgumentNullException("sportZonesColor");
            }
            _sessionName = sessionName;
            _sportZonesColor = sportZonesColor;
            _advertisements = advertisements;
            _highlightInstructor = highlightInstructor;
        }

        public string Name
        {
            get { return (this._sessionName); }
        }

        public Color[] SportZonesColor
        {
            get { return (this._sportZonesColor); }
        }

        public Bitmap[] Advertisements
        {
            get { return (this._advertisements); }
        }

        public bool HighlightInstructor
        {
            get { return (this._highlightInstructor); }
        }
    }
}
