using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DeviceConnections;
using Stubs;
using Xunit;

namespace ShellyConnector.Tests
{
    /// <summary>
    /// Each test runs a real ShellyConnector, set up as the example sets it up, against its own
    /// device stand-in on a free loopback port.
    /// </summary>
    public class ShellyConnectorTests : IDisposable
    {
        private readonly int _port;
        private readonly ShellyDevice _device;

        public ShellyConnectorTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _device = new ShellyDevice(_port, "admin", "secret", "SHSW-25", "1.14.0");
            _device.Start();
        }

        public void Dispose()
        {
            _device.Stop();
        }

        private ShellyConnector Connector(string password = "secret")
        {
            return new ShellyConnector("7", "Porta principal", "Entrada", "127.0.0.1", _port, true, "admin", password,
                                       false, true, false, false, false, false, 0, false, 0, 0, 0, false, false, 0, false);
        }

        [Fact]
        public void ConnectEthernet_ConnectsToADeviceAndFailsWhenNothingListens()
        {
            var connector = Connector();
            Assert.True(connector.ConnectEthernet());
            Assert.True(connector.Connected);

            _device.Stop();
            Assert.False(connector.ConnectEthernet());
            Assert.False(connector.Connected);
            Assert.StartsWith("Erro ao conectar ao dispositivo\n", connector.LastErrorString);
        }

        [Fact]
        public void UnlockDoor_SwitchesTheDoorsRelayOnWithOrWithoutTimer()
        {
            var connector = Connector();
            connector.ConnectEthernet();

            // Door 2 maps to Relays[1], and the delay of 5 becomes the relay's timer, while
            // Relays[0] is untouched.
            Assert.True(connector.UnlockDoor("7", 5, 2, false));
            Assert.True(_device.Relays[1].IsOn);
            Assert.Equal(5, _device.Relays[1].TimerSeconds);
            Assert.False(_device.Relays[0].IsOn);

            // With manual closing the relay turns on with timer 0, so it stays on.
            Assert.True(connector.UnlockDoor("7", 5, 1, true));
            Assert.True(_device.Relays[0].IsOn);
            Assert.Equal(0, _device.Relays[0].TimerSeconds);

            Assert.True(connector.UnlockDoor(3, 2));
            Assert.Equal(3, _device.Relays[1].TimerSeconds);

            _device.ExpireNonce();
            Assert.True(connector.UnlockDoor("7", 4, 2, false));
            Assert.Equal(4, _device.Relays[1].TimerSeconds);
        }

        [Fact]
        public void UnlockDoor_WithAWrongPasswordFailsAndLeavesTheRelayOff()
        {
            var connector = Connector("wrong");
            connector.ConnectEthernet();

            Assert.False(connector.UnlockDoor("7", 5, 1, false));
            Assert.False(_device.Relays[0].IsOn);
        }

        [Fact]
        public void FirmwareVersionAndProductCode_ConnectFirstAndReadTheSettings()
        {
            var connector = Connector();

            // No ConnectEthernet call comes first, so FirmwareVersion must connect by itself,
            // which the Connected check confirms.
            Assert.Equal("1.14.0", connector.FirmwareVersion());
            Assert.True(connector.Connected);
            Assert.Equal("SHSW-25", connector.ProductCode());
        }

        [Fact]
        public void CheckConnection_FollowsTheDevice()
        {
            var connector = Connector();
            Assert.False(connector.CheckConnection());

            connector.ConnectEthernet();
            Assert.True(connector.CheckConnection());

            _device.Stop();
            Assert.False(connector.CheckConnection());
            Assert.False(connector.Connected);
        }

        [Fact]
        public void Restart_RebootsTheDeviceAndDropsTheConnection()
        {
            var connector = Connector();
            connector.ConnectEthernet();
            connector.UnlockDoor("7", 5, 1, true);

            Assert.True(connector.Restart());
            Assert.False(_device.Relays[0].IsOn);
            Assert.False(connector.Connected);
        }

        [Fact]
        public void UnsupportedFeature_RaisesTheErrorEventAndGivesANeutralResult()
        {
            var connector = Connector();
            DeviceConnErrorEventArgs raised = null;
            connector.DeviceConnError += (sender, e) => raised = e;

            Assert.Equal("", connector.ReadFingerPrint());
            Assert.Equal(("7", "Porta principal", "127.0.0.1"), (raised.IdDevice, raised.Name, raised.Ip));
            // The expected text is what GetStringFromLastError gives for LE_CONNECT_ERROR, the
            // enum's default value.
            Assert.Equal("Erro ao conectar ao dispositivo", raised.ErrorString);
            Assert.Equal(raised.ErrorString, connector.LastErrorString);

            var users = connector.GetAllUserInfo(false, false, false);
            Assert.Empty(users.Rows);
            Assert.Equal(new[] { "EnrollNumber", "Name", "Password", "Privilege", "Enabled", "RFIDCardnumber", "StartTime", "EndTime" },
                         users.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));
        }
    }
}
