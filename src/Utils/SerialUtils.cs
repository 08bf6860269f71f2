/*
 * Static helpers for a SerialPort: a toggle that configures and opens the port or closes it,
 * keeping the caller's open flag in step through a ref parameter, and two send methods that write
 * bytes given either as hex text or as plain text. sendCmdByTxt turns text into hex and hands it
 * to sendCMD, which turns it back into bytes, so every write goes through sendCMD. Results come
 * back as a status string or a boolean rather than as exceptions.
 */
using System;
using System.IO.Ports;

namespace Bramelia.Utils
{
    public class SerialUtils
    {

        /// <summary>
        /// 操作串口开关
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="isPortOpen"></param>
        public static string operatorPortEvent(ref SerialPort sp, SerialDataReceivedEventHandler sp_DataReceived, ref Boolean isPortOpen)
        {
            String result = "";
            // The choice depends on the caller's flag, not on sp.IsOpen, so the flag has to stay
            // in step with the port.
            if (isPortOpen == false)
            {
                // The DataReceived handler is attached once, however often the port is reopened.
                SerialUtils.SetPortPortPropertyEnent(sp, sp_DataReceived);
                try
                {
                    sp.Open();
                    isPortOpen = true;
                    result = sp.PortName + "打开成功";
                }
                //捕获打开异常
                catch (Exception)
                {
                    isPortOpen = false;
                    result = sp.PortName + "串口无效或已被占用";
                }
            }
            else
            {
                try
                {
                    sp.Close();
                    isPortOpen = false;
                    result = sp.PortName + "关闭成功";
                }
                catch (Exception)
                {

                    // After a failed close the flag stays true, so the next call tries to close
                    // again.
                    result = sp.PortName + "关闭失败";
                }
            }
            return result;
        }

        /// <summary>
        /// 设置串口事件
        /// </summary>
        public static void SetPortPortPropertyEnent(SerialPort serialPort, SerialDataReceivedEventHandler sport_DataReceived)
        {
            //串口异步操作
            serialPort.ReadTimeout = SerialPort.InfiniteTimeout;
            // A ReceivedBytesThreshold of 1 raises DataReceived as soon as any byte arrives, and
            // the infinite ReadTimeout lets reads made in the handler wait without a
            // TimeoutException.
            serialPort.RtsEnable = true;
            serialPort.ReceivedBytesThreshold = 1;
            // Removing a handler that is not subscribed does nothing, so removing and then adding
            // leaves one subscription of this handler, however often this method runs.
            serialPort.DataReceived -= sport_DataReceived;
            serialPort.DataReceived += sport_DataReceived;
        }


        /// <summary>
        /// 发送字符串
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static bool sendCMD(String cmd, SerialPort port)
        {

            Boolean result = false;
            try
            {
                // Spaces are removed first, so "A0 04 01" and "A00401" give the converter the same
                // text; a null cmd throws at Replace, which yields false.
                byte[] cmdBytes = UtilTools.HexStrTobyte(cmd.Replace(" ", ""));//16进制字符串转为byte;
                byte[] fixedFrame = new byte[6];//报文长度固定
                fixedFrame[0] = 0xA0;//起始
                fixedFrame[1] = 0x04;//长度
                fixedFrame[2] = 0x01;//设备地址
                fixedFrame[3] = 0x89;//类型
                fixedFrame[4] = 0x01;//1为开
                fixedFrame[5] = 0xD1;//结束
                port.Write(cmdBytes, 0, cmdBytes.Length);
                port.DiscardOutBuffer();//清空发送缓冲区
                // True means Write and DiscardOutBuffer both completed without throwing; both
                // throw when the port is not open, which yields false.
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;

        }

        /// <summary>
        /// 通过字符串发送
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="serialPort"></param>
        /// <returns></returns>
        public static bool sendCmdByTxt(string cmd, SerialPort serialPort)
        {
            // The text is encoded as UTF-8, for example "AB" as 0x41 0x42, and byteToHexStr turns
            // those bytes into the hex text that sendCMD expects.
            string byteStr = UtilTools.byteToHexStr(System.Text.Encoding.UTF8.GetBytes(cmd));
            return sendCMD(byteStr, serialPort);
        }
    }
}
