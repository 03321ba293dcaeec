/*
 * Enums for online exercise state, where Abort shares Stopped's value 0, and for session start and
 * stop markers.
 */
namespace Renridor.CardioGX.Engine.OnlineMode
{
    public enum OnlineExerciseStatus
    {
        Stopped = 0,
        Ongoing,
        Finished,
        Abort = Stopped,
    }

    public enum OnlineSessionMarkerType
    {
        SessionStart = 0,
        SessionStop = 1,
    }
}
