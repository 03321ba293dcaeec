using System;
using System.Collections.Generic;
using Renridor.Exercise;
using RenridorMath.Interface;

namespace RenridorMath
{
    /// <summary>
    /// Heart-rate based calculations on heart-rate samples [bpm] (0 is a gap):
    /// energy expenditure with the equations of Keytel et al. (2005, J Sports Sci 23:289-297),
    /// training load as the heart-rate-reserve training impulse of Banister (TRIMP, in minutes),
    /// and a training feedback from the mean heart-rate reserve, the training load and the duration.
    /// </summary>
    public class RenridorMath : Interface.ITraining, IDisposable
    {
        const double KJ_PER_KCAL = 4.184;
        const double HARD_TRAINING_LOAD = 120;
        const double LONG_MINUTES = 60;

        bool _started;
        bool _male;
        double _hrSit;
        double _hrMax;
        double _intervalSeconds;
        double _trainingLoad;

        public short TrainingLoad
        {
            get { return (short)Math.Min(short.MaxValue, Math.Round(_trainingLoad)); }
        }

        /// <summary>
        /// Sets the profile and the sampling interval [s] and starts a new training load at 0.
        /// Sex is 1 for male, anything else female.
        /// </summary>
        public RenridorException StartCalculateTrainingLoad(float Weight, byte VO2max, byte Sex, byte Age, byte HRsit, byte HRmax, byte AerTh, byte AnTh, float Iness, byte SamplingRate)
        {
            _started = false;
            if (HRmax <= HRsit)
                return new RenridorException(1, "HRmax must be above HRsit");
            if (SamplingRate == 0)
                return new RenridorException(2, "SamplingRate must be 1 or more seconds");

            _male = Sex == 1;
            _hrSit = HRsit;
            _hrMax = HRmax;
            _intervalSeconds = SamplingRate;
            _trainingLoad = 0;
            _started = true;
            return RenridorException.None;
        }

        /// <summary>
        /// Adds the first SampleAmount samples of HR to the training load.
        /// </summary>
        public RenridorException CalculateTrainingLoad(byte[] HR, int SampleAmount)
        {
            if (!_started)
                return new RenridorException(3, "StartCalculateTrainingLoad must run first");
            if (HR == null || SampleAmount < 0 || SampleAmount > HR.Length)
                return new RenridorException(4, "SampleAmount does not fit HR");

            for (int i = 0; i < SampleAmount; i++)
                _trainingLoad += Trimp(HR[i], _intervalSeconds, _hrSit, _hrMax, _male);
            return RenridorException.None;
        }

        public RenridorException CalculateTrainingLoadAndRecovery(byte[] HR, int SampleAmount, float Weight, byte VO2max, byte Sex, byte Age, byte HRsit, byte HRmax, byte AerTh, byte AnTh, float Iness, byte SamplingRate, short OutputRate)
        {
            RenridorException result = StartCalculateTrainingLoad(Weight, VO2max, Sex, Age, HRsit, HRmax, AerTh, AnTh, Iness, SamplingRate);
            return result.ErrorCode != 0 ? result : CalculateTrainingLoad(HR, SampleAmount);
        }

        /// <summary>
        /// Fills Calories [kcal] and Duration from the samples and the user's weight, age and gender.
        /// </summary>
        public Execution CalculateTrainingSummary(ref Training exercise)
        {
            Renridor.User user = exercise == null ? null : exercise.User;
            if (user == null || exercise.Samples == null)
                return new Execution("Training has no user or samples");
            if (!user.Weight.HasValue || !user.Gender.HasValue || !user.Birthdate.HasValue)
                return new Execution("User weight, gender and birthdate are required");

            double age = user.CalculateAge(user.Birthdate);
            double weight = user.Weight.Value;
            bool male = user.Gender.Value == Renridor.Gender.Male;
            double kiloJoules = 0;
            double seconds = EachHeartRate(exercise, (hr, interval) =>
            {
                double perMinute = male
                    ? -55.0969 + 0.6309 * hr + 0.1988 * weight + 0.2017 * age
                    : -20.4022 + 0.4472 * hr - 0.1263 * weight + 0.074 * age;
                kiloJoules += Math.Max(0, perMinute) * interval / 60;
            });

            exercise.Calories = kiloJoules / KJ_PER_KCAL;
            exercise.Duration = TimeSpan.FromSeconds(seconds);
            return new Execution(string.Empty);
        }

