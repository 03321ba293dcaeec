/*
 * Drives two reward animations from an online session's live data: one when all players with a
 * heart-rate reading share a sport zone, one each time the players' summed calories pass the next
 * multiple of a set step. Activate subscribes to the online mode manager, whose data-ready event
 * feeds OnOnlineDataToUIReady, which runs the zone check and then the calorie check. Each check
 * keeps per-player values in a dictionary between batches. Session start and ReInitCounters clear
 * that state and stop both animations. Session start also restarts a one-shot five-minute timer
 * that must elapse before any zone animation can play.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using Renridor.CardioGX.Engine.OnlineMode;
using Renridor.CardioGX.Engine;
using Renridor.CardioGX.Engine.Diagnostics;
using System.Threading;
using Renridor.CardioGX.Settings;
using System.Timers;

namespace Renridor.CardioGX.UI.Controls.FlashAnimations
{
    public class OnlineAnimationController
    {
        private AnimationEvent allSameZoneAnimation;
        private readonly TimeSpan SAMEZONE_GAP = new TimeSpan(0,2,0);  // Minimiaika kahden peräkkäisen saman syk.-alueen animaation välillä
		private bool firstSameZoneAnimationRun = true;
        /// <summary>
        /// 5 * 60 * 1000 ms is 300000 ms, five minutes; its Elapsed handler runs on a thread-pool
        /// thread, not the UI thread.
        /// </summary>
        private System.Timers.Timer readyToShowSameZoneAnimationTimer = new System.Timers.Timer(5 * 60 * 1000);

        private AnimationEvent kCalAnimation;

        /// <summary>
        /// Last known zone colour per player, or Color.Empty when the player had no heart rate;
        /// players missing from a batch keep their earlier entry until the dictionary is cleared.
        /// </summary>
        private Dictionary<IPlayer, Color> onlinePlayerZone;
        /// <summary>
        /// Last reported calorie value per player id; the calorie check sums these values, so a
        /// player's value keeps counting after they stop sending data.
        /// </summary>
        private Dictionary<int, int> onlinePlayerKCal;

        private long kCal;
        private DateTime lastSameZoneAnimationTime = DateTime.Now;
        /// <summary>
        /// Zone colour of the last zone animation played, compared with each new common colour to
        /// detect a change of zone.
        /// </summary>
        private Color sportZone;
        private OnlineModeManager _onlineModeManager;
        private bool _sameZoneAnimationEnabled;
        private bool _kCalAnimationEnabled;
        /// <summary>
        /// Stays false after session start until the five-minute timer elapses, which blocks the
        /// zone animation.
        /// </summary>
        private bool readyToShowSameZoneAnimation;

        /// <summary>
        /// Calorie step between animations, compared with the summed values; with a step of zero
        /// the threshold is always zero, so every batch counts as a crossing.
        /// </summary>
        private int _kCalAnimationDiff;

        /// <summary>
        /// ReInitCounters must run last because it clears both dictionaries and stops both
        /// animations, so all of them must already exist.
        /// </summary>
        public OnlineAnimationController(Control parent)
        {
            string animationFolder = Path.Combine(System.Windows.Forms.Application.StartupPath, "animations");
            onlinePlayerZone = new Dictionary<IPlayer, Color>();
            onlinePlayerKCal = new Dictionary<int, int>();

            allSameZoneAnimation = new AnimationEvent(Path.Combine(animationFolder, string.Format("{0}?lan={1}", "same_zone.swf", CardioGXSettingsService.Settings.CurrentCulture)), 5000, parent);
            
            // The calorie animation file depends on the current thread's culture, while the zone
            // animation takes its culture from the settings.
            kCalAnimation = new AnimationEvent(Path.Combine(animationFolder, Thread.CurrentThread.CurrentCulture.Name == "en-US" ? "Calories_animation_US.swf" : "Calories_animation.swf"), 1, parent);
            kCalAnimation.UseAlphaBackground = true;

            // With AutoReset off the timer fires once per Start, so readiness is granted once per
            // session.
            readyToShowSameZoneAnimationTimer.AutoReset = false;
            readyToShowSameZoneAnimationTimer.Elapsed += new ElapsedEventHandler(readyToShowSameZoneAnimationTimer_Elapsed);
            ReInitCounters();
        }

        /// <summary>
        /// Only raised while activated, because Activate is what attaches the relay handler to the
        /// calorie animation.
        /// </summary>
        public event EventHandler<EventArgs> KcalAnimationFinished;
        
        void kCalAnimation_AnimationFinished(object sender, EventArgs e)
        {
            if (KcalAnimationFinished != null)
                KcalAnimationFinished(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised just before the calorie animation starts, carrying the threshold just passed.
        /// </summary>
        public event EventHandler<KCalAnimationStartedEventArgs> KcalAnimationStarted;

        public int SameZoneAnimationDelay
        {
            get
            {
                return (int)allSameZoneAnimation.TimerInterval;
            }
            set
            {
                allSameZoneAnimation.TimerInterval = value * 1000;
            }
        }

        public bool SameZoneAnimationEnabled
        {
            get { return _sameZoneAnimationEnabled; }
            set { _sameZoneAnimationEnabled = value; }
        }

        public int KCalAnimationDiff
        {
            get 
            {
                return _kCalAnimationDiff;
            } 
            set 
            {
                _kCalAnimationDiff = value;
            }
        }

        public bool KCalAnimationEnabled
        {
            get { return _kCalAnimationEnabled; }
            set { _kCalAnimationEnabled = value; }
        }

        /// <summary>
        /// Calling this twice without Deactivate attaches each handler again, so each event is then
        /// handled twice.
        /// </summary>
        public void Activate(OnlineModeManager onlineModeManager)
        {

            if (null == onlineModeManager)
                throw new ArgumentNullException("onlineModeManager");

            _onlineModeManager = onlineModeManager;

            _onlineModeManager.OnlineSessionStarted += OnlineModeManager_OnlineSessionStarted;
            _onlineModeManager.OnlineSessionStopped += OnlineModeManager_OnlineSessionStopped;
            _onlineModeManager.OnOnlineDataToUIReady += OnOnlineDataToUIReady;

            if (kCalAnimation != null)
            {
                // OnOnlineDataToUIReady reads the manager's State, so the manager is stored before
                // the data event is subscribed.
                kCalAnimation.AnimationFinished += new EventHandler<EventArgs>(kCalAnimation_AnimationFinished);
            }
        }

        /// <summary>
        /// Removing a newly created delegate works because delegates compare equal by target and
        /// method. Without a prior Activate, only the finished-handler removal runs.
        /// </summary>
        public void Deactivate()
        {
            if (kCalAnimation != null)
            {
                kCalAnimation.AnimationFinished -= new EventHandler<EventArgs>(kCalAnimation_AnimationFinished);
            }

            if (null != _onlineModeManager)
            {
                _onlineModeManager.OnlineSessionStarted -= OnlineModeManager_OnlineSessionStarted;
                _onlineModeManager.OnlineSessionStopped -= OnlineModeManager_OnlineSessionStopped;
                _onlineModeManager.OnOnlineDataToUIReady -= OnOnlineDataToUIReady;
                _onlineModeManager = null;
            }
        }

        /// <summary>
        /// Clears per-player state and stops the animations, but leaves the calorie counter, the
        /// readiness flag and the timer alone; the next session start resets those.
        /// </summary>
        private void OnlineModeManager_OnlineSessionStopped(object sender, EventArgs e)
        {
            onlinePlayerZone.Clear();
            onlinePlayerKCal.Clear();
            allSameZoneAnimation.Stop();
            kCalAnimation.Stop();
        }

        /// <summary>
        /// Unlike session start, this also resets the calorie total but leaves the
        /// five-minute delay timer untouched.
        /// </summary>
        public void ReInitCounters()
        {
            onlinePlayerZone.Clear();
            onlinePlayerKCal.Clear();
            kCal = 0;

            // With the counter back at zero, the next animation fires at the first step again.
            kcalAnimationCounter = 0;
            prevkcalDivided = 0;

            sportZone = Color.Empty;
            // The two-minute gap is measured from this moment, so a first zone animation needs
            // that much time to pass after the reset.
            lastSameZoneAnimationTime = DateTime.Now;
            firstSameZoneAnimationRun = true;

            allSameZoneAnimation.Stop();
            kCalAnimation.Stop();
        }

        /// <summary>
        /// Performs the same resets as ReInitCounters, except for the calorie total, and then
        /// restarts the readiness countdown.
        /// </summary>
        private void OnlineModeManager_OnlineSessionStarted(object sender, EventArgs e)
        {
            onlinePlayerZone.Clear();
            onlinePlayerKCal.Clear();
            
            sportZone = Color.Empty;
            lastSameZoneAnimationTime = DateTime.Now;
		    firstSameZoneAnimationRun = true;
            
            allSameZoneAnimation.Stop();
            kCalAnimation.Stop();

            kcalAnimationCounter = 0;
            prevkcalDivided = 0;

            readyToShowSameZoneAnimation = false;
            // Stopping before starting restarts the five-minute countdown from zero, even if a
            // countdown from an earlier session was still running.
            readyToShowSameZoneAnimationTimer.Stop();
            readyToShowSameZoneAnimationTimer.Start();
        }

        /// <summary>
        /// Both arguments are ignored; GetTempPath ends with a directory separator, so simple
        /// concatenation yields Zone_Reward.swf in the temp folder.
        /// </summary>
        private string GetAnimationFileName(Color zoneColor, SportZoneSnapCollection sportZones)
        {
            return System.IO.Path.GetTempPath() + @"Zone_Reward.swf";
        }

        /// <summary>
        /// Writes the zone colour as 0xRRGGBB with alpha dropped, e.g. RGB 255,0,0 becomes
        /// 0xFF0000, plus the settings culture, into ZoneReward.xml in the temp folder, overwriting
        /// any earlier file.
        /// </summary>
        private void GenerateColorXML(Color zoneColor)
        {
            string allSameAnimationFileContent = string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?> " +
                                                                    "<Content> " +
                                                                    "<zone_color>" +
                                                                    "0x" + zoneColor.R.ToString("X2") +
                                                                            zoneColor.G.ToString("X2") +
                                                                            zoneColor.B.ToString("X2")
                                                                    + "</zone_color>" +
                                                                    "<zone_lan>{0}</zone_lan>"
                                                                    + "</Content>",
                                                                    CardioGXSettingsService.Settings.CurrentCulture);
            StreamWriter sw = new StreamWriter(Path.GetTempPath() + @"ZoneReward.xml");
            sw.WriteLine(allSameAnimationFileContent);
            sw.Close();
        }

        void readyToShowSameZoneAnimationTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The flag is only ever set here, from the timer thread; session start clears it
            // again.
            if (!readyToShowSameZoneAnimation)
            {
                readyToShowSameZoneAnimation = true;
            }
        }

        public void OnOnlineDataToUIReady(object s, OnlineDataToUIContainerEventArgs x)
        {
            // Batches that arrive while the manager is not running are ignored, so no state
            // changes between sessions.
            if (_onlineModeManager.State != OnlineModeManager.OnlineModeManagerState.Running)
            {
                return;
            }

            // Any exception is logged and swallowed, so a failure in the zone check also skips the
            // calorie check for that batch.
            try
            {
                if (SameZoneAnimationEnabled && readyToShowSameZoneAnimation)
                {
                    Color firstSameColor = CheckAllZonesAreSame(x);
                    if (firstSameColor == Color.Empty)
                    {
                        // With no common zone, any playing zone animation is stopped.
                        allSameZoneAnimation.Stop();
                    }
                    else if ((!firstSameZoneAnimationRun && (firstSameColor != sportZone))
                        || ((DateTime.Now - lastSameZoneAnimationTime) >= SAMEZONE_GAP))
                    {
                        firstSameZoneAnimationRun = false;
                        sportZone = firstSameColor;
                        lastSameZoneAnimationTime = DateTime.Now;
                        // Container[0] is read only when the batch is non-empty; otherwise the
                        // animation restarts with the file name and XML from the previous run,
                        // because the common colour can come from stored entries alone.
                        if (x.Container.Count > 0)
                        {
                            allSameZoneAnimation.AnimationFileName = GetAnimationFileName(sportZone, x.Container[0].Exercise.SportZones);
                            GenerateColorXML(sportZone);
                        }
                        allSameZoneAnimation.Start();
                    }
                }

                if (KCalAnimationEnabled)
                {
                    long animationValue;
                    bool kCalReached = CheckKCalReached(x, out animationValue);
                    if (kCalReached)
                    {
                        if (KcalAnimationStarted != null)
                        {
                            KcalAnimationStarted(this, new KCalAnimationStartedEventArgs(animationValue));
                        }
                        
                        kCalAnimation.Start();
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.HandleException(exc);
            }
        }

        private int kcalAnimationCounter;
        private decimal prevkcalDivided;

        /// <summary>
        /// Updates each player's latest calorie value, sums all stored values, and reports at most
        /// one threshold crossing per call.
        /// </summary>
        private bool CheckKCalReached(OnlineDataToUIContainerEventArgs x, out long animationValue)
        {
            OnlineDataToUIEventsArgs onlinePlayerData;
            foreach (OnlineDataExerciseSortedPair dataPair in x.Container)
            {
                // Aborted exercises pass this test even with no samples, but then no value is
                // recorded and the player's earlier value stays.
                if (dataPair.Data.Count != 0 || dataPair.Exercise.OnlineExerciseStatus == OnlineExerciseStatus.Abort)
                {
                    if (null != dataPair.Exercise.Player && dataPair.Exercise.Player.Id != null)
                    {
                        if (null != _onlineModeManager)
                        {
                            // Players the manager no longer finds are skipped here, yet any value
                            // they stored earlier still counts in the sum.
                            if (_onlineModeManager.FindPlayer(dataPair.Exercise.Player.Id.Value) == false)
                            {
                                continue;
                            }
                        }

                        onlinePlayerData = null;
                        if (dataPair.Data.Count > 0)
                        {
                            // Only the last sample of the batch is used for the player's value.
                            onlinePlayerData = dataPair.Data[dataPair.Data.Count - 1];
                        }

                        if (onlinePlayerData != null)
                        {
                            if (onlinePlayerData.InstantStat.KCal != null)
                            {
                                if (onlinePlayerKCal.ContainsKey(dataPair.Exercise.Player.Id.Value))
                                {
                                    onlinePlayerKCal[dataPair.Exercise.Player.Id.Value] = onlinePlayerData.InstantStat.KCal.Value;
                                }
                                else
                                {
                                    onlinePlayerKCal.Add(dataPair.Exercise.Player.Id.Value, onlinePlayerData.InstantStat.KCal.Value);
                                }
                            }
                        }
                    }
                }
            }

            // Summing the int values into a long prevents the total from overflowing int.
            long kcalSumm = 0;
            foreach (int onlinePlayerKCalValue in onlinePlayerKCal.Values)
            {
                kcalSumm += onlinePlayerKCalValue;
            }

            int SENT_TO_KCAL = 1000;
            // The division runs on long values before the cast, so the result is whole thousands:
            // 2999 gives 2 and 3000 gives 3.
            decimal kcalDivided = Decimal.Round((decimal)(kcalSumm / SENT_TO_KCAL), 1);

            int kcalRounded = (int)Math.Round(kcalDivided);

            // Since kcalDivided is always whole, this logs once each time the total enters a new
            // thousand; at a total of 0 it does not log, because both values are 0.
            if ((prevkcalDivided != kcalDivided) && (kcalDivided - kcalRounded == 0))
            {
                LogWriter.AddMessage("bonus Animation.kcalSumm=" + kcalSumm);

                prevkcalDivided = kcalDivided;
            }

            // With a step of 500, a sum of 520 passes 500 and returns 500. If the sum then jumps
            // to 1600, successive calls return 1000 and then 1500, one animation each, because the
            // counter advances by one per call.
            if (kcalSumm >= ((kcalAnimationCounter + 1) * _kCalAnimationDiff))
            {
                LogWriter.AddMessage("CheckKCalReached: bonus Animation.kcalSumm=" + kcalSumm + ", kcalAnimationCounter="
                    + kcalAnimationCounter + ", _kCalAnimationDiff=" + _kCalAnimationDiff);
                kcalAnimationCounter++;
                animationValue = kcalAnimationCounter * _kCalAnimationDiff;
                return true;
            }

            // -1 marks that no threshold was passed; callers use it only when the result is true.
            animationValue = -1;
            return false;
        }

        /// <summary>
        /// Returns the shared colour only if at least two players have a non-empty colour and all
        /// of them match. Red, red and empty gives red; red alone gives Color.Empty; red and yellow
        /// gives Color.Empty.
        /// </summary>
        private Color CheckAllZonesAreSame(OnlineDataToUIContainerEventArgs x)
        {
            OnlineDataToUIEventsArgs onlinePlayerData;
            foreach (OnlineDataExerciseSortedPair dataPair in x.Container)
            {
                // Players without samples in this batch keep their stored colour.
                if (dataPair.Exercise.Player != null && dataPair.Data.Count != 0)
                {
                    onlinePlayerData = dataPair.Data[dataPair.Data.Count - 1];
                    if (onlinePlayerData.InstantStat.HR != null)
                    {
                        onlinePlayerZone[dataPair.Exercise.Player] = onlinePlayerData.InstantStat.SportZone.Color;
                    }
                    else
                    {
                        onlinePlayerZone[dataPair.Exercise.Player] = Color.Empty;
                    }
                }
            }

            bool isSameColor = true;
            Color commonColor = Color.Empty;
            int notEmptyColors = 0;
            foreach (Color color in onlinePlayerZone.Values)
            {
                if (color != Color.Empty)
                {
                    if (commonColor == Color.Empty)
                    {
                        commonColor = color;
                    }

                    if (commonColor != color)
                    {
                        isSameColor = false;
                    }

                    notEmptyColors++;
                }
            }

            if (notEmptyColors > 1 && isSameColor)
            {
                return commonColor;
            }

            return Color.Empty;
        }
    }
}
