namespace RenridorMath.Interface
{
    /// <summary>
    /// Outcome of a training calculation; State is empty on success and tells the problem
    /// otherwise.
    /// </summary>
    public class Execution
    {
        public Execution(string state)
        {
            State = state;
        }

        public string State { get; private set; }
    }
}
