using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Bramelia.Utils;
using Xunit;

namespace Bramelia.Tests
{
    public class FileAndHttpTests : IDisposable
    {
        private static readonly string log = AppDomain.CurrentDomain.BaseDirectory + "bramelia.txt";
        private readonly HttpListener listener = new HttpListener();
        private readonly string url = "http://127.0.0.1:" + FreePort() + "/";

        public FileAndHttpTests()
        {
            // Echoes each request's body back; the path /missing answers 404.
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext ctx = listener.GetContext();
                        byte[] body = Encoding.ASCII.GetBytes(new StreamReader(ctx.Request.InputStream).ReadToEnd());
                        ctx.Response.StatusCode = ctx.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
                        ctx.Response.OutputStream.Write(body, 0, body.Length);
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void LogIsAppendedOrEmptied()
        {
            FileOperts.writeToTXT("a", true);
            FileOperts.writeToTXT("b", false);
            Assert.Equal("ab", File.ReadAllText(log));
            FileOperts.writeToTXT("c", true);
            Assert.Equal("c", File.ReadAllText(log));
        }

        [Fact]
        public void LogPast2MBIsRemoved()
        {
            FileOperts.writeToTXT("", true);
            FileOperts.writeToTXT2M("line");
            Assert.Equal("line" + Environment.NewLine, File.ReadAllText(log));
            FileOperts.writeToTXT2M(new string('x', 2097152));
            Assert.False(File.Exists(log));
        }

        [Fact]
        public void WritefileAppendsOrEmptiesAndDelFileIsQuiet()
        {
            string path = Path.Combine(Path.GetTempPath(), "bramelia-writefile.txt");
            FileOperts.delFile(path);
            FileOperts.delFile(path);
            FileOperts.writefile("a", path);
            FileOperts.writefile("b", path, false);
            Assert.Equal("ab", File.ReadAllText(path));
            FileOperts.writefile("c", path, true);
            Assert.Equal("c", File.ReadAllText(path));
            FileOperts.delFile(path);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void UploadReturnsTheReplyOrEmptyOnFailure()
        {
            string path = Path.Combine(Path.GetTempPath(), "bramelia-upload.txt");
            File.WriteAllText(path, "station data");
            Assert.Contains("station data", FileOperts.UploadFile(url + "up", path));
            Assert.Equal(string.Empty, FileOperts.UploadFile("http://127.0.0.1:" + FreePort() + "/", path));
        }

        [Fact]
        public void UriExistsIsFalseOn404()
        {
            // More probes than the connection limit: each must release its connection.
            for (int i = 0; i < 4; i++)
            {
                Assert.True(FileOperts.UriExists(url + "here"));
            }
            Assert.False(FileOperts.UriExists(url + "missing"));
        }
    }
}
