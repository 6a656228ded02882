/*
 * Runs the login and add-password flows end to end against a Server started inside the test
 * process on a free loopback port. The constructor points WebRequest.DefaultWebProxy at that
 * server and resets FormLogin.userID. Dispose closes leftover forms and stops the server. Tests
 * check how many message boxes a click shows, the static userID and the rows the server kept.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using PasswordServer;
using Xunit;
using static PasswordManagementSystem.Tests.FormTests;

namespace PasswordManagementSystem.Tests
{
    //The login and add jobs through the stand-in server, started in the test process
    public class ServerJobTests : IDisposable
    {
        private readonly Server server;
        private readonly WebProxy proxy;

        public ServerJobTests()
        {
            // Port 0 lets the operating system choose a free port; the probe is stopped so the
            // server can bind that same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // userIDs follow array order, so bob is 1 and alice is 2.
            server = new Server(port, new[] { "bob:hunter2", "alice:secret" });
            server.Start();
            proxy = new WebProxy("http://127.0.0.1:" + port);
            // This setting is process-wide and outlives each test, which is why every constructor
            // sets it again.
            WebRequest.DefaultWebProxy = proxy;
            // userID is static, so a login from an earlier test would otherwise carry over.
            FormLogin.userID = null;
        }

        public void Dispose()
        {
            CloseAll();
            server.Stop();
        }

        private static int LogIn(FormLogin login, string username, string password)
        {
            login.Controls["textBoxUsername"].Text = username;
            login.Controls["textBoxPassword"].Text = password;
            // Returns the number of message boxes the click showed.
            return Click(login, "buttonLogin");
        }

        [Fact]
        public void LoginNeedsTheAccountsPassword()
        {
            FormLogin login = new FormLogin();
            login.Show();
            // The empty password is refused by the form before any request is sent.
            Assert.Equal(1, LogIn(login, "alice", ""));
            // hunter2 is bob's password, so the server answers empty and the form shows its one
            // incorrect-login message.
            Assert.Equal(1, LogIn(login, "alice", "hunter2"));
            Assert.Null(FormLogin.userID);
            Assert.Null(Open<FormMainMenu>());

            Assert.Equal(0, LogIn(login, "alice", "secret"));
            // alice is the second account, hence userID 2.
            Assert.Equal("2", FormLogin.userID);
            Assert.NotNull(Open<FormMainMenu>());
            Assert.False(login.Visible);
        }

        [Fact]
        public void AddStoresCipheredRowAndKey()
        {
            FormLogin login = new FormLogin();
            login.Show();
            LogIn(login, "alice", "secret");
            Click(Open<FormMainMenu>(), "buttonAddPassword");
            FormAddPassword form = Open<FormAddPassword>();
            form.Controls["textBoxAccount"].Text = "Mail Box";
            form.Controls["textBoxEmail"].Text = "alice@mail.test";
            form.Controls["textBoxUsername"].Text = "alice1";
            form.Controls["textBoxPassword"].Text = "Pa55 word!";
            form.Controls["textBoxConfirm"].Text = "Pa55 word!";

            //With the server unreachable the one message is the error, and the entry is kept to try again
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            Assert.Equal(1, Click(form, "buttonAdd"));
            // Nothing was stored because the request never reached the server.
            Assert.Empty(server.Passwords);
            Assert.Equal("Pa55 word!", form.Controls["textBoxConfirm"].Text);

            //The one message is the confirmation
            WebRequest.DefaultWebProxy = proxy;
            Assert.Equal(1, Click(form, "buttonAdd"));
            PasswordRow row = Assert.Single(server.Passwords);
            Assert.Equal("2", row.UserID);
            //Only lowercase letters are shifted, so the rest reads back as it was typed
            Assert.Equal("Mpxa Bdm", row.Account);
            Assert.Equal("paxrt@bpxa.ithi", row.Email);
            Assert.Equal("paxrt1", row.Username);
            KeyRow key = Assert.Single(server.Keys);
            // The key row points at the stored row through its PassID, which is how the password
            // is matched to its key.
            Assert.Equal(row.PassID.ToString(), key.PassID);
            Assert.Equal("2", key.UserID);
            Assert.Equal("Pa55 word!", FormAddPassword.Decipher(row.Password, key.PassKey));
            // Log.txt is read from the working directory, and its last line must be the add entry
            // naming the ciphered account.
            Assert.Matches("Add +--> User added a password for: Mpxa Bdm$", File.ReadLines("Log.txt").Last());
            // After a successful add, every text box on the form is cleared.
            Assert.All(form.Controls.OfType<TextBox>(), box => Assert.Equal("", box.Text));
        }
    }
}
