using System;

namespace Renridor.CardioGX.Engine
{
  /// <summary>
  /// Data structure for a sample taken in an exercise
  /// </summary>
  public struct ExerciseDataSample
  {
    /// <summary>
    /// Represents an invalid sample
    /// </summary>
    public static ExerciseDataSample Empty = new ExerciseDataSample(int.MinValue, DateTime.MinValue);

    private int _data;
    /// <summary>
    /// The sample value
    /// </summary>
    public int Data
    {
      get { return _data; }
      // The setter is internal, so code outside this assembly can only read a sample's value and
      // time.
      internal set { _data = value; }
    }

    private DateTime _time;
    /// <summary>
    /// The sample time
    /// </summary>
    public DateTime Time
    {
      get { return _time; }
      internal set { _time = value; }
    }

    /// <summary>
    /// Construct a sample
    /// </summary>
    /// <param name="sample">sample value</param>
    /// <param name="time">sample time</param>
    public ExerciseDataSample(int sample, DateTime time)
    {
      _data = sample;
      _time = time;
    }

    /// <summary>
    /// Equal
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    public static bool operator ==(ExerciseDataSample left, ExerciseDataSample right)
    {
      // Two samples match only when both the value and the time match, so a sample equals Empty
      // only if it holds int.MinValue at DateTime.MinValue.
      return (left._data == right._data)
             && (left._time == right._time);
    }

    /// <summary>
    /// Not equal
    /// </summary>
    /// <param name="left"></param>
    /// <param name="right"></param>
    /// <returns></returns>
    public static bool operator !=(ExerciseDataSample left, ExerciseDataSample right)
    {
      // Kept as the exact negation of ==: any difference in value or time makes two samples
      // unequal.
      return (left._data != right._data)
             || (left._time != right._time);
    }
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
  }
}
