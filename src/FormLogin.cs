/*
 * Collects a username and password and sends them as a login query through FormAddPassword's
 * request helper, with each value wrapped in single quotes. A non-empty answer is kept in the
 * static userID, which the other forms read. The form then opens the main menu and hides itself.
 * Empty fields, a failed request and an empty answer each leave the form open to try again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PasswordManagementSystem
{
    public class FormLogin : Form
    {
        private IContainer components;
        private Label labelUsername;
        private TextBox textBoxUsername;
        private Label labelPassword;
        private TextBox textBoxPassword;
        /// <summary>
        /// Also the form's AcceptButton, so pressing Enter in either box runs the same login
        /// handler.
        /// </summary>
        private Button buttonLogin;

        //The ID of the user that has logged in, read by the other forms
        public static string userID;

        public FormLogin()
        {
            // Must come before the PasswordChar line, because textBoxPassword is created here;
            // setting PasswordChar first would throw a NullReferenceException.
            InitializeComponent();

            //Sets the password textbox to display the '*' instead of the characters
            textBoxPassword.PasswordChar = '*';
        }

        //Function to log the user in with the username and password given in the textboxes
        private void buttonLogin_Click(object sender, EventArgs e)
        {
            //Ensures all textboxes are not empty
            if (textBoxUsername.Text == "" || textBoxPassword.Text == "")
            {
                // Only an exact empty string is refused, so a username of spaces passes this check
                // and is sent.
                MessageBox.Show("Please ensure all fields aren't empty.");
                return;
            }

            //Asks the database for the userID of the account with this username and password
            string id = FormAddPassword.SendRequest("http://passwords.example/login.php?username='" + FormAddPassword.Escape(textBoxUsername.Text) + "'&password='" + FormAddPassword.Escape(textBoxPassword.Text) + "'");

            //A null answer means the request failed, and the user has already been told
            if (id == null)
            {
                return;
            }

            //An empty answer means no account has this username and password
            if (id == "")
            {
                MessageBox.Show("Incorrect username or password. Please try again");
                return;
            }

            //Keeps the userID and opens the main menu
            userID = id;
            // userID is set before the menu is built, so the menu and the forms it opens already
            // see it.
            FormMainMenu formMainMenu = new FormMainMenu();
            formMainMenu.Show();
            // Hide rather than Close: Program runs the message loop on this form, so closing it
            // would end the application along with the menu just opened.
            Hide();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelUsername = new Label();
            this.textBoxUsername = new TextBox();
            this.labelPassword = new Label();
            this.textBoxPassword = new TextBox();
            this.buttonLogin = new Button();
            this.SuspendLayout();
            // 
            // labelUsername
            // 
            this.labelUsername.AutoSize = true;
            this.labelUsername.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
            this.labelUsername.ForeColor = Color.White;
            this.labelUsername.Location = new Point(44, 40);
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.Size = new Size(124, 29);
            this.labelUsername.TabIndex = 10;
            this.labelUsername.Text = "Username";
            // 
            // textBoxUsername
            // 
            this.textBoxUsername.Font = new Font("Microsoft Sans Serif", 12F);
            this.textBoxUsername.Location = new Point(50, 70);
            this.textBoxUsername.Name = "textBoxUsername";
            this.textBoxUsername.Size = new Size(400, 26);
            this.textBoxUsername.TabIndex = 1;
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
            this.labelPassword.ForeColor = Color.White;
            this.labelPassword.Location = new Point(44, 130);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new Size(120, 29);
            this.labelPassword.TabIndex = 11;
            this.labelPassword.Text = "Password";
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Font = new Font("Microsoft Sans Serif", 12F);
            this.textBoxPassword.Location = new Point(50, 160);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new Size(400, 26);
            this.textBoxPassword.TabIndex = 2;
            // 
            // buttonLogin
            // 
            this.buttonLogin.BackColor = Color.LightSeaGreen;
            this.buttonLogin.Font = new Font("Century Gothic", 14F);
            this.buttonLogin.ForeColor = Color.White;
            this.buttonLogin.Location = new Point(194, 230);
            this.buttonLogin.Name = "buttonLogin";
            this.buttonLogin.Size = new Size(111, 38);
            this.buttonLogin.TabIndex = 3;
            this.buttonLogin.Text = "Login";
            this.buttonLogin.UseVisualStyleBackColor = false;
            this.buttonLogin.Click += new EventHandler(this.buttonLogin_Click);
            // 
            // FormLogin
            // 
            this.AcceptButton = this.buttonLogin;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(25, 25, 25);
            this.ClientSize = new Size(500, 310);
            this.Controls.Add(this.labelUsername);
            this.Controls.Add(this.textBoxUsername);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.buttonLogin);
            this.Name = "FormLogin";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Login";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
