/*
 * Starts one stub backend on a loopback port and, unless told not to, one phone host pointed at
 * it. The phone's storage and camera folders are new temp directories. Tests drive the phone and
 * read or edit the server's store through this session. SignIn walks the first-run screens.
 * Dispose closes the phone, then the server, then fails the test if the phone recorded any
 * exceptions.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using QuadaFen.Host;
using QuadaFen.Stubs;
using QuadaFen.Views;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuadaFen.Tests
{
    /// <summary>
    /// A fresh backend (seed data) and a fresh phone (empty storage) for one test. Config reads the
    /// server address once per process, so every test uses the same loopback port.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public const string Password = "Passw0rd";
        public const string Pin = "1358";
        /// <summary>
        /// FreePort runs once, when the type is initialized, so every session in the process binds
        /// the same port.
        /// </summary>
        static readonly string Url = "http://127.0.0.1:" + FreePort();

        public StubServer Server { get; }
        public PhoneHost Phone { get; private set; }
        public string DataFolder { get; } = Directory.CreateTempSubdirectory("quadafen-phone-").FullName;
        public string CameraFolder { get; } = Directory.CreateTempSubdirectory("quadafen-camera-").FullName;

        /// <summary>
        /// Passing false lets a test edit the server's store before the phone makes any request,
        /// and then call StartPhone itself.
        /// </summary>
        public AppSession(bool startPhone = true)
        {
            Server = StubServer.Start(Url);
            if (startPhone)
            {
                StartPhone();
            }
        }

        /// <summary>
        /// Every start uses the same DataFolder and CameraFolder, so a phone started again sees the
        /// storage the earlier one left.
        /// </summary>
        public PhoneHost StartPhone()
        {
            Phone = PhoneHost.Start(new PhoneOptions { Host = Url, DataFolder = DataFolder, CameraFolder = CameraFolder, Output = null });
            return Phone;
        }

        /// <summary>First run as a person does it: consent, sign-in page, new PIN; ends on the landing page.</summary>
        public void SignIn(string login = "D000_demouser")
        {
            Phone.Tap("TermsCheckbox");
            Phone.Tap("ShareThirdPartyCheckbox");
            Phone.Tap("ShareOverseasCheckbox");
            Phone.Tap("LoginButton");
            Assert.True(Phone.WaitFor(p => p.CurrentPage is LoginPage), Phone.Show());
            // The login form arrives after the page itself, so the test waits for the cwsUID field
            // before typing into it.
            Assert.True(Phone.WaitFor(p => p.Show().Contains("cwsUID")), Phone.Show());
            Phone.Type("cwsUID", login);
            Phone.Type("password", Password);
            Phone.Tap("signin");
            Assert.True(Phone.WaitFor(p => p.TopPopup is PINInputPage), Phone.Show());
            // Each PIN character is its own keypad button, tapped by its digit text; for "1358"
            // that is four taps.
            foreach (var digit in Pin)
            {
                Phone.Tap(digit.ToString());
            }
            Phone.Settle();
        }

        public void Dispose()
        {
            Phone?.Dispose();
            Server.DisposeAsync().AsTask().GetAwaiter().GetResult();
            // The check runs after both hosts are disposed, so exceptions raised during shutdown
            // also fail the test.
            Assert.Empty(Phone?.Errors ?? Array.Empty<Exception>());
        }

        static int FreePort()
        {
            // Port 0 lets the OS choose a free loopback port; the listener is stopped at once so
            // StubServer can bind that number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
