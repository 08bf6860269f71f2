using System.IO.Ports;
using Bramelia.Utils;
using Xunit;

namespace Bramelia.Tests
{
    // No serial port can be opened under Mono here (see README); only what runs without one is tested.
    public class SerialTests
    {
        [Fact]
        public void HexConversionsGoBothWays()
        {
            Assert.Equal(new byte[] { 0xA0, 0x04, 0x01 }, UtilTools.HexStrTobyte("A00401"));
            Assert.Equal("AB0C41", UtilTools.byteToHexStr(new byte[] { 0xAB, 0x0C, 0x41 }));
        }

        [Fact]
        public void SendCmdIsFalseOnAClosedPortOrBadHex()
        {
            Assert.False(SerialUtils.sendCMD("A0 04 01", new SerialPort("/dev/ttyBramelia")));
            Assert.False(SerialUtils.sendCMD("ZZ", new SerialPort("/dev/ttyBramelia")));
        }
    }
}
