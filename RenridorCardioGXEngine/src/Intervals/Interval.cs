/*
 * Declares read-only contracts for an item stamped with a single time and for an item spanning a
 * begin and end time.
 */
using System;
using Renridor.CardioGX.Engine.DAL;

namespace Renridor.CardioGX.Engine.Intervals
{
    #region Time element interface

    public interface ITimeReadOnly
    {
        DateTime Time { get; }
    }

    #endregion
    #region TimeInterval element interface

    public interface ITimeIntervalReadOnly
    {
        DateTime TimeBegin { get; }
        DateTime TimeEnd { get; }
    }

    #endregion

}
