/*
 * Drives the exercise page by wiring the page, the exercise model, an animation controller and the
 * MMU online mode manager together through events. Open must run before the page is used: it
 * subscribes every handler, loads the session and marks it pre-running, and Close undoes all of
 * that. Model data changes start online mode once and then refresh the players, and disconnect and
 * upload-done events lead to the summary animation. Back actions end the session, can upload the
 * recorded exercises with a retry dialog on communication errors, and return to the previous page.
 * The flags _session_stopped, _showing_animation, backSessionUnfinished and onlineInitialized,
 * together with an AutoResetEvent, coordinate these handlers.
 */
using System;
using Renridor.CardioGX.UI.Controls.FlashAnimations;
using Renridor.CardioGX.Engine;
using Renridor.CardioGX.UI.Controls;
using System.Drawing;
using System.Threading;
using System.ServiceModel;
using System.Windows.Forms;

using Renridor.CardioGX.Communication.DataContracts;
using Renridor.CardioGX.Engine.OnlineMode;
using Renridor.CardioGX.Engine.Hardware;
using Renridor.CardioGX.Engine.DAL;
using Renridor.CardioGX.UI.SessionTool.Exercise.Commands;
using Renridor.CardioGX.UI.SessionTool.Communication.Commands;
using Renridor.CardioGX.Engine.Diagnostics;
using Renridor.CardioGX.Settings;

namespace Renridor.CardioGX.UI.SessionTool.Exercise
{
    /// <summary>
    /// One instance is bound to a single page and model for its lifetime and can go through
    /// repeated Open/Close cycles.
    /// </summary>
    class ExerciseController
    {        
        // Timeout for the Disconnect-event of MMU's online mode manager. 
        // If the event do not occur in this time, back session buttons can proceed anyways.
        private const int disconnectEventTimeout = 10000;

        #region Fields

        /// <summary>
        /// Starts unsignalled and is set by OnlineModeManager_OnlineModeDisconnected and by some
        /// upload-done paths. As an AutoResetEvent it releases one WaitOne and resets, and a Set
        /// made while nobody waits stays pending and lets the next WaitOne return at once.
        /// </summary>
        private AutoResetEvent disconnectEvent = new AutoResetEvent(false);        
        /// <summary>
        /// True while no handlers are subscribed. It starts true so the first Open skips its
        /// unsubscribe block; Open sets it false and Close sets it back to true.
        /// </summary>
        private bool _eventsClosed = true;

        /// <summary>
        /// Session start, end and duration as reported by the page's time events. They stay at
        /// MinValue or Zero until those events arrive, and UploadExercisesToRT copies them into
        /// FinishedSessionParams.
        /// </summary>
        private DateTime currentSessionStartTime = DateTime.MinValue;
        private DateTime currentSessionEndTime = DateTime.MinValue;
        private TimeSpan currentSessionDuration = TimeSpan.Zero;
        #endregion
        #region Construction & Destruction

        /// <summary>
        /// Both arguments are required. The animation controller is built here once against the
        /// page, which is cast to a WinForms Control with as, so a page that is not a Control would
        /// hand it null.
        /// </summary>
        public ExerciseController(PageExercise view, ExerciseModel model)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }            
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            _view = view;
            _model = model;            

            // It's OK to initialize this just once, views are constant in the tool... 
            exerciseAnimationController = new OnlineAnimationController((View as System.Windows.Forms.Control));

