using System;
using System.Text;

namespace Bramelia.Utils
{
    /// <summary>
    /// Static conversions between hex text and bytes, used by SerialUtils.
    /// </summary>
    public class UtilTools
    {
        /// <summary>
        /// 16进制字符串转为byte，两个字符一个字节，如"A00401"得到A0 04 01
        /// </summary>
        /// <param name="hexStr"></param>
        /// <returns></returns>
        public static byte[] HexStrTobyte(string hexStr)
        {
            // An odd trailing character is dropped, and a non-hex pair throws FormatException.
            byte[] result = new byte[hexStr.Length / 2];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = Convert.ToByte(hexStr.Substring(i * 2, 2), 16);
            }
            return result;
        }

        /// <summary>
        /// byte转为大写16进制字符串，无分隔符
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string byteToHexStr(byte[] bytes)
        {
            StringBuilder result = new StringBuilder();
            foreach (byte b in bytes)
            {
                result.Append(b.ToString("X2"));
            }
            return result.ToString();
        }
    }
}
