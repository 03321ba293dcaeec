/*
 * Training feedback categories coded 1 to 17, from maximum training down to recovery training,
 * with 0 for none and 18 to 20 held in reserve.
 */
namespace Renridor.Exercise
{
    public enum Feedback
    {
        /// <summary>
        /// None is zero, so default(Feedback) and unset fields read as None.
        /// </summary>
        None = 0,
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
        Reserved_for_future_usage_1 = 18,
        Reserved_for_future_usage_2 = 19,
        Reserved_for_future_usage_3 = 20
    }
}
