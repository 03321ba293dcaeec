namespace Renridor.CardioGX.Engine
{
    /// <summary>
    /// PlayerSex enumaration
    /// </summary>
    public enum PlayerSex
    {
        /// <summary>
        /// Male player
        /// </summary>
        Male = 0,
        /// <summary>
        /// Female player
        /// </summary>
        Female = 1,
        /// <summary>
        /// Player with not defined sex
        /// </summary>
        NotDefined = 2,

        MALE = Male,
        NotSpecified = NotDefined
    }

    /// <summary>
    /// Choose which to calculate % - maximum heart rate or heart rate reserve
    /// </summary>
    public enum PercentValues
    {
        /// <summary>
        /// The values start at 1, not 0, so a zero stored value matches neither member.
        /// </summary>
        HR_percent = 1,
        /// <summary>
        /// Heart rate reserve is the span between resting and maximum heart rate, so its
        /// percentages scale that span rather than the maximum alone.
        /// </summary>
        HRr_percent = 2
    }

    /// <summary>
    /// Exercise data type enumaration
    /// </summary>
    public enum ExerciseDataType
    {
        /// <summary>
        /// Beat to beat (RR)
        /// </summary>
        RR = 238,

        /// <summary>
        /// Heart rate 5 second
        /// </summary>
        HR_5 = 5,

        /// <summary>
        /// Heart rate 1 second
        /// </summary>
        HR_1 = 1,

        /// <summary>
        /// Heart rate 2 second
        /// </summary>
        HR_2 = 2,

        /// <summary>
        /// Heart rate 15 second
        /// </summary>
        HR_15 = 15,

        /// <summary>
        /// Heart rate 30 second
        /// </summary>
        HR_30 = 30,

        /// <summary>
        /// Heart rate 60 second
        /// </summary>
        HR_60 = 60,

        /// <summary>
        /// Heart rate beat to beat
        /// </summary>
        HR_BeatToBeat = 0xFF
    }

    /// <summary>
    /// Exercise feedback enumaration
    /// </summary>
    public enum Feedback
    {
        /// <summary>
        /// No feedback
        /// </summary>
        None = 0,
        /// <summary>
        /// The members are numbered 1 to 20 with no gaps, and the values are stored as plain ints
        /// in ISessionParticipantStatistics.Feedback, so renumbering would misread saved rows.
        /// </summary>
        Maximum_training_plus = 1,
        Maximum_training = 2,
        Maximum_and_tempo_training = 3,
        Tempo_and_maximum_training = 4,
        Tempo_training_plus = 5,
        Tempo_training = 6,
        Tempo_and_steady_state_training = 7,
        Steady_state_and_tempo_training = 8,
        Steady_state_training_plus = 9,
        Steady_state_training = 10,
        Steady_state_and_basic_training_long = 11,
        Steady_state_and_basic_training = 12,
        Basic_and_steady_state_training_long = 13,
        Basic_and_steady_state_training = 14,
        Basic_training_long = 15,
        Basic_training = 16,
        Recovery_training = 17,
        /// <summary>
        /// These values are kept so that stored numbers 18 to 20 still map to a member.
        /// </summary>
        Reserved_for_future_usage_1 = 18,
        Reserved_for_future_usage_2 = 19,
        Reserved_for_future_usage_3 = 20
    }
}
