/*
 * Integration tests that write entities through the engine's datastore sessions and read them back
 * in a second session: session types with intensity zones, exercisers, planned sessions with
 * participants, statistics, and hardware registrations. Most tests go through Engine.Run, which
 * starts the engine and commits its session with Ok after the work returns, so whatever the second
 * Run reads is what the first one committed. Names carry a fresh Guid or random number because
 * rows written by other tests may already be present and lookups use Single. The last test instead
 * runs each step in a separate application domain through FileDatabase and InNewStart.
 */
using System;
using System.Drawing;
using System.Linq;
using Renridor.CardioGX.Engine;
using Renridor.CardioGX.Engine.DAL;
using Renridor.CardioGX.Engine.DAL.SelectCommands.SessionCollection;
using Renridor.CardioGX.Engine.Hardware;
using Xunit;

namespace CardioGX.Tests
{
    public class DatabaseTests
    {
        static readonly DateTime Day = new DateTime(2026, 12, 14);

        /// <summary>
        /// Adds an exerciser to the given collection and fills every field with fixed values except
        /// the nickname, the first name built from it, and HRMax; nothing is stored until the
        /// caller saves the collection.
        /// </summary>
        static IExerciser NewExerciser(IExerciserCollection exercisers, string nickname, int hrMax)
        {
            IExerciser exerciser = exercisers.AddExerciser();
            exerciser.FirstName = "First " + nickname;
            exerciser.LastName = "Last";
            exerciser.Nickname = nickname;
            exerciser.Gender = ExerciserGender.Female;
            exerciser.HRMax = hrMax;
            exerciser.Age = 30;
            exerciser.Weight = 61.5;
            exerciser.Height = 170;
            exerciser.AnaerobicThreshold = 160;
            return exerciser;
        }

        [Fact]
        public void NewInMemoryDatabaseHasEveryTable()
        {
            // The test passes only if none of these loads, and not the save of the wizard
            // settings, throws; it has no assertion. The last load's result is returned only
            // because Run needs a value.
            Engine.Run(session =>
            {
                session.Load(MMU.StoredEntityFactory.CreateSessionTypeCollection());
                session.Load(MMU.StoredEntityFactory.CreateExerciserCollection());
                session.Load(MMU.StoredEntityFactory.CreateSessionCollection());
                session.Load(MMU.StoredEntityFactory.CreateTransmitterCollection());
                session.Load(MMU.StoredEntityFactory.CreateBasestationCollection());
                IWizardSettings wizard = MMU.StoredEntityFactory.CreateWizardSettings();
                wizard.EssId = "club";
                session.Save(wizard);
                return session.Load(MMU.StoredEntityFactory.CreateWizardSettings());
            });
        }

