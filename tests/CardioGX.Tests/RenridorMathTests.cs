/*
 * Runs the training math library on synthetic input. Steady builds a training whose single series
 * holds one constant heart rate for the given minutes, for a 35-year-old 80 kg male user. The
 * calorie and feedback calculations take the training by ref and report an error in State, empty
 * on success. Training load works on byte heart rates. It is either computed at once or begun with
 * StartCalculateTrainingLoad and fed in chunks, with ErrorCode 0 on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renridor;
using Renridor.Exercise;
using Renridor.Exercise.Sampling;
using Xunit;

namespace CardioGX.Tests
{
    public class RenridorMathTests
    {
        static Training Steady(int hr, int minutes)
        {
            // minutes times 60 values, e.g. 600 for 10 minutes.
            var samples = new Samples { Heartrates = Enumerable.Repeat((double)hr, minutes * 60).ToList(), Sampling_rate = Rate.HR_1 };
            return new Training
            {
                User = new User { Birthdate = DateTime.Today.AddYears(-35), Gender = Gender.Male, Weight = 80, HR_rest = 60, HR_max = 185 },
                Samples = new List<Samples> { samples },
            };
        }

        static double Kcal(int hr, int minutes)
        {
            Training training = Steady(hr, minutes);
            using (var math = new RenridorMath.RenridorMath())
                Assert.Equal("", math.CalculateTrainingSummary(ref training).State);
            return training.Calories.Value;
        }

        [Fact]
        public void KcalOfASteadySeriesIsPositiveAndGrowsWithHeartRateAndDuration()
        {
            double tenMinutes = Kcal(130, 10);

            Assert.InRange(tenMinutes, 50, 200);
            Assert.True(Kcal(150, 10) > tenMinutes);
            Assert.True(Kcal(130, 20) > tenMinutes);
        }

        [Fact]
        public void KcalNeedsTheUsersWeightAgeAndGender()
        {
            Training training = Steady(130, 10);
            // With Weight null, State must carry an error and Calories must stay null.
            training.User.Weight = null;
            using (var math = new RenridorMath.RenridorMath())
                Assert.NotEqual("", math.CalculateTrainingSummary(ref training).State);
            Assert.Null(training.Calories);
        }

        [Fact]
        public void TrainingLoadIsZeroForAnEmptySeriesAndPositiveForAnExercise()
        {
            using (var math = new RenridorMath.RenridorMath())
            {
                // An empty array with count 0 is accepted and gives a load of 0.
                Assert.Equal(0, math.CalculateTrainingLoadAndRecovery(new byte[0], 0, 80, 40, 1, 35, 60, 185, 143, 165, 1.3f, 1, 300).ErrorCode);
                Assert.Equal(0, math.TrainingLoad);

                // 1800 samples at 150; each call below passes the same array with count 900, and
                // the second load must be about double the first, within 1.
                byte[] hr = Enumerable.Repeat((byte)150, 1800).ToArray();
                Assert.Equal(0, math.StartCalculateTrainingLoad(80, 40, 1, 35, 60, 185, 143, 165, 1.3f, 1).ErrorCode);
                Assert.Equal(0, math.CalculateTrainingLoad(hr, 900).ErrorCode);
                short half = math.TrainingLoad;
                Assert.Equal(0, math.CalculateTrainingLoad(hr, 900).ErrorCode);
                Assert.True(half > 0);
                Assert.Equal(2 * half, math.TrainingLoad, 1.0);
            }
        }

        [Fact]
        public void TrainingLoadRefusesBadInput()
        {
            using (var math = new RenridorMath.RenridorMath())
            {
                // Feeding data before StartCalculateTrainingLoad must fail.
                Assert.NotEqual(0, math.CalculateTrainingLoad(new byte[10], 10).ErrorCode);
                // Resting heart rate equal to the maximum, 185, is refused.
                Assert.NotEqual(0, math.StartCalculateTrainingLoad(80, 40, 1, 35, 185, 185, 143, 165, 1.3f, 1).ErrorCode);
                Assert.Equal(0, math.StartCalculateTrainingLoad(80, 40, 1, 35, 60, 185, 143, 165, 1.3f, 1).ErrorCode);
                // Count 11 exceeds the 10 bytes given.
                Assert.NotEqual(0, math.CalculateTrainingLoad(new byte[10], 11).ErrorCode);
            }
        }

        [Fact]
        public void FeedbackFollowsIntensityAndLoad()
        {
            // The all-zero series stands for missing heart rate and must give Feedback.None.
            Training easy = Steady(100, 30), steady = Steady(145, 30), hard = Steady(175, 60), gaps = Steady(0, 30);
            using (var math = new RenridorMath.RenridorMath())
            {
                foreach (Training t in new[] { easy, steady, hard, gaps })
                {
                    // A foreach variable cannot be passed by ref, so it is copied to a local
                    // first.
                    Training training = t;
                    Assert.Equal("", math.CalculateTrainingFeedback(ref training).State);
                }
            }
            Assert.Equal(Feedback.Recovery_training, easy.Feedback);
            Assert.Equal(Feedback.Steady_state_training, steady.Feedback);
            Assert.Equal(Feedback.Maximum_training_plus, hard.Feedback);
            Assert.Equal(Feedback.None, gaps.Feedback);
        }
    }
}
