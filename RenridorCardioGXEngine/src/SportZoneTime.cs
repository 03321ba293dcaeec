using System;
using System.Runtime.Serialization;

namespace Renridor.CardioGX.Engine
{
  /// <summary>
  /// Class that binds together a SportZone and the Sport of the SportZone,
  /// with the time spent on that SportZone
  /// </summary>
  [Serializable()]
  public class SportZoneTime
  {
    private TimeSpan _time;
    /// <summary>
    /// The time
    /// </summary>
    public TimeSpan Time
    {
      get { return _time; }
      set { _time = value; }
    }

    private SportZoneSnap _sportZoneSnap;
    public SportZoneSnap SportZoneSnap
    {
      get { return _sportZoneSnap; }
    }

    internal SportZoneTime(SportZoneSnap sportZoneSnap, TimeSpan time)
    {
      _sportZoneSnap = sportZoneSnap;
      _time = time;
    }

    /// <summary>
    /// Deserialization
    /// </summary>
    protected SportZoneTime(SerializationInfo si, StreamingContext context)
    {
      // Entries are read by the keys "_sportZoneSnap" and "_time", so whatever writes the data
      // must store them under those names.
      _sportZoneSnap = (SportZoneSnap)si.GetValue("_sportZoneSnap", typeof(SportZoneSnap));
      _time = (TimeSpan)si.GetValue("_time", typeof(TimeSpan));
    }

    /// <summary>
    /// Determines whether specified object is equal to this instance
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(Object obj)
    {
      var type = obj as SportZoneTime;
      if (type == null)
      {
        return false;
      }

      // A null or non-SportZoneTime argument returns false above; otherwise both the snap and the
      // time must be equal.
      return _sportZoneSnap.Equals(type._sportZoneSnap) && _time.Equals(type._time);
    }

    /// <summary>
    /// Returns the string representing this instance
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // The trailing newline puts each entry on its own line when several are joined.
      return "SportZoneTime: " + _sportZoneSnap + " Time: " + _time + "\n";
    }

    /// <summary>
    /// Returns hash code for this instance
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// Two SportZoneTimes are equal when both object references are equal or the SportZoneSnaps and the times are equal
    /// </summary>
    /// <param name="sportZoneTime"></param>
    /// <param name="sportZoneTime1"></param>
    /// <returns></returns>
    public static bool operator ==(SportZoneTime sportZoneTime, SportZoneTime sportZoneTime1)
    {
      // The same reference, including both sides being null, counts as equal without calling
      // Equals.
      if (object.ReferenceEquals(sportZoneTime, sportZoneTime1))
      {
        return true;
      }

      // Casting to object keeps this null test from calling this operator again and recursing.
      if ((object)sportZoneTime == null || (object)sportZoneTime1 == null)
      {
        return false;
      }

      return sportZoneTime.Equals(sportZoneTime1);
    }

    /// <summary>
    /// Two SportZoneTimes are not equal if they do not satisfy ==
    /// </summary>
    /// <param name="sportZoneTime"></param>
    /// <param name="sportZoneTime1"></param>
    /// <returns></returns>
    public static bool operator !=(SportZoneTime sportZoneTime, SportZoneTime sportZoneTime1)
    {
      return !(sportZoneTime == sportZoneTime1);
    }

    /// <summary>
    /// Creates clone
    /// </summary>
    /// <returns></returns>
    public SportZoneTime Clone()
    {
      // The copy gets the same snap this instance holds, but its own time field, so setting Time
      // on either object leaves the other unchanged.
      return new SportZoneTime(_sportZoneSnap, _time);
    }
  }
}