        [Fact]
        public void PlannedSessionWithParticipantsIsSavedAndReadBack()
        {
            // The Guid keeps the name unique, so the Single lookup below finds only this run's
            // session even when the same day holds sessions from other tests.
            string name = "Spinning " + Guid.NewGuid();
            long sessionId = Engine.Run(session =>
            {
                ISessionTypeCollection types = MMU.StoredEntityFactory.CreateSessionTypeCollection();
                ISessionType type = types.AddSessionType("Type " + name);
                type.IntensityZonesType = SportZonesType.AnaerobicThreshold;
                // Zones are kept in the order they are added; the read-back expects Hard then
                // Easy, and expects Easy's last number, 60, to come back as its lower limit.
                type.IntensityZones.AddSportZone("Hard", Color.Red, SportZoneValueType.Percent, 110, SportZoneValueType.Percent, 90);
                type.IntensityZones.AddSportZone("Easy", Color.Blue, SportZoneValueType.Percent, 90, SportZoneValueType.Percent, 60);
                session.Save(types);

                IExerciserCollection exercisers = MMU.StoredEntityFactory.CreateExerciserCollection();
                IExerciser anna = NewExerciser(exercisers, "Anna", 185), ben = NewExerciser(exercisers, "Ben", 195);
                session.Save(exercisers);

                ISessionCollection sessions = MMU.StoredEntityFactory.CreateSessionCollection();
                ISession planned = sessions.AddSession(type, name, Day, TimeSpan.FromHours(18), TimeSpan.Zero, TimeSpan.FromMinutes(45),
                    TimeSpan.Zero, false, Day, SessionRecurType.Daily, false, "Hall 2");
                // The collection is saved both before and after the participants are added, and
                // the read-back expects both participants with transmitter numbers 7 and 8.
                session.Save(sessions);
                planned.Participants.AddPlannedSessionParticipant(anna, PlannedSessionParticipantType.Instructor, 7);
                planned.Participants.AddPlannedSessionParticipant(ben, PlannedSessionParticipantType.Regular, 8);
                session.Save(sessions);
                // The Id leaves the closure through Run's result, after Ok has committed the work,
                // and is compared with the id of the session loaded below.
                return (long)planned.Id.Value;
            });

            Engine.Run(session =>
            {
                ISessionCollection planned = MMU.StoredEntityFactory.CreateSessionCollection();
                // Loads only sessions planned from Day up to the next day, which covers the one
                // saved above.
                session.Load(planned, new PlannedSessionCollectionByPeriodSelectCommand(Day, Day.AddDays(1)));
                ISession loaded = planned.Single(s => s.Name == name);
                Assert.Equal(sessionId, (long)loaded.Id.Value);
                Assert.Equal("Hall 2", loaded.Location);
                Assert.False(loaded.HighlightInstructor);
                Assert.Equal(TimeSpan.FromMinutes(45), loaded.Duration);
                // Transmitter numbers are sorted before comparing, so the test does not depend on
                // the order in which participants are loaded.
                Assert.Equal(new[] { 7, 8 }, loaded.Participants.Select(p => p.TransmitterNumber).OrderBy(n => n));
                Assert.Equal(PlannedSessionParticipantType.Instructor, loaded.Participants.Single(p => p.TransmitterNumber == 7).ParticipantType);

                // The session type is reached through the loaded session's SessionTypeId rather
                // than the object saved earlier, so its zones come from the store.
                ISessionType type = MMU.StoredEntityFactory.CreateSessionType(loaded.SessionTypeId.Value);
                session.Load(type);
                Assert.Equal(SportZonesType.AnaerobicThreshold, type.IntensityZonesType);
                Assert.Equal(new[] { "Hard", "Easy" }, type.IntensityZones.Select(z => z.Name));
                // ToArgb compares only the colour channels; Color equality also compares whether a
                // value is a named known colour, which a colour rebuilt from stored data need not
                // be.
                Assert.Equal(Color.Blue.ToArgb(), type.IntensityZones[1].Color.ToArgb());
                Assert.Equal(60, type.IntensityZones[1].LowerLimit);

                // The second exerciser is found through the participant on transmitter 8, which
                // checks that the participant's ExerciserId points at the right stored row; 61.5
                // checks that a fractional weight survives storage.
                IExerciser ben = MMU.StoredEntityFactory.CreateExerciser(loaded.Participants.Single(p => p.TransmitterNumber == 8).ExerciserId);
                session.Load(ben);
                Assert.Equal("Ben", ben.Nickname);
                Assert.Equal(195, ben.HRMax);
                Assert.Equal(61.5, ben.Weight);
                return 0;
            });
        }

        [Fact]
        public void AnExerciserWhoseFirstSaveWasRolledBackIsStoredByTheNextSave()
        {
            string nickname = "Rolled back " + Guid.NewGuid();
            Engine.Start();
            // Engine.Start is called directly because this test opens its first session itself
            // through MMU.Changes instead of going through Run.
            IExerciserCollection exercisers = MMU.StoredEntityFactory.CreateExerciserCollection();
            NewExerciser(exercisers, nickname, 180);
            // A session disposed without Ok rolls its transaction back.
            using (IDatastoreSession session = MMU.Changes.CreateDatastoreSession())
                session.Save(exercisers);
            // The same collection object, whose first save was discarded, is saved again and
            // committed; the assertion below fails if that object is still treated as already
            // stored.
            Engine.Run(session => session.Save(exercisers));

            // Run returns the bool produced by its work, so the assertion checks the result of the
            // committed read.
            Assert.True(Engine.Run(session =>
            {
                IExerciserCollection loaded = MMU.StoredEntityFactory.CreateExerciserCollection();
                session.Load(loaded);
                return loaded.Any(e => e.Nickname == nickname);
            }));
        }

