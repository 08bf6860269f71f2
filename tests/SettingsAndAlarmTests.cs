/*
 * Checks settings persistence and alarm delivery against a real settings file and a loopback UDP
 * listener. Before each test, the constructor saves settings that aim alarms at the listener's
 * port. Tests then check that settings round-trip, that a deleted file gives defaults, and that
 * alarm hex arrives as datagrams.
 */
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Bramelia.Config;
using Bramelia.Socket;
using Xunit;

// The settings file, the log and the database are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bramelia.Tests
{
    public class SettingsAndAlarmTests
    {
        /// <summary>
        /// Static and bound to port 0, so the system picks one free port that stays the same for
        /// every test, matching the port Alarm caches on first use.
        /// </summary>
        private static readonly UdpClient receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));

        public SettingsAndAlarmTests()
        {
            // Alarm reads these once, when it is first used; the port text carries spaces to trim.
            ModuleSettings s = new ModuleSettings();
            s.AlarmIP = "127.0.0.1";
            s.LocalIP = "127.0.0.1";
            s.AlarmPort = " " + ((IPEndPoint)receiver.Client.LocalEndPoint).Port + " ";
            ModuleConfig.SaveSettings(s);
            receiver.Client.ReceiveTimeout = 5000;
        }

        [Fact]
        public void SavedSettingsComeBackAndAMissingFileGivesFreshOnes()
        {
            ModuleSettings s = ModuleConfig.GetSettings();
            s.Comp = "c1";
            s.BaudRate1 = 9600;
            ModuleConfig.SaveSettings(s);
            Assert.Equal("c1", ModuleConfig.GetSettings().Comp);
            Assert.Equal(9600, ModuleConfig.GetSettings().BaudRate1);

            // The constructor saves the file again before the next test, so deleting it here
            // affects only this test.
            File.Delete(ConfigurationManager.AppSettings["ConfigFile"]);
            ModuleSettings fresh = ModuleConfig.GetSettings();
            Assert.Null(fresh.Comp);
            Assert.Equal(0, fresh.BaudRate1);
        }

        [Fact]
        public void TwoAlarmsInARowBothArriveFromTheLocalIP()
        {
            Assert.Equal("127.0.0.1", Alarm.testPath());
            Alarm.SendAlarm("A10F");
            Alarm.SendAlarm("B2C3D4");
            IPEndPoint from = null;
            // Receive blocks for at most the 5000 ms timeout set in the constructor.
            string got = Bramelia.Utils.UtilTools.byteToHexStr(receiver.Receive(ref from)) + ",";
            Assert.Equal(IPAddress.Loopback, from.Address);
            got += Bramelia.Utils.UtilTools.byteToHexStr(receiver.Receive(ref from));
            // Either arrival order is accepted, since UDP does not fix it.
            Assert.True(got == "A10F,B2C3D4" || got == "B2C3D4,A10F", got);
        }

        [Fact]
        public void BadHexSendsNothingAndThrowsNothing()
        {
            Alarm.SendAlarm("ZZ");
            // The pause gives a wrongly sent datagram time to arrive before Available is checked.
            Thread.Sleep(500);
            Assert.Equal(0, receiver.Available);
        }
    }
}