        /// <summary>
        /// Fills Feedback: the kind of training from the mean heart-rate reserve, "plus" when the
        /// training load is hard, "long" when a basic training lasts an hour or more.
        /// </summary>
        public Execution CalculateTrainingFeedback(ref Training exercise)
        {
            Renridor.User user = exercise == null ? null : exercise.User;
            if (user == null || exercise.Samples == null)
                return new Execution("Training has no user or samples");
            if (!user.HR_rest.HasValue || !user.HR_max.HasValue || !user.Gender.HasValue || user.HR_max <= user.HR_rest)
                return new Execution("User HR_rest below HR_max and gender are required");

            bool male = user.Gender.Value == Renridor.Gender.Male;
            double hrSit = user.HR_rest.Value, hrMax = user.HR_max.Value;
            double load = 0, reserveSum = 0;
            int counted = 0;
            double seconds = EachHeartRate(exercise, (hr, interval) =>
            {
                load += Trimp(hr, interval, hrSit, hrMax, male);
                reserveSum += Reserve(hr, hrSit, hrMax);
                counted++;
            });

            if (counted == 0)
            {
                exercise.Feedback = Feedback.None;
                return new Execution(string.Empty);
            }

            double reserve = reserveSum / counted;
            bool hard = load >= HARD_TRAINING_LOAD;
            if (reserve >= 0.85)
                exercise.Feedback = hard ? Feedback.Maximum_training_plus : Feedback.Maximum_training;
            else if (reserve >= 0.75)
                exercise.Feedback = hard ? Feedback.Tempo_training_plus : Feedback.Tempo_training;
            else if (reserve >= 0.6)
                exercise.Feedback = hard ? Feedback.Steady_state_training_plus : Feedback.Steady_state_training;
            else if (reserve >= 0.45)
                exercise.Feedback = seconds / 60 >= LONG_MINUTES ? Feedback.Basic_training_long : Feedback.Basic_training;
            else
                exercise.Feedback = Feedback.Recovery_training;
            return new Execution(string.Empty);
        }

        public void Dispose()
        {
            _started = false;
        }

        /// <summary>
        /// Hands each heart rate of the samples (gaps left out) with the seconds it stands for to
        /// the action; returns the time all samples cover, gaps included.
        /// </summary>
        static double EachHeartRate(Training exercise, Action<double, double> heartRate)
        {
            double seconds = 0;
            foreach (Samples block in exercise.Samples)
            {
                double interval = IntervalSeconds(block.Sampling_rate);
                foreach (double hr in block.Heartrates ?? new List<double>())
                {
                    seconds += interval;
                    if (hr > 0)
                        heartRate(hr, interval);
                }
            }
            return seconds;
        }

        static double IntervalSeconds(System.Nullable<Renridor.Exercise.Sampling.Rate> rate)
        {
            return rate.HasValue && rate.Value > 0 ? (double)rate.Value : 1;
        }

        static double Reserve(double hr, double hrSit, double hrMax)
        {
            return Math.Max(0, Math.Min(1, (hr - hrSit) / (hrMax - hrSit)));
        }

        /// <summary>
        /// Banister: minutes x HRR x 0.64 e^(1.92 HRR) for men, 0.86 e^(1.67 HRR) for women.
        /// </summary>
        static double Trimp(double hr, double seconds, double hrSit, double hrMax, bool male)
        {
            if (hr <= 0)
                return 0;
            double reserve = Reserve(hr, hrSit, hrMax);
            return seconds / 60 * reserve * (male ? 0.64 * Math.Exp(1.92 * reserve) : 0.86 * Math.Exp(1.67 * reserve));
        }
    }
}