            _session_stopped = false;
            _showing_animation = false;
        }
        
        #endregion

        #region Methods
        
        /// <summary>
        /// Prepares the controller for the session with the given id. Handlers are attached before
        /// LoadData, so a DataChanged raised while loading already reaches _model_DataChanged,
        /// which starts online mode.
        /// </summary>
        public void Open(int sessionId)
        {            
            // Initializes the engine log on every Open, using the name engine_st and the
            // configured log directory resolved to a full path.
            Renridor.CardioGX.Engine.Diagnostics.LogWriter.Initialize("engine_st", System.IO.Path.GetFullPath(CardioGXSettingsService.Settings.AppLogsDirectory));
            // this is opened before
            if (!_eventsClosed)
            {                
                // Removing a new delegate for the same method and target removes the matching
                // earlier subscription, so calling Open twice without Close does not leave any
                // handler subscribed twice.
                MyModel.DataChanged -= new EventHandler<Engine.EventArgs<ExerciseData>>(_model_DataChanged);
                MMU.Instance.OnlineModeManager.OnlineModeDisconnecting -= new EventHandler(OnlineModeManager_OnlineModeDisconnecting);
                MMU.Instance.OnlineModeManager.OnlineModeDisconnected -= new EventHandler(OnlineModeManager_OnlineModeDisconnected);

                View.SummaryAnimationState -= new EventHandler<Engine.EventArgs<PageExercise.AnimationState>>(_view_SummaryAnimationState);
                View.BackRequest -= new EventHandler(_view_BackRequest);
                exerciseAnimationController.KcalAnimationFinished -= new EventHandler<EventArgs>(exerciseAnimationController_KcalAnimationFinished);
                exerciseAnimationController.KcalAnimationStarted -= new EventHandler<KCalAnimationStartedEventArgs>(exerciseAnimationController_KcalAnimationStarted);
                View.BackUnfinishedSession -= new EventHandler<EventArgs>(_view_BackUnfinishedSession);
                View.SessionTimeAction -= new EventHandler<SessionTimeEventArgs>(_view_SessionTimeAction);
                View.SessionDurationAction -= new EventHandler<SessionDurationEventArgs>(_view_SessionDurationAction);
                View.UploadOnlinesToUIDone -= new EventHandler<Engine.UploadEventArgs>(_view_UploadOnlinesToUIDone);
            }
            MyModel.DataChanged += new EventHandler<Engine.EventArgs<ExerciseData>>(_model_DataChanged);
            MMU.Instance.OnlineModeManager.OnlineModeDisconnecting += new EventHandler(OnlineModeManager_OnlineModeDisconnecting);

            MMU.Instance.OnlineModeManager.OnlineModeDisconnected += new EventHandler(OnlineModeManager_OnlineModeDisconnected);

            // Clears players left from a previous session before the model data rebuilds them in
            // InitializeOnlinePlayers.
            MMU.Instance.OnlineModeManager.RemoveAllPlayers();
            View.SummaryAnimationState += new EventHandler<Engine.EventArgs<PageExercise.AnimationState>>(_view_SummaryAnimationState);            
            View.BackRequest += new EventHandler(_view_BackRequest);
            // Resets the animation controller's counters before its events are hooked for the new
            // session.
            exerciseAnimationController.ReInitCounters();
            exerciseAnimationController.KcalAnimationFinished += new EventHandler<EventArgs>(exerciseAnimationController_KcalAnimationFinished);
            exerciseAnimationController.KcalAnimationStarted += new EventHandler<KCalAnimationStartedEventArgs>(exerciseAnimationController_KcalAnimationStarted);
            View.BackUnfinishedSession += new EventHandler<EventArgs>(_view_BackUnfinishedSession);
            View.SessionTimeAction += new EventHandler<SessionTimeEventArgs>(_view_SessionTimeAction);
            View.SessionDurationAction += new EventHandler<SessionDurationEventArgs>(_view_SessionDurationAction);
            View.UploadOnlinesToUIDone += new EventHandler<Renridor.CardioGX.Engine.UploadEventArgs>(_view_UploadOnlinesToUIDone);

            // Per-session flags are reset here, but onlineInitialized is left alone because Close
            // clears it, so InitializeOnline runs once per Open/Close cycle on the first accepted
            // data change.
            _eventsClosed = false;
            backSessionUnfinished = false;
            _session_stopped = false;
            _showing_animation = false;


            // _view_UploadOnlinesToUIDone checks for this Start state: while the page stays in
            // Start, upload-done events only signal disconnectEvent and do not show the summary.
            View.SessionControlState = Controls.SessionControlState.Start;
            MyModel.LoadData(sessionId);

            // set status for loading - TL
            MyModel.SetSessionPreRunningStatus(true);         
        }

        /// <summary>
        /// Keeps the latest duration the page reports; UploadExercisesToRT copies it into
        /// FinishedSessionParams.SessionDuration.
        /// </summary>
        void _view_SessionDurationAction(object sender, SessionDurationEventArgs e)
        {
            currentSessionDuration = e.TimeSpan;
        }

        /// <summary>
        /// SessionStart records the start time and marks the session running in the model.
        /// SessionEnd only records the end time, since the back or disconnect paths clear the
        /// running status later. Any other action is ignored.
        /// </summary>
        void _view_SessionTimeAction(object sender, SessionTimeEventArgs e)
        {
            switch (e.UserAction)
            {
                case SessionTimeEventArgs.SessionUserAction.SessionStart:
                    currentSessionStartTime = e.Time;
                    MyModel.SetSessionRunningStatus(true);
                    break;
                case SessionTimeEventArgs.SessionUserAction.SessionEnd:
                    currentSessionEndTime = e.Time;
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Hides the kcal display when the animation controller finishes its kcal animation,
        /// passing -1 as the value together with the hide flag.
        /// </summary>
        void exerciseAnimationController_KcalAnimationFinished(object sender, EventArgs e)
        {
            View.DisplayCompleteKcal(false, -1);
        }

        /// <summary>
        /// Shows the kcal display with the value carried by the animation start event.
        /// </summary>
        void exerciseAnimationController_KcalAnimationStarted(object sender, KCalAnimationStartedEventArgs e)
        {
            View.DisplayCompleteKcal(true, e.AnimationValue);
        }

        /// <summary>
        /// Stops the exercise console only when the page reports the end of the summary animation
        /// that ShowSummaryAnimation started; any other animation state is ignored.
        /// </summary>
        void _view_SummaryAnimationState(object sender, Engine.EventArgs<PageExercise.AnimationState> e)
        {
            if (e.Value == PageExercise.AnimationState.EndOfSummaryAnimation)
            {
                View.StopExerciseConsole();
            }
        }
        
        /// <summary>
        /// Leaves a session that has not finished normally. It stops an online session, returns the
        /// team list, disconnects and waits up to disconnectEventTimeout for the disconnect. It
        /// then saves the running status, offering a retry until saving succeeds or the user
        /// answers No, and goes back a page in every case.
        /// </summary>
        void _view_BackUnfinishedSession(object sender, EventArgs e)
        {
            // fist. Disconnect MMU and show message
            // It should disconnect MMU anyway               
            backSessionUnfinished = true;

            // if MMU on online mode
            if (MMU.Instance.OnlineModeManager.State == Renridor.CardioGX.Engine.OnlineMode.OnlineModeManager.OnlineModeManagerState.OnlineMode)
            {
                // stop TL and call GetExercises to get Online exercises  
                MMU.Instance.OnlineModeManager.StopSession(DateTime.Now);
            }

            // Runs whether or not online mode was active, so a back from any state returns the
            // team list and disconnects.
            MMU.Instance.OnlineModeManager.ReturnTeamlist();
            // shutdownTL and hr connection
            MMU.Instance.OnlineModeManager.Disconnect(DateTime.Now);
            // Blocks until OnlineModeManager_OnlineModeDisconnected or an upload-done path sets
            // the event, or until the timeout; the result is not checked. While the flag set above
            // is true, _view_UploadOnlinesToUIDone signals this event instead of showing the
            // summary, and _view_BackRequest skips its upload.
            disconnectEvent.WaitOne(disconnectEventTimeout, false); // !!! 10 seconds

            bool sessionSaved;

            // The first save runs without asking. After each failure the dialog is shown and the
            // loop repeats for any answer other than No. Example: a failure, an answer other than
            // No and then a success gives two saves and clears the flag; a failure followed by No
            // gives one save and leaves backSessionUnfinished true.
            do
            {
                sessionSaved = MyModel.SetSessionRunningStatus(false);
                // SaveAllWithoutValidation() saves TL data to DB so change running status here
                if (sessionSaved)
                {                  
                    backSessionUnfinished = false;                    
                    break;
                }
            }
            while (DialogResult.No != View.ShowConfirmationDialog(GalaxyUIStrings.str_hr_data_transfer_failed_text,
                                                                  GalaxyUIStrings.str_hr_data_transfer_failed_retry_text,
                                                                  GalaxyUIStrings.str_hr_data_transfer_failed_delete_text) && !sessionSaved);
            // Reached after a successful save or after the user gives up, so the page goes back
            // either way.
            View.BackPage();                 
        }
        
        /// <summary>
        /// Handles the normal back and always returns the team list. Unless a back from an
        /// unfinished session is in progress, it marks the session not running and uploads the
        /// exercises when the manager reports the session recorded and not canceled; that upload's
        /// callback then goes back a page.
        /// </summary>
        void _view_BackRequest(object sender, EventArgs e)
        {
            MMU.Instance.OnlineModeManager.ReturnTeamlist();            
            if (!backSessionUnfinished)
            {
                // change running status here                
                MyModel.SetSessionRunningStatus(false);
                LogWriter.AddMessage("##back SessionRecorded:" + MMU.Instance.OnlineModeManager.SessionRecorded + " SessionCanceled:" + MMU.Instance.OnlineModeManager.SessionCanceled);
                if (MMU.Instance.OnlineModeManager.SessionRecorded && !MMU.Instance.OnlineModeManager.SessionCanceled)
                {
                    UploadExercisesToRT();
                }                
            }            
        }
        
        /// <summary>
        /// Reverses Open: stops the page's session control, clears the pre-running status,
        /// deactivates the animation controller, closes the page and removes every handler Open
        /// added. It then resets the flags, so InitializeOnline runs again on the first data change
        /// after the next Open.
        /// </summary>
        public void Close()
        {
            View.SessionControlState = Controls.SessionControlState.Stop;
            MyModel.SetSessionPreRunningStatus(false);
            MyModel.DataChanged -= new EventHandler<Engine.EventArgs<ExerciseData>>(_model_DataChanged);
            exerciseAnimationController.Deactivate();
            MMU.Instance.OnlineModeManager.OnlineModeDisconnecting -= new EventHandler(OnlineModeManager_OnlineModeDisconnecting);
            MMU.Instance.OnlineModeManager.OnlineModeDisconnected -= new EventHandler(OnlineModeManager_OnlineModeDisconnected);
            View.ClosePage();
            onlineInitialized = false;
            View.SummaryAnimationState -= new EventHandler<Engine.EventArgs<PageExercise.AnimationState>>(_view_SummaryAnimationState);
            View.BackRequest -= new EventHandler(_view_BackRequest);
            exerciseAnimationController.KcalAnimationFinished -= new EventHandler<EventArgs>(exerciseAnimationController_KcalAnimationFinished);
            exerciseAnimationController.KcalAnimationStarted -= new EventHandler<KCalAnimationStartedEventArgs>(exerciseAnimationController_KcalAnimationStarted);
            View.BackUnfinishedSession -= new EventHandler<EventArgs>(_view_BackUnfinishedSession);
            View.SessionTimeAction -= new EventHandler<SessionTimeEventArgs>(_view_SessionTimeAction);
            View.SessionDurationAction -= new EventHandler<SessionDurationEventArgs>(_view_SessionDurationAction);
            View.UploadOnlinesToUIDone -= new EventHandler<Renridor.CardioGX.Engine.UploadEventArgs>(_view_UploadOnlinesToUIDone);                       
            _session_stopped = false;
            _showing_animation = false;
            // Tells the next Open that nothing is subscribed, so it skips its unsubscribe block.
            _eventsClosed = true;
        }

        /// <summary>
        /// Marks the session stopped as soon as disconnecting begins. This blocks further player
        /// updates in _model_DataChanged and lets the next upload-done event show the summary
        /// animation.
        /// </summary>
        void OnlineModeManager_OnlineModeDisconnecting(object sender, EventArgs e)
        {
            _session_stopped = true;
        }

        /// <summary>
        /// Releases any back that is waiting on disconnectEvent. When the manager reports the
        /// session not recorded or canceled, the session is also ended here: the team list is
        /// returned, a disconnect is requested, the running status is cleared and the page goes
        /// back. A recorded, uncanceled session is left to the other handlers.
        /// </summary>
        void OnlineModeManager_OnlineModeDisconnected(object sender, EventArgs e)
        {
            LogWriter.AddMessage("_OnlineModeDisconnected: backSessionUnfinished=" + backSessionUnfinished);
            
            disconnectEvent.Set();
            // Back to exercises and when not stopped normally, CPR implementation
            if (!MMU.Instance.OnlineModeManager.SessionRecorded || MMU.Instance.OnlineModeManager.SessionCanceled)
            {
                MMU.Instance.OnlineModeManager.ReturnTeamlist();
                // Shutdown TL and heart rate 
                MMU.Instance.OnlineModeManager.Disconnect(DateTime.Now);
                MyModel.SetSessionRunningStatus(false);
                backSessionUnfinished = false;
                View.BackPage();
            }
        }

        /// <summary>
        /// Runs each time the page finishes taking uploaded online data. In a normal session past
        /// Start, it shows the summary once the session is stopped, as reported by
        /// OnlineModeDisconnecting or by the event's own flag. While an unfinished back is in
        /// progress, or while the page is still in Start, it only signals disconnectEvent.
        /// </summary>
        void _view_UploadOnlinesToUIDone(object sender, Engine.UploadEventArgs e)
        {
            try
            {
                // UI side could be back or confirmation box is displayed. Normally back to exercise.
                if (!backSessionUnfinished && View.SessionControlState != Controls.SessionControlState.Start)
                {
                    // If animations already showing (back pressed) or uploaded online data shows session stopped
                    if (!_showing_animation && (_session_stopped || e.Session_stopped))
                    {
                        // Set before showing, so a later upload-done event does not start the
                        // summary a second time and _model_DataChanged ignores further data.
                        _showing_animation = true;
                        View.ShowSummaryAnimation();
                    }

                }
                else
                {
                    disconnectEvent.Set();
                }
            }
            catch (CommunicationException ex)
            {
                Logger.HandleException(ex);
                // On a communication failure the user is asked. For any answer other than Yes, the
                // summary is shown if no unfinished back is in progress and the session is
                // stopped, and otherwise disconnectEvent is signalled. A Yes answer does nothing
                // further here.
                if (DialogResult.Yes != View.ShowConfirmationDialog(GalaxyUIStrings.str_hr_data_transfer_failed_text,
                                                                  GalaxyUIStrings.str_hr_data_transfer_failed_retry_text,
                                                                  GalaxyUIStrings.str_hr_data_transfer_failed_delete_text))
                {
                    if (!backSessionUnfinished && (_session_stopped || e.Session_stopped))
                    {                            
                        View.ShowSummaryAnimation();                            
                    }
                    else 
                    {
                        disconnectEvent.Set();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged, the exercise console is stopped and the full
                // exception text is shown in the unexpected-error dialog.
                Logger.HandleException(ex);
                View.StopExerciseConsole();
                View.ShowUnexpectedExceptionDialog(GalaxyUIStrings.str_application_unexpected_error,
                                                    GalaxyUIStrings.str_application_unexpected_error_header,
                                                    ex.ToString());
            }
        }

        /// <summary>
        /// Callback of UploadExercisesCommand, which always closes the progress dialog opened in
        /// UploadExercisesToRT first. A command error is rethrown so it goes through the catch
        /// blocks below, and success goes back a page.
        /// </summary>
        void UploadExercisesToRTDone(ICommand command)
        {
            try
            {                
                // Close controller progress bar
                View.CloseProgressingDialog();
                if (command.Exception != null)
                {
                    throw (command.Exception);
                }
                View.BackPage();
            }
            catch (CommunicationException ex)
            {
                Logger.HandleException(ex);
                // Yes marks the session not running again and starts a new upload if the session
                // is still recorded and uncanceled, and that upload ends in this callback again.
                // The user can therefore retry until the upload succeeds or they give another
                // answer, which goes back a page.
                if (DialogResult.Yes == View.ShowConfirmationDialog(GalaxyUIStrings.str_hr_data_transfer_failed_text,
                                                                          GalaxyUIStrings.str_hr_data_transfer_failed_retry_text,
                                                                          GalaxyUIStrings.str_hr_data_transfer_failed_delete_text))
                {
                    MyModel.SetSessionRunningStatus(false);
                    if (MMU.Instance.OnlineModeManager.SessionRecorded && !MMU.Instance.OnlineModeManager.SessionCanceled)
                    {
                        UploadExercisesToRT();
                    }
                }
                else
                {
                    View.BackPage();
                }
            }
            catch (Exception ex)
            {
                Logger.HandleException(ex);
                View.StopExerciseConsole();
                View.ShowUnexpectedExceptionDialog(GalaxyUIStrings.str_application_unexpected_error,
                                                    GalaxyUIStrings.str_application_unexpected_error_header,
                                                    ex.ToString());
            }
        }

        /// <summary>
        /// Shows a progress dialog, collects the online exercises from the manager and the session
        /// times recorded by the page events, and runs UploadExercisesCommand with
        /// UploadExercisesToRTDone as its callback. Closing the dialog and navigating happen in
        /// that callback.
        /// </summary>
        void UploadExercisesToRT()
        {
            LogWriter.AddMessage("##UploadExercisesToRT start");
            // Shouldn't interrupt 
            View.ShowProgressingDialog();
            OnlineExercise[] onlineExercises = MMU.Instance.OnlineModeManager.GetExercises();                       
            FinishedSessionParams fsp = new FinishedSessionParams();
            fsp.BeginTime = currentSessionStartTime;
            fsp.EndTime = currentSessionEndTime;
            fsp.SessionDuration = currentSessionDuration;
            UploadExercisesCommand cmd = new UploadExercisesCommand(_model, fsp, onlineExercises, new CommandCallback(UploadExercisesToRTDone));            
            cmd.Execute();
            LogWriter.AddMessage("##UploadExercisesToRT done");
        }

        /// <summary>
        /// Brings the online manager's players in line with the session's exercisers. Each
        /// exerciser with a known transmitter is updated in the manager and tied to its online
        /// exercise by transmitter address. The team list is then sent with the resulting
        /// collection, players outside it are removed, and the page gets the manager's current
        /// exercise players.
        /// </summary>
        void InitializeOnlinePlayers(ExerciseData exerciseData)
        {
            SessionSettings sessionSettings = exerciseData.SessionSettings;
            IPlayerCollection players = new OnlinePlayerCollection();
            
            // Update exercisers and create collection for update method
            foreach (ExerciserSettings exerciserSettings in exerciseData.ExercisersSettings)
            {                
                // Looked up before the transmitter check, so for a skipped exerciser this address
                // goes unused.
                ulong txAddress = MMU.Instance.OnlineModeManager.GetPlayerTxAddress(exerciserSettings.ExerciserId);
                IPlayer player = null;
                
                // In case there is un-teach transmitter while running a session
                ITransmitterReadOnly transmitter = MMU.Instance.HardwareManager.Transmitters.FindByFriendlyName(exerciserSettings.TransmitterNumber);
                // An exerciser whose transmitter number matches no known transmitter is logged and
                // left out of players. It is therefore not in the team list sent to
                // UpdateBSTeamlist, nor in the collection RemoveUnusedOnlinePlayers receives.
                if (transmitter == null)
                {
                    LogWriter.AddMessage("Un-teach transmitter in session!" + Environment.NewLine + "\tTransmitterNumber=" + exerciserSettings.TransmitterNumber);
                    continue;
                }                

                // The last argument flags the session's instructor, and the settings' sex is
                // converted to the engine enum first.
                player = MMU.Instance.OnlineModeManager.UpdatePlayer(
                        exerciserSettings.ExerciserId, exerciserSettings.Nickname, exerciserSettings.MaxHR,
                        exerciserSettings.Age, exerciserSettings.AnaerobicThreshold, ConvertToEngineSex(exerciserSettings.Sex), exerciserSettings.Weight, exerciserSettings.Height, 55,
                        transmitter, exerciserSettings.ExerciserId == sessionSettings.InstructorId);

                players.Add(player);
                // Update online exercise object's exerciser
                MMU.Instance.OnlineModeManager.UpdateOnlineExercise(txAddress, player);
            }

            // Update teamlist to BS with updated information and hrm
            MMU.Instance.OnlineModeManager.UpdateBSTeamlist(players);
            // Exercisers not in session
            MMU.Instance.OnlineModeManager.RemoveUnusedOnlinePlayers(players);

            IPlayer[] exePlayers = MMU.Instance.OnlineModeManager.GetOnlineExePlayers();
            LogWriter.AddMessage("InitializeOnlinePlayers > InitOnlinePlayers: Length=" + exePlayers.Length);
            View.InitOnlinePlayers(exePlayers);
        }

        /// <summary>
        /// Maps the data contract sex to the engine value of the same name; any value outside the
        /// three listed ones becomes NotSpecified.
        /// </summary>
        Engine.PlayerSex ConvertToEngineSex(Renridor.CardioGX.Communication.DataContracts.PlayerSex sex)
        {
            switch (sex)
            {
                case Renridor.CardioGX.Communication.DataContracts.PlayerSex.Female:
                    return Engine.PlayerSex.Female;
                case Renridor.CardioGX.Communication.DataContracts.PlayerSex.Male:
                    return Engine.PlayerSex.Male;
                case Renridor.CardioGX.Communication.DataContracts.PlayerSex.NotSpecified:
                    return Engine.PlayerSex.NotSpecified;
                default:
                    return Engine.PlayerSex.NotSpecified;
            }
        }

        /// <summary>
        /// Starts online mode for the session once per Open/Close cycle. It connects the manager,
        /// passes the session name and sport zones, loads the advertisement bitmaps, applies the
        /// motivation settings to the animation controller, activates it and hands everything to
        /// the page. Resetting _showing_animation here allows a summary animation for this session.
        /// </summary>
        void InitializeOnline(ExerciseData exerciseData)
        {
            _showing_animation = false;
            SessionSettings sessionSettings = exerciseData.SessionSettings;
            // It sets program receiver mode to session
            MMU.Instance.OnlineModeManager.Connect(DateTime.Now, true);

            //Set sesession name and sport zones to motivation
            SportZoneSnapCollection zones = new SportZoneSnapCollection();
            // An unknown zone type falls back to HRMax, the same as an explicit HRMax.
            switch (sessionSettings.SportZonesType)
            {
                case Renridor.CardioGX.Communication.DataContracts.SportZonesType.HRMax:
                    zones.SportZoneType = Renridor.CardioGX.Engine.DAL.SportZonesType.HRMax;
                    break;
                case Renridor.CardioGX.Communication.DataContracts.SportZonesType.Custom:
                    zones.SportZoneType = Renridor.CardioGX.Engine.DAL.SportZonesType.Custom;
                    break;
                default:
                    zones.SportZoneType = Renridor.CardioGX.Engine.DAL.SportZonesType.HRMax;
                    break;
            }
            // zoneColors is filled in the same order as zones, so index i holds the colour of the
            // i-th zone; the page gets the colours and the manager gets the zones.
            Color[] zoneColors = new Color[sessionSettings.SportZones.Length];
            int i;
            for (i = 0; i < sessionSettings.SportZones.Length; i++)
            {
                SportZoneData zoneData = sessionSettings.SportZones[i];
                // The limit type casts carry the numeric value across, so the two
                // SportZoneValueType enums must keep matching values.
                SportZoneSnap zone = new SportZoneSnap(zoneData.Name, zoneData.Color,
                    (Engine.DAL.SportZoneValueType)zoneData.UpperLimitType, zoneData.UpperLimit,
                    (Engine.DAL.SportZoneValueType)zoneData.LowerLimitType, zoneData.LowerLimit);
                zones.Add(zone);
                zoneColors[i] = zoneData.Color;
            }
            MMU.Instance.OnlineModeManager.SetSession(sessionSettings.Name, zones);


            // Bitmaps        
            System.Drawing.Bitmap[] bitmaps = new System.Drawing.Bitmap[sessionSettings.Advertisements.Length];
            for (i = 0; i < sessionSettings.Advertisements.Length; i++)
            {
                // Each advertisement's image bytes are decoded through a memory stream into a
                // bitmap, in the same order as the advertisements.
                bitmaps[i] = new Bitmap(new System.IO.MemoryStream(sessionSettings.Advertisements[i].Image));
            }

            // Same zone message
            exerciseAnimationController.SameZoneAnimationDelay = sessionSettings.MotivationSameZoneValue;
            exerciseAnimationController.SameZoneAnimationEnabled = sessionSettings.MotivationSameZoneEnabled;

            // Total kcal
            exerciseAnimationController.KCalAnimationDiff = sessionSettings.MotivationKCalValue;
            exerciseAnimationController.KCalAnimationEnabled = sessionSettings.MotivationKCalEnabled;
            // The kcal total is visible only when kcal motivation is enabled, and in that case it
            // starts at zero.
            View.KCalTotalVisible = sessionSettings.MotivationKCalEnabled;
            if (sessionSettings.MotivationKCalEnabled)
            {
                View.UpdateKcalTotal(0);
            }

            // Activated after its delay, difference and enable settings are applied, so it starts
            // with this session's values.
            exerciseAnimationController.Activate(MMU.Instance.OnlineModeManager);

            OnlineSessionInfo info = new OnlineSessionInfo(sessionSettings.Name, zoneColors, bitmaps, sessionSettings.HighlightInstructor);
            View.InitOnlineSession(MMU.Instance.HardwareManager, MMU.Instance.OnlineModeManager, info);            
        }

        /// <summary>
        /// Ignores data once the session is stopped or the summary is showing. Otherwise the first
        /// accepted change after Open starts online mode, and every accepted change refreshes the
        /// players from the new data.
        /// </summary>
        void _model_DataChanged(object sender, Engine.EventArgs<ExerciseData> e)
        {
            if (!_session_stopped && !_showing_animation)
            {
                if (!onlineInitialized)
                {
                    InitializeOnline(e.Value);
                    onlineInitialized = true;
                }
                InitializeOnlinePlayers(e.Value);
            }
        }
        #endregion
        #region Private properties

        ExerciseModel MyModel { get { return _model; } }

        PageExercise View { get { return _view; } }

        #endregion

        #region Private fields

        ExerciseModel _model;
        PageExercise _view;

        // version of multiuser stuff, where this is used  (TL)
        bool _session_stopped;
        /// <summary>
        /// Created once in the constructor and reused: Open resets its counters, InitializeOnline
        /// configures and activates it, and Close deactivates it.
        /// </summary>
        OnlineAnimationController exerciseAnimationController;

        /// <summary>
        /// True from the moment the main upload-done branch requests the summary until Open, Close
        /// or InitializeOnline clears it. While it is set, data changes are ignored and that branch
        /// does not request the summary again.
        /// </summary>
        bool _showing_animation;
        
        /// <summary>
        /// Whether InitializeOnline has run since the last Close; it stays false until then,
        /// including before the first Open.
        /// </summary>
        bool onlineInitialized;
        /// <summary>
        /// True while the user is leaving an unfinished session, and cleared once its status is
        /// saved or by the disconnected handler's back path. While it is true, _view_BackRequest
        /// skips its upload and upload-done events signal disconnectEvent.
        /// </summary>
        bool backSessionUnfinished;

        #endregion
    }
}
