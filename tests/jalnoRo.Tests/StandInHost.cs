using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using jalnoRo.ScreenModel;
using jalnoRo.ScreenModel.Models;
using ScreenDevice;
using Xunit;

namespace jalnoRo.Tests
{
    /// <summary>
    /// Hosts the stand-in servers of stubs/ in-process on a free loopback port.
    /// </summary>
    internal static class StandInHost
    {
        /// <summary>http://127.0.0.1:{a port nobody listens on}</summary>
        public static string FreeUrl()
        {
            // Port 0 lets the OS pick an unused port, and the listener is stopped right after the
            // port is read so the caller can bind that port itself.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return "http://127.0.0.1:" + port;
        }

        public static DeviceServer StartDevice(DeviceOptions options = null)
        {
            return DeviceServer.Start(FreeUrl(), options);
        }

        /// <summary>A loopback server whose n-th reply (1-based) is given by the test; null = HTTP 500.</summary>
        public static IDisposable Serve(Func<int, string> reply, out string url)
        {
            url = FreeUrl();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            int calls = 0;
            Task.Run(async () =>
            {
                // Disposing the returned listener stops it, so the pending GetContextAsync throws
                // and the catch ends this loop.
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = await listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    // Each request is answered on its own task, so a slow reply function does not
                    // delay accepting the next request.
                    _ = Task.Run(() =>
                    {
                        try
                        {
                            // Interlocked.Increment numbers requests from 1 even when they arrive
                            // concurrently, so the third request, for example, calls reply(3).
                            string body = reply(Interlocked.Increment(ref calls));
                            if (body == null)
                            {
                                // A null reply yields status 500 with an empty body.
                                ctx.Response.StatusCode = 500;
                            }
                            else
                            {
                                byte[] data = Encoding.UTF8.GetBytes(body);
                                ctx.Response.ContentType = "application/json";
                                ctx.Response.OutputStream.Write(data, 0, data.Length);
                            }
                            // Close completes the response, and any exception thrown in this task
                            // is swallowed so the accept loop keeps running.
                            ctx.Response.Close();
                        }
                        catch (Exception) { }
                    });
                }
            });
            return listener;
        }
    }

    /// <summary>Device tests share MainHttpMethod and the current screen, so they run one after another.</summary>
    [CollectionDefinition("Device")]
    public class DeviceCollection
    {
    }

    /// <summary>
    /// A stand-in device hosted for one test and made the program's current screen, as "read project from device" does.
    /// </summary>
    [Collection("Device")]
    public abstract class DeviceTestBase : IDisposable
    {
        protected readonly DeviceServer Device;
        protected readonly JalnoRoSign Sign;

        protected DeviceTestBase()
        {
            Device = StandInHost.StartDevice(new DeviceOptions { RebootSeconds = 3 });
            Sign = new JalnoRoSign();
            Uri uri = new Uri(Device.Url);
            CzConnectInfo con = Sign.GetScreenConnection();
            // The connection gets the device's host, port and credentials before the sign is
            // passed to the screen manager.
            con.SetConnection(uri.Host, uri.Port);
            con.Account = Device.Options.Account;
            con.Password = Device.Options.Password;
            MagerScreenManage.Instance.RestLocalScreen(Sign);
        }

        protected MainHttpMethod Mh
        {
            get { return MainHttpMethod.Instance; }
        }

        protected CzConnectInfo Con
        {
            get { return Sign.GetScreenConnection(); }
        }

        public virtual void Dispose()
        {
            // Only the device is released here, and overrides can release more.
            Device.Dispose();
        }
    }
}
