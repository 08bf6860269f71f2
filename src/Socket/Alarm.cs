/*
 * Sends a hex-encoded command as one UDP datagram to the alarm endpoint from the module settings.
 * The addresses are read once into static fields, so this class does not pick up later setting
 * changes. SendAlarm binds a socket and hands it on to a new thread, which sends and then closes
 * it. Exceptions on both sides are swallowed.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using Bramelia.Config;
using System.Diagnostics;

namespace Bramelia.Socket
{
    /// <summary>
    /// 使用UdpClient类通信
    /// </summary>
    public class Alarm
    {
        /// <summary>
        /// Static fields initialize in text order, so setting must come first.
        /// </summary>
        private static ModuleSettings setting = ModuleConfig.GetSettings();
        private static string alarmIP = setting.AlarmIP;
        private static string alarmPort = setting.AlarmPort;
        private static string localIP = setting.LocalIP;

        public static void SendAlarm(string cmd)
        {
            try
            {
                // Parsing the alarm endpoint here means a bad address or port ends the call before
                // any socket opens.
                IPEndPoint alarmEndPoint = new IPEndPoint(IPAddress.Parse(alarmIP), int.Parse(alarmPort.Trim()));
                // Port 0 lets the operating system choose a free local port on that address.
                IPEndPoint localEndPoint = new IPEndPoint(IPAddress.Parse(localIP), 0);
                UdpClient udpcSend = new UdpClient(localEndPoint);
                Thread task = new Thread(new ParameterizedThreadStart(SendMessage));
                // Slot 0 holds the command and slot 1 the client, the order SendMessage unpacks
                // them in. From here the thread owns the client and closes it.
                task.Start(new object[] { cmd, udpcSend });
            }
            catch (Exception)
            {

            }
        }
        private static void SendMessage(object obj)
        {
            UdpClient udpcSend = (UdpClient)((object[])obj)[1];
            try
            {
                string cmd = (string)((object[])obj)[0];
                IPEndPoint alarmEndPoint = new IPEndPoint(IPAddress.Parse(alarmIP), int.Parse(alarmPort.Trim()));
                byte[] sendbuf = toByteByStr(cmd);   //待发送的数据 
                udpcSend.Send(sendbuf, sendbuf.Length, alarmEndPoint);       //发送数据

            }
            catch (Exception)
            {

            }
            finally
            {
                udpcSend.Close();
            }
        }
        /// <summary>
        /// Turns each pair of hex digits into a byte: "A1FF" gives 0xA1, 0xFF. An odd trailing
        /// digit is dropped, and any non-hex pair returns null, which makes the send step throw
        /// inside its try.
        /// </summary>
        private static byte[] toByteByStr(string str)
        {
            try
            {
                byte[] strbyte = new byte[str.Length / 2];
                for (int i = 0; i < strbyte.Length; i++)
                {
                    strbyte[i] = (byte)System.Convert.ToInt32(str.Substring(i * 2, 2), 16);
                }
                return strbyte;
            }
            catch (Exception)
            { return null; }

        }
        public static string path()
        {
            string path = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            // Keeps everything up to and including the last backslash, which is the executable's
            // folder with a trailing separator.
            return path.Substring(0, path.LastIndexOf("\\") + 1);

        }
        public static String testPath() 
        {
            return setting.AlarmIP;
        }
    }
}
