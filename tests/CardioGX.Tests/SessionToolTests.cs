using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Renridor.CardioGX.Communication.DataContracts;
using Renridor.CardioGX.UI.SessionTool.Communication;
using Xunit;

namespace CardioGX.Tests
{
    /// <summary>
    /// The CardioGX server stand-in, started as its own process as in a club, serving a copy of
    /// its data file on its default address; and the program's client connected to it. One for the
    /// test process, stopped when it exits.
    /// </summary>
    static class Server
    {
        internal static readonly string DataFile = Path.Combine(Path.GetTempPath(), "CardioGXServer-tests.xml");
        static Process _process;
        static CardioGXClientHelper _client;

        internal static CardioGXClientHelper Client()
        {
            if (_client != null)
                return _client;
            // As the program does, the engine and its in-memory database come up before the
            // client: on Mono the database opened after WCF's channels loses its tables.
            Engine.Run(session => 0);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CardioGXServer.xml"), DataFile, true);
            string server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CardioGXServer.exe");
            bool mono = Type.GetType("Mono.Runtime") != null;
            _process = Process.Start(new ProcessStartInfo(mono ? "mono" : server, (mono ? "\"" + server + "\" " : "") + "\"" + DataFile + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => _process.Kill();
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => _process.Kill();
            if (_process.StandardOutput.ReadLine() == null)
                throw new InvalidOperationException("The server stand-in did not start (is its address in use?)");
            _client = new CardioGXClientHelper();
            _client.Connect(_client.ServiceAddress, _client.ServicePort);
            return _client;
        }
    }

    public class SessionToolTests
    {
        [Fact]
        public void ClientListsTheSessionsOfADateWithTheirSettingsAndParticipants()
        {
            CardioGXClientHelper client = Server.Client();
            DateTime day = new DateTime(2026, 12, 24);

            SessionSettings[] sessions = client.GetSessions(day);
            SessionSettings lunch = client.GetSessionSettings(2);

            Assert.Equal(new[] { "Morning spinning", "Lunch spinning", "Evening spinning" }, sessions.Select(s => s.Name));
            Assert.Equal(day.AddHours(7.5), sessions[0].BeginTime);
            Assert.Equal(5, lunch.SportZones.Length);
            Assert.Equal(new[] { 1, 2 }, client.GetParticipantsIds(2));
            Assert.Equal("Ben", client.GetParticipantSettings(2, 2).Nickname);
            Assert.Equal(2, client.GetParticipantSettings(2, 2).TransmitterNumber);
        }

        [Fact]
        public void WithNoServerTheClientReportsItNotAvailable()
        {
            var client = new CardioGXClientHelper();
            bool notAvailable = false;
            client.ServiceNotAvailable += (sender, e) => notAvailable = true;

            Action connect = () => client.Connect("localhost", 51297);
            Assert.Throws<ServiceNotAvailableException>(connect);
            Assert.True(notAvailable);
            Assert.False(client.IsServiceConnected);
        }
    }
}
