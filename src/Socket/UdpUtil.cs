/*
 * Declares an empty class with only a no-argument constructor.
 */
using System.Net.Sockets;
using System.Windows.Forms;

namespace Bramelia.Socket
{
    /// <summary>
    /// udp管理类
    /// </summary>
    public class UdpUtil
    {
        public UdpUtil() 
        {
            
        }
    }
}
