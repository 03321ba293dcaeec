/*
 * Holds the values for one sport zone summary row: a name, the lower and upper limits, a colour,
 * and the time spent in the zone both as a percentage and as a TimeSpan. The values are set only
 * through the full constructor and are exposed as read-only properties. The parameterless
 * constructor leaves the name empty, the colour black, the times zero and the limits zero.
 */
using System;
using System.Drawing;

namespace Renridor.CardioGX.UI.Controls.UserControls
{
    public class SportZoneSummaryRowData
    {
        private int limitMin;
        private int limitMax;
        /// <summary>
        /// A whole-number percentage kept apart from timeInZoneAbs; the constructor does not check
        /// that the two agree.
        /// </summary>
        private int timeInZonePercent;
        private string name = string.Empty;
        private Color color = Color.Black;
        private TimeSpan timeInZoneAbs = TimeSpan.Zero;

        public SportZoneSummaryRowData()
        {
        }

        /// <summary>
        /// Copies the arguments as given, with no range or null checks, so a null name is kept as
        /// null.
        /// </summary>
        public SportZoneSummaryRowData(string name, int limitMin, int limitMax, Color color, int timeInZonePercent, TimeSpan timeInZoneAbs)
        {
            this.name = name;
            this.limitMin = limitMin;
            this.limitMax = limitMax;
            this.color = color;
            this.timeInZonePercent = timeInZonePercent;
            this.timeInZoneAbs = timeInZoneAbs;
        }

        public int LimitMin
        {
            get
            {
                return limitMin;
            }
        }

        public int LimitMax
        {
            get
            {
                return limitMax;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public Color Color
        {
            get
            {
                return color;
            }
        }

        public int TimeInZonePercent
        {
            get
            {
                return timeInZonePercent;
            }
        }

        public TimeSpan TimeInZoneAbs
        {
            get
            {
                return timeInZoneAbs;
            }
        }
    }
}
