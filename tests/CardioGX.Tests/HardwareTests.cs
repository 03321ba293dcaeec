/*
 * Brings up the engine's hardware service once per test process against a simulated driver whose
 * state lives in an XML file beside the tests. Start first marks the base station unavailable,
 * starts the engine and the hardware with the server client's registrations, and waits 35 s to
 * record whether a station was connected meanwhile. It then makes the station available and waits
 * for it and all three transmitters. OnlineSession and EndOnlineSession set up and tear down an
 * online session for players 41 and 42, which the UI tests also use. The test classes read
 * connections, battery levels, transmitter settings, online heart rates and a looping timeout's
 * disposal.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Renridor.CardioGX.Engine;
using Renridor.CardioGX.UI.SessionTool;
using Renridor.CardioGX.Engine.DAL;
using Renridor.CardioGX.Engine.Hardware;
using Renridor.CardioGX.Engine.OnlineMode;
using Xunit;

namespace CardioGX.Tests
{
    /// <summary>
    /// The engine's hardware service with the simulated driver (stubs/Team2Service) and the
    /// registrations of its base station and transmitters, started once for the test process.
    /// The driver first reports the base station unavailable, then available.
    /// </summary>
    static class Hardware
    {
        /// <summary>
        /// Addresses the driver reports; their friendly names follow this order, so OnlineSession
        /// takes 1 and 2 and the settings test expects 3 for the third.
        /// </summary>
        internal static readonly ulong[] Transmitters = { 3000001, 3000002, 3000003 };
        static readonly string DataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Team2Simulation.xml");
        /// <summary>
        /// Never reset, so the hardware stays up for the rest of the process once started.
        /// </summary>
        static bool _started;

        /// <summary>
        /// Captured once in Start, after 35 s with the station marked unavailable.
        /// </summary>
        internal static bool ConnectedWhileUnavailable { get; private set; }

        /// <summary>
        /// Changes only the BaseStation element's Available attribute and saves the whole file
        /// back.
        /// </summary>
        internal static void SetAvailable(bool available)
        {
            XDocument data = XDocument.Load(DataFile);
            data.Root.Element("BaseStation").SetAttributeValue("Available", available ? "true" : "false");
            data.Save(DataFile);
        }

        internal static IConnectionsSnapshot Connections
        {
            get { return MMU.Instance.HardwareManager.Connections; }
        }

        internal static bool BaseStationConnected
        {
            // A station that is found but not yet Connected counts as not connected.
            get { return Connections.ConnectedBaseStation != null && Connections.ConnectedBaseStation.ConnectedStatus == BaseStationConnectedStatus.Connected; }
        }

        /// <summary>
        /// Polls every 200 ms and returns silently on timeout, leaving the caller's assertions to
        /// fail.
        /// </summary>
        internal static void WaitFor(Func<bool> condition, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
                Thread.Sleep(200);
        }

        /// <summary>
        /// Starts the hardware as the program does: with the registrations the server gives.
        /// </summary>
        internal static void Start()
        {
            if (_started)
                return;
            _started = true;
            // On first use, Server.Client also starts the server process and the engine run it
            // needs.
            Renridor.CardioGX.Communication.DataContracts.HardwareSettings registrations = Server.Client().GetHardwareSettings();

            // The engine finds the station at once and asks whether it answers 30 s later.
            SetAvailable(false);
            Engine.Start();
            Program.StartHardware(registrations);
            // Waits past that 30 s check, so ConnectedWhileUnavailable records the engine's answer
            // while the station is unavailable.
            Thread.Sleep(35000);
            ConnectedWhileUnavailable = Connections.ConnectedBaseStation != null;
            SetAvailable(true);
            // Up to 75 s for the station and all three transmitters; Start returns even if they
            // never appear.
            WaitFor(() => BaseStationConnected && Connections.TransmittersOnline.Count == Transmitters.Length, 75);
        }

        /// <summary>
        /// The online mode connected to the hardware as the exercise page starts it, with a
        /// session and players 41 and 42 on transmitters 1 and 2.
        /// </summary>
        internal static IPlayer[] OnlineSession()
        {
            Start();
            OnlineModeManager online = MMU.Instance.OnlineModeManager;
            online.Connect(DateTime.Now, true);
            var zones = new SportZoneSnapCollection { SportZoneType = SportZonesType.HRmax };
            // Hard runs from 70 percent up to the maximum heart rate, Easy from the minimum heart
            // rate up to 70 percent.
            zones.Add(new SportZoneSnap("Hard", Color.Red, SportZoneValueType.MaxHR, 0, SportZoneValueType.Percent, 70));
            zones.Add(new SportZoneSnap("Easy", Color.Green, SportZoneValueType.Percent, 70, SportZoneValueType.MinHR, 0));
            online.SetSession("Hardware test", zones);
            var players = new OnlinePlayerCollection();
            foreach (int id in new[] { 41, 42 })
            {
                // Player 41 gets the transmitter with friendly name 1, player 42 the one with 2.
                ITransmitterReadOnly transmitter = MMU.Instance.HardwareManager.Transmitters.FindByFriendlyName(id - 40);
                IPlayer player = online.UpdatePlayer(id, "Player " + id, 190, 35, 170, PlayerSex.Female, 60, 170, 55, transmitter, false);
                players.Add(player);
                online.UpdateOnlineExercise(online.GetPlayerTxAddress(id), player);
            }
            // The team list and RemoveUnusedOnlinePlayers run only after both players are
            // registered, with the full collection.
            online.UpdateBSTeamlist(players);
            online.RemoveUnusedOnlinePlayers(players);
            return online.GetOnlineExePlayers();
        }

        /// <summary>
        /// Disconnects the online mode, as leaving the exercise page does.
        /// </summary>
        internal static void EndOnlineSession()
        {
            OnlineModeManager online = MMU.Instance.OnlineModeManager;
            online.Disconnect(DateTime.Now);
            // Waits up to 10 s so a following OnlineSession starts from the Disconnected state.
            WaitFor(() => online.State == OnlineModeManager.OnlineModeManagerState.Disconnected, 10);
        }
    }

    public class HardwareTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test calls Start; only the first
        /// call does the work.
        /// </summary>
        public HardwareTests()
        {
            Hardware.Start();
        }

        [Fact]
        public void BaseStationIsNotConnectedWhileTheDriverReportsItUnavailable()
        {
            Assert.False(Hardware.ConnectedWhileUnavailable);
        }

        [Fact]
        public void MasterBaseStationIsFoundAndConnectedWithTheSimulatedTransmitters()
        {
            Assert.True(Hardware.BaseStationConnected);
            Assert.Equal("20001", Hardware.Connections.ConnectedBaseStation.SerialNumber);
            Assert.Equal(Hardware.Transmitters, Hardware.Connections.TransmittersOnline.Select(t => t.Address).OrderBy(a => a));
        }

        [Fact]
        public void TransmitterStatusAndSettingsArrive()
        {
            ITransmitterReadOnly third = MMU.Instance.HardwareManager.Transmitters[Hardware.Transmitters[2]];
            // Status and settings arrive after the transmitter is listed, so this waits up to 10 s
            // before reading them.
            Hardware.WaitFor(() => third.Status != null && ((ITransmitter)third).Settings != null, 10);

            // The expected levels and friendly names are the values in the driver's data file.
            Assert.Equal(15, third.BatteryLeftPercent);
            Assert.True(third.IsBatteryLow);
            Assert.Equal(3, ((ITransmitter)third).Settings.friendlyname);
            Assert.Contains(MMU.Instance.HardwareManager.Batteries.Transmitters, b => b.FriendlyName == 1 && b.Level == 90 && !b.Low);
        }

        [Fact]
        public void OnlineDataReachesTheOnlineModeManagerAsHeartRate()
        {
            OnlineModeManager online = MMU.Instance.OnlineModeManager;
            var heartRates = new List<int>();
            EventHandler<OnlineDataToUIContainerEventArgs> collect = (sender, e) =>
            {
                // The handler can run on an engine thread while the test polls the list, so both
                // sides lock it.
                lock (heartRates)
                    foreach (OnlineDataExerciseSortedPair pair in e.Container)
                        if (pair.Exercise.Player != null && pair.Exercise.Player.Id == 41)
                            heartRates.AddRange(pair.Data.Where(d => d.InstantStat.HR.HasValue).Select(d => d.InstantStat.HR.Value));
            };
            Hardware.OnlineSession();
            // Subscribed after OnlineSession returns; data raised before that is not collected.
            online.OnOnlineDataToUIReady += collect;
            try
            {
                Hardware.WaitFor(() => { lock (heartRates) return heartRates.Count > 0; }, 40);
            }
            finally
            {
                online.OnOnlineDataToUIReady -= collect;
                // In finally, so the online session is ended even if waiting throws.
                Hardware.EndOnlineSession();
            }

            lock (heartRates)
                Assert.All(heartRates, hr => Assert.InRange(hr, 85, 165));
            // Assert.All passes on an empty list, so this is what proves data arrived.
            Assert.NotEmpty(heartRates);
        }
    }

    public class TimeoutTests
    {
        [Fact]
        public void ALoopingTimeoutStopsTickingOnceDisposed()
        {
            int ticks = 0;
            for (int i = 0; i < 50; i++)
            {
                // Fifty looping timeouts, each disposed about 5 ms after creation, so disposal
                // lands while ticks are firing; Interlocked is used because callbacks run on other
                // threads.
                var timeout = new Renridor.CardioGX.Engine.Timeout(1, (sender, e) => Interlocked.Increment(ref ticks), true);
                Thread.Sleep(5);
                timeout.Dispose();
            }
            // After 200 ms for callbacks already under way, the count must not change over a
            // further 300 ms.
            Thread.Sleep(200);
            int settled = ticks;
            Thread.Sleep(300);

            Assert.Equal(settled, ticks);
        }
    }
}
