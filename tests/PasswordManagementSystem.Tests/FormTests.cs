using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

//WinForms is not safe across threads, so the tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PasswordManagementSystem.Tests
{
    public class FormTests : IDisposable
    {
        //Raises a control's protected On... method, as the user's click or mouse would
        internal static void Raise(Control control, string method, EventArgs args)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
        }

        //Clicks the named control and closes each message box the click shows; returns how many were shown
        internal static int Click(Form form, string name)
        {
            int shown = 0;
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    shown++;
                    box.Close();
                }
            };
            timer.Start();
            Raise(form.Controls[name], "OnClick", EventArgs.Empty);
            timer.Stop();
            return shown;
        }

        internal static T Open<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().SingleOrDefault(f => f.Visible);
        }

        //Closes every form a test left open
        internal static void CloseAll()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Close();
            }
        }

        public void Dispose()
        {
            CloseAll();
        }

        [Fact]
        public void CipherRoundTripKeepsCaseAndNonLetters()
        {
            string ciphered = FormAddPassword.Encipher("Pa55 word!", "KEY");
            Assert.Equal("Ze55 uyvb!", ciphered);
            Assert.Equal("Pa55 word!", FormAddPassword.Decipher(ciphered, "KEY"));
            Assert.Null(FormAddPassword.Encipher("word", "K3Y"));
        }

        [Theory]
        [InlineData("", "a@b.test", "pw", "pw")]
        [InlineData("Bank", "a@b.test", "pw", "other")]
        [InlineData("Bank", "not an e-mail", "pw", "pw")]
        public void AddRefusesBadInput(string account, string email, string password, string confirm)
        {
            FormAddPassword form = new FormAddPassword();
            form.Show();
            form.Controls["textBoxAccount"].Text = account;
            form.Controls["textBoxEmail"].Text = email;
            form.Controls["textBoxUsername"].Text = "user";
            form.Controls["textBoxPassword"].Text = password;
            form.Controls["textBoxConfirm"].Text = confirm;

            //Only the one message: a request that was sent would fail here and show another
            Assert.Equal(1, Click(form, "buttonAdd"));
            Assert.Equal(account, form.Controls["textBoxAccount"].Text);
            Assert.Equal(confirm, form.Controls["textBoxConfirm"].Text);
        }

        [Fact]
        public void CancelOpensMenuAndClosesAddForm()
        {
            FormAddPassword form = new FormAddPassword();
            form.Show();
            Click(form, "buttonCancel");
            Assert.True(form.IsDisposed);
            Assert.NotNull(Open<FormMainMenu>());
        }

        [Fact]
        public void MenuOpensAddForm()
        {
            FormMainMenu menu = new FormMainMenu();
            menu.Show();
            Click(menu, "buttonAddPassword");
            Assert.True(menu.IsDisposed);
            Assert.NotNull(Open<FormAddPassword>());
        }

        [Fact]
        public void WindowControlsMinimiseAndDrag()
        {
            //Without a window manager a shown window can't be minimised, so this one stays unshown
            FormAddPassword minimised = new FormAddPassword();
            Click(minimised, "pictureBoxMinimise");
            Assert.Equal(FormWindowState.Minimized, minimised.WindowState);

            FormAddPassword form = new FormAddPassword();
            form.Show();
            form.Location = new Point(10, 10);
            Raise(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 35, 25, 0));
            Raise(form, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 35, 25, 0));
            //Once the button is up, moving the mouse no longer drags the window
            Raise(form, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 90, 90, 0));
            Assert.Equal(new Point(40, 30), form.Location);
        }
    }
}