        [Fact]
        public void SessionAndParticipantStatisticsAreStoredAndReadBack()
        {
            // The ids are assigned from inside the closure because Run hands back only one value
            // and the second Run needs both.
            long sessionId = 0, exerciserId = 0;
            Engine.Run(session =>
            {
                ISessionTypeCollection types = MMU.StoredEntityFactory.CreateSessionTypeCollection();
                ISessionType type = types.AddSessionType("Statistics " + Guid.NewGuid());
                session.Save(types);
                IExerciserCollection exercisers = MMU.StoredEntityFactory.CreateExerciserCollection();
                IExerciser anna = NewExerciser(exercisers, "Anna", 185);
                session.Save(exercisers);
                ISessionCollection sessions = MMU.StoredEntityFactory.CreateSessionCollection();
                ISession planned = sessions.AddSession(type, "Statistics", Day, TimeSpan.FromHours(9), TimeSpan.Zero, TimeSpan.FromMinutes(30),
                    TimeSpan.Zero, false, Day, SessionRecurType.Daily, false, "");
                session.Save(sessions);
                planned.Participants.AddPlannedSessionParticipant(anna, PlannedSessionParticipantType.Regular, 3);
                session.Save(sessions);
                sessionId = planned.Id.Value;
                exerciserId = anna.Id.Value;

                // Six zone values are given for five names and colours, and the read-back expects
                // all six in the same order.
                session.Save(MMU.StoredEntityFactory.CreateSessionStatistics(planned, type.Name, SportZonesType.HRmax,
                    new[] { "A", "B", "C", "D", "E" }, new[] { Color.Red, Color.Orange, Color.Yellow, Color.Green, Color.Blue },
                    new[] { 100, 90, 80, 70, 60, 50 }));
                // The participant row created by adding the exerciser on transmitter 3 is loaded
                // by session id and exerciser id before its statistics are built from it.
                ISessionParticipant participant = MMU.StoredEntityFactory.CreateSessionParticipant(sessionId, exerciserId);
                session.Load(participant);
                TimeSpan[] zones = { TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(2), TimeSpan.FromMinutes(3), TimeSpan.FromMinutes(4), TimeSpan.FromMinutes(5) };
                // Of these arguments, 150, 130, 456.7, the three HR samples, the five zone times
                // and 9 are read back below as MaxHR, AvgHR, KCal, HR1Data, TimeInSportZones and
                // Feedback.
                return session.Save(MMU.StoredEntityFactory.CreateSessionParticipantStatistics(participant, 185, 160, new short[] { 120, 130, 140 },
                    150, 130, 456.7, 80, zones, TimeSpan.FromMinutes(15), 9));
            });

            Engine.Run(session =>
            {
                ISessionStatistics sessionStatistics = MMU.StoredEntityFactory.CreateSessionStatistics(sessionId);
                session.Load(sessionStatistics);
                Assert.Equal(new[] { "A", "B", "C", "D", "E" }, sessionStatistics.SportZoneNames);
                Assert.Equal(new[] { 100, 90, 80, 70, 60, 50 }, sessionStatistics.SportZoneValues);

                ISessionParticipantStatistics statistics = MMU.StoredEntityFactory.CreateSessionParticipantStatistics(sessionId, exerciserId);
                session.Load(statistics);
                Assert.Equal(150, statistics.MaxHR);
                Assert.Equal(130, statistics.AvgHR);
                // A precision of 3 rounds both values to three decimals before comparing, which
                // allows for small changes in a stored floating-point value.
                Assert.Equal(456.7, statistics.KCal, 3);
                Assert.Equal(new short[] { 120, 130, 140 }, statistics.HR1Data);
                Assert.Equal(TimeSpan.FromMinutes(5), statistics.TimeInSportZones[4]);
                Assert.Equal(9, statistics.Feedback);
                return 0;
            });
        }

