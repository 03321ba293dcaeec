/*
 * Computes training load, recovery and calorie figures from byte heart-rate samples and profile
 * values, exposing results through read-only properties. Load and calories each split into a Start
 * method taking only profile and sampling settings and a Calculate method taking only samples,
 * while the combined method takes both.
 */
namespace RenridorMath.Interface
{
    /// <summary>
    /// Training load, recovery and calorie calculations; each method returns a RenridorException
    /// instead of throwing.
    /// </summary>
    public interface IRenridorMath
    {
        short TrainingLoad { get; }
        /// <summary>
        /// Each result array has its own length property, reported apart from the array.
        /// </summary>
        short[] TrainingLoadArray { get; }
        int TrainingLoadArrayLength { get; }

        int RecoveryDuration { get; }
        int RecoveryMetabolicDuration { get; }
        short[] RecoveryArray { get; }
        int RecoveryArrayLength { get;}
        float GlycoV { get; }
        float GlycoConsu { get; }
        float ProtConsu { get; }
        float MechS { get; }

        short WCCal { get; }
        short[] WCCalArray { get; }
        int WCCalArrayLength { get; }

        RenridorException CalculateTrainingLoadAndRecovery(byte[] HR, int SampleAmount, float Weight, byte VO2max, byte Sex, byte Age, byte HRsit, byte HRmax, byte AerTh, byte AnTh, float Iness, byte SamplingRate, short OutputRate);
        RenridorException StartCalculateTrainingLoad(float Weight, byte VO2max, byte Sex, byte Age, byte HRsit, byte HRmax, byte AerTh, byte AnTh, float Iness, byte SamplingRate);
        RenridorException CalculateTrainingLoad(byte[] HR, int SampleAmount);
        RenridorException CalculateRecovery(short OutputRate);

        RenridorException StartCalculateWCCal(float Weight, byte VO2max, byte Sex, byte Age, byte HRsit, byte HRmax, byte SamplingRate);
        RenridorException CalculateWCCal(byte[] HR, int SampleAmount);
        
        /// <summary>
        /// Dispose is declared here instead of inherited from IDisposable, so a using statement on
        /// this interface type will not compile.
        /// </summary>
        void Dispose();
    }
}