        [Fact]
        public void BaseStationAndTransmitterAreStoredInTheHardwareTables()
        {
            ulong highAddress = 0x8000000000001234, baseAddress = 0x0A0B0C0D0E0F;
            // The random friendly name, from 100 to 9999 because Next excludes its upper bound,
            // also makes the base station's serial number, keeping both apart from other
            // registrations.
            int friendlyName = new Random().Next(100, 10000);
            Engine.Run(session =>
            {
                ITransmitter transmitter = MMU.StoredEntityFactory.CreateTransmitter(highAddress, friendlyName);
                // Each TeamList is an array of ulong arrays; the transmitter's second entry holds
                // the base station address, and the base station's second entry holds the
                // transmitter address, which the read-back checks at [1][0].
                transmitter.TeamList = new[] { new ulong[] { 0 }, new[] { baseAddress } };
                session.Save(transmitter);
                IBaseStation baseStation = MMU.StoredEntityFactory.CreateBasestation(new[] { baseAddress });
                baseStation.SerialNumber = "SN-" + friendlyName;
                baseStation.IsMaster = true;
                baseStation.TeamList = new[] { new ulong[] { 1 }, new[] { highAddress } };
                return session.Save(baseStation);
            });

            Engine.Run(session =>
            {
                ITransmitterCollection transmitters = MMU.StoredEntityFactory.CreateTransmitterCollection();
                session.Load(transmitters);
                ITransmitter transmitter = transmitters.FindByFriendlyName(friendlyName);
                Assert.Equal(highAddress, transmitter.Address);
                Assert.Equal(baseAddress, transmitter.TeamList[1][0]);

                IBaseStationCollection baseStations = MMU.StoredEntityFactory.CreateBasestationCollection();
                session.Load(baseStations);
                // The base station is picked out by the serial number built from the same random
                // number.
                IBaseStation baseStation = baseStations.Cast<IBaseStation>().Single(b => b.SerialNumber == "SN-" + friendlyName);
                Assert.True(baseStation.IsMaster);
                Assert.Equal(new[] { baseAddress }, baseStation.Addresses);
                Assert.Equal(highAddress, baseStation.TeamList[1][0]);

                // The registrations of the simulated hardware are the only ones the other tests expect.
                session.Delete(transmitter);
                return session.Delete(baseStation);
            });
        }

        /// <summary>
        /// The file database of the reception mode, opened in a fresh application domain each
        /// time, as a new start of the program would.
        /// </summary>
        public class FileDatabase : MarshalByRefObject
        {
            /// <summary>
            /// AddExerciser commits with Ok, so the exerciser is stored before the call returns to
            /// the test domain.
            /// </summary>
            public void AddExerciser(string nickname)
            {
                // Each method initialises the engine as the reception tool inside its own
                // application domain before opening a session; static state belongs to one domain,
                // so a new domain starts with no engine state of its own.
                MMU.InitializeTeam2EngineLibrary(MMU.CardioGXApplication.ReceptionTool);
                using (IDatastoreSession session = MMU.Changes.CreateDatastoreSession())
                {
                    IExerciserCollection exercisers = MMU.StoredEntityFactory.CreateExerciserCollection();
                    NewExerciser(exercisers, nickname, 180);
                    session.Save(exercisers);
                    MMU.Changes.Ok(session);
                }
            }

            public bool HasExerciser(string nickname)
            {
                MMU.InitializeTeam2EngineLibrary(MMU.CardioGXApplication.ReceptionTool);
                using (IDatastoreSession session = MMU.Changes.CreateDatastoreSession())
                {
                    IExerciserCollection exercisers = MMU.StoredEntityFactory.CreateExerciserCollection();
                    // HasExerciser only reads and disposes its session without Ok, so the rollback
                    // discards no changes.
                    session.Load(exercisers);
                    return exercisers.Any(e => e.Nickname == nickname);
                }
            }
        }

        static T InNewStart<T>(Func<FileDatabase, T> work)
        {
            // Each start is left loaded: unloading a domain whose engine threads still run ends
            // the test host under Mono.
            AppDomain domain = AppDomain.CreateDomain("start", null, AppDomain.CurrentDomain.SetupInformation);
            // CreateInstanceAndUnwrap builds FileDatabase inside the new domain and returns a
            // proxy, because the class derives from MarshalByRefObject; calls through it run in
            // that domain, with the nickname and the bool result passed across by value. Reusing
            // the current domain's setup information lets the new domain load this test assembly.
            var database = (FileDatabase)domain.CreateInstanceAndUnwrap(typeof(FileDatabase).Assembly.FullName, typeof(FileDatabase).FullName);
            return work(database);
        }

        [Fact]
        public void FileDatabaseSurvivesARestart()
        {
            string nickname = "Restart " + Guid.NewGuid();
            // The second start can find the exerciser only if the first start's save outlived that
            // domain's in-memory state, since the two starts share no engine objects.
            InNewStart(database => { database.AddExerciser(nickname); return 0; });
            Assert.True(InNewStart(database => database.HasExerciser(nickname)));
        }
    }
}
