/*
 * Collects an account, e-mail, username and password in a borderless Windows Forms window and
 * stores them through three web requests. On Add, the fields are validated. The first three values
 * are rotated by 15 letters, and the password is enciphered with a Vigenère cipher under a newly
 * generated random uppercase key. The ciphered entry is sent to the add endpoint, its passID is
 * fetched back by querying the same values, and that passID is then stored with the key. A null
 * response stops the sequence with the fields still filled, while success appends a line to
 * Log.txt and clears the inputs.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Net.Mail;
using System.Security.Cryptography;

namespace PasswordManagementSystem
{
    public class FormAddPassword : Form
    {
        private IContainer components;
        private Label labelAccount;
        private TextBox textBoxAccount;
        private Label labelEmail;
        private TextBox textBoxEmail;
        private Button buttonCancel;
        private Button buttonAdd;
        private TextBox textBoxPassword;
        private Label labelPassword;
        private Label labelUsername;
        private TextBox textBoxUsername;
        private Label labelConfirm;
        private TextBox textBoxConfirm;
        private Panel panelLeft;
        private PictureBox pictureBoxMinimise;
        private PictureBox pictureBoxClose;
        private Label labelAddPw;

        //Random number generator used to build the vigenere key
        private static readonly RandomNumberGenerator keyGenerator = RandomNumberGenerator.Create();

        /// <summary>
        /// InitializeComponent has to run first, because it creates the textboxes that the next
        /// lines configure.
        /// </summary>
        public FormAddPassword()
        {
            InitializeComponent();

            //Sets the password/confirm password textboxes to display the '*' instead of the characters
            textBoxPassword.PasswordChar = '*';
            textBoxConfirm.PasswordChar = '*';
        }

        //Function to shift each lowercase letter of a string by the given amount; other characters stay as they are
        private static string Caesar(string value, int shift)
        {
            // Works on a copy of the characters. With shift 15, 'm' (109) becomes 124, which is
            // past 'z', so 26 is subtracted to give 98, 'b'. Uppercase letters, digits and '@' are
            // left unchanged.
            char[] buffer = value.ToCharArray();
            for (int i = 0; i < buffer.Length; i++)
            {
                char letter = buffer[i];
                if (letter < 'a' || letter > 'z')
                {
                    continue;
                }
                // Only one wrap of 26 is applied, so the result stays within a..z only for shifts
                // from -25 to 25.
                letter = (char)(letter + shift);
                if (letter > 'z')
                {
                    letter = (char)(letter - 26);
                }
                else if (letter < 'a')
                {
                    // Handles negative shifts: with -15, 'b' (98) becomes 83, below 'a', so 26 is
                    // added to give 109, 'm'. This undoes the +15 rotation.
                    letter = (char)(letter + 26);
                }
                buffer[i] = letter;
            }
            return new string(buffer);
        }

        //Function to add a new password entry to the database based on the values given in the textboxes
        private void buttonAdd_Click(object sender, EventArgs e)
        {
            #region Validation
            //Ensures all textboxes are not empty
            if (textBoxAccount.Text == "" || textBoxEmail.Text == "" || textBoxUsername.Text == "" || textBoxPassword.Text == "")
            {
                MessageBox.Show("Please ensure all fields aren't empty.");
                return;
            }

            //Ensures the password and confirm password textboxes match
            if (textBoxPassword.Text != textBoxConfirm.Text)
            {
                // The confirm box is not in the empty check, but an empty confirm fails here
                // because the password is already known to be non-empty.
                MessageBox.Show("Passwords do not match. Please try again");
                return;
            }

            //Ensures the email inputted is valid
            if (!IsValidEmail(textBoxEmail.Text))
            {
                // IsValidEmail only checks whether MailAddress can parse the text.
                MessageBox.Show("Please enter a valid email address");
                return;
            }
            #endregion

            #region Declarations
            //Variables used to:
            //Store strings
            string userID = FormLogin.userID;

            //Puts strings through caesar cipher to encrypt before uploading to database
            string cipheredAccount = Caesar(textBoxAccount.Text, 15);
            // Only lowercase letters change. "Mail" becomes "Mpxa": M is kept, a goes to p, i goes
            // to x, and l wraps past z to a. Caesar with shift -15 gives back the original.
            string cipheredEmail = Caesar(textBoxEmail.Text, 15);
            string cipheredUsername = Caesar(textBoxUsername.Text, 15);
            String plainPassword = textBoxPassword.Text;
            // Built up one character at a time by the loop below.
            String key = "";

            //Generates a random key to put the password through vigenere cipher
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            // NextRandom returns 3 to 50, and the loop starts at 1, so the key has keyLength - 1
            // letters, from 2 to 49. For example, keyLength 3 gives a 2-letter key. Because every
            // character is an uppercase letter, Cipher accepts the key.
            int keyLength = NextRandom(3, 51);
            for (int i = 1; i < keyLength; i++)
            {
                // Gives an index from 0 to 25 into chars.
                int charIndex = NextRandom(0, chars.Length);
                key += chars[charIndex];
            }

            //Passes the password and the random key through the vigenere cipher to encipher the password
            string cipheredPassword = Encipher(plainPassword, key);

            //Inserts account/email/username/cipheredpassword into the database with the associating userID
            if (SendRequest("http://passwords.example/addPassword.php?userID='" + userID + "'&account='" + Escape(cipheredAccount) + "'&email='" + Escape(cipheredEmail) + "'&username='" + Escape(cipheredUsername) + "'&password='" + Escape(cipheredPassword) + "'") == null)
            {
                //The error has already been shown, and the fields are kept to try again
                return;
            }

            //Gets the passID from the database by querying the the database by the account/email/username/password
            //The password is the ciphered password
            string passID = SendRequest("http://passwords.example/getPass.php?userID='" + userID
                                                                                                                    + "'&account='" + Escape(cipheredAccount)
                                                                                                                    + "'&email='" + Escape(cipheredEmail)
                                                                                                                    + "'&username='" + Escape(cipheredUsername)
                                                                                                                    + "'&password='" + Escape(cipheredPassword) + "'");
            // The raw response body is used as the passID in the key request. Null means the
            // lookup failed and its error was already shown.
            if (passID == null)
            {
                return;
            }
            
            //Inserts the passID/userID/passkey into the passkey table
            if (SendRequest("http://passwords.example/addKey.php?passID='" + passID + "'&userID='" + userID + "'&passKey='" + key + "'") == null)
            {
                // This key is what reverses the password: Decipher with it and the stored
                // ciphertext returns the typed password.
                return;
            }
            #endregion

            //Output for the user to confirm the action
            MessageBox.Show("You've added a password for " + textBoxAccount.Text + ".");

            #region Does a logging output
            //Logging output:
            //  Logs the time, the action type used, and a writeline message
            DateTime dateTime = DateTime.Now;
            string action = "Add";
            // The log records the rotated account name, not the typed one.
            string executedWorked = "--> User added a password for: " + cipheredAccount;

            //Writes to the Log.txt file
            using (StreamWriter writer = new StreamWriter("Log.txt", true))
            {
                //Formats the different variables and output within a line
                writer.WriteLine((string.Format("{0, 0} {1, 10} {2, 25}", dateTime, action, executedWorked)));
            }
            #endregion

            #region Textbox/Label clearing
            //Clears the textboxes
            textBoxAccount.Text = string.Empty;
            textBoxEmail.Text = string.Empty;
            textBoxUsername.Text = string.Empty;
            textBoxPassword.Text = string.Empty;
            textBoxConfirm.Text = string.Empty;
            #endregion
        }

        //Function to return a random number from minValue up to but not including maxValue
        private static int NextRandom(int minValue, int maxValue)
        {
            // Four random bytes are read as an unsigned number and reduced modulo the range size.
            // For the range 0 to 26, the value 1000 gives 1000 % 26 = 12, which is 'M'. If
            // maxValue equals minValue, the modulo is by zero and throws.
            byte[] bytes = new byte[4];
            keyGenerator.GetBytes(bytes);
            uint value = BitConverter.ToUInt32(bytes, 0);
            return minValue + (int)(value % (uint)(maxValue - minValue));
        }

        //Function to make a value safe to place in a request url
        internal static string Escape(string value)
        {
            // Null becomes an empty string. Reserved characters are percent-encoded, so '@'
            // becomes %40 and a space becomes %20.
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        //Button click event to go back to the main menu
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Opens form 
            FormMainMenu formMainMenu = new FormMainMenu();
            // A new main menu instance is shown before this form closes.
            formMainMenu.Show();
            Close();
        }
        //Function used to upload to the database
        internal static string SendRequest(string url)
        {
            // Sends a GET request and returns the response body. Only WebException is caught, so
            // errors such as a malformed URL propagate to the caller.
            try
            {
                using (WebClient client = new WebClient())
                    return client.DownloadString(new Uri(url));
            }
            catch (WebException e)
            {
                //If there is a webexception, throws a messagebox about the error
                MessageBox.Show("error" + e.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // Null is the failure signal that each request in buttonAdd_Click checks before
                // continuing.
                return (null);
            }
        }
        //The next functions are used to drag the borderless form with the mouse
        public Point downPoint = Point.Empty;
        /// <summary>
        /// The drag handlers are attached only when the form is borderless, which
        /// InitializeComponent sets. base.OnLoad runs afterwards so Load subscribers still fire.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            if (FormBorderStyle == FormBorderStyle.None)
            {
                this.MouseDown += new MouseEventHandler(FormAddPassword_MouseDown);
                this.MouseMove += new MouseEventHandler(FormAddPassword_MouseMove);
                this.MouseUp += new MouseEventHandler(FormAddPassword_MouseUp);
            }
            base.OnLoad(e);
        }
        void FormAddPassword_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            // Stores the press position in client coordinates, which marks the start of a drag.
            downPoint = new Point(e.X, e.Y);
        }
        void FormAddPassword_MouseMove(object sender, MouseEventArgs e)
        {
            if (downPoint == Point.Empty)
                return;
            // Moving by the offset keeps the grabbed point under the cursor. Pressed at (100,50)
            // with the mouse now at (110,55), the form moves 10 right and 5 down. A press exactly
            // at (0,0) matches Point.Empty and is treated as no press.
            this.Location = new Point(this.Left + e.X - downPoint.X, this.Top + e.Y - downPoint.Y);
        }
        void FormAddPassword_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            // Resetting to Point.Empty stops MouseMove from moving the form.
            downPoint = Point.Empty;
        }
        private void pictureBoxMinimise_Click(object sender, EventArgs e)
        {
            //Minimises program to the taskbar
            WindowState = FormWindowState.Minimized;
        }

        private void pictureBoxClose_Click(object sender, EventArgs e)
        {
            // Ends the whole application, not only this form.
            Application.Exit();
        }

        private static int Mod(int a, int b)
        {
            // The C# % operator keeps the sign of the dividend, so -3 % 26 is -3. Adding 26 and
            // taking % 26 again gives 23.
            return ((a % b) + b) % b;
        }
        
        //Function to return a ciphered string for use in enciphering and deciphering the password
        private static string Cipher(string input, string key, bool encipher)
        {
            // Any non-letter in the key makes the result null. An empty key passes this check, but
            // a letter in the input then divides by zero when picking the key index.
            for (int i = 0; i < key.Length; ++i)
                if (!Char.IsLetter(key[i])) return null;

            string output = string.Empty;
            // Counts the non-letters seen so far, so the key advances only on letters. With input
            // "a1b" and key "BC", 'a' uses B (+1) to give 'b', '1' is copied, and 'b' uses index
            // (2-1)%2 = 1, C (+2), to give 'd'. The result is "b1d".
            int nonAlphaCharCount = 0;

            for (int i = 0; i < input.Length; ++i)
                if (Char.IsLetter(input[i]))
                {
                    bool cIsUpper = Char.IsUpper(input[i]);
                    char offset = cIsUpper ? 'A' : 'a';
                    int keyIndex = (i - nonAlphaCharCount) % key.Length;
                    // The key letter's case is matched to the input letter, so k is 0 to 25 for
                    // both cases. For example, key 'C' gives 2.
                    int k = (cIsUpper ? char.ToUpper(key[keyIndex]) : char.ToLower(key[keyIndex])) - offset;
                    // Deciphering subtracts the same shift that enciphering adds.
                    k = encipher ? k : -k;
                    // Mod wraps the sum into 0..25: 'z' with k = 1 gives 26, which becomes 0, 'a'.
                    char ch = (char)((Mod(((input[i] + k) - offset), 26)) + offset);
                    output += ch;
                }
                else
                {
                    output += input[i];
                    ++nonAlphaCharCount;
                }

            return output;
        }

        public static string Encipher(string input, string key)
        {
            return Cipher(input, key, true);
        }

        /// <summary>
        /// For ASCII letters, Decipher(Encipher(x, k), k) returns x.
        /// </summary>
        public static string Decipher(string input, string key)
        {
            return Cipher(input, key, false);
        }
        //End function

        //Function to check that the email entered is valid
        bool IsValidEmail(string email)
        {
            try
            {
                // The constructor throws for text it cannot parse, and every exception maps to
                // false. "name@host" passes, while "name" does not.
                new System.Net.Mail.MailAddress(email);
                return true;
            }
            catch
            {
                return false;
            }
        }
        //End function

        protected override void Dispose(bool disposing)
        {
            // components is released only when disposing from code and only if it was created.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and places every control and wires buttonAdd, buttonCancel and the two picture
        /// boxes to their Click handlers. It also sets the form borderless, which OnLoad checks.
        /// Tab order runs through the inputs top to bottom, then Add, then Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormAddPassword));
            this.labelAccount = new Label();
            this.textBoxAccount = new TextBox();
            this.labelEmail = new Label();
            this.textBoxEmail = new TextBox();
            this.buttonCancel = new Button();
            this.buttonAdd = new Button();
            this.textBoxPassword = new TextBox();
            this.labelPassword = new Label();
            this.labelUsername = new Label();
            this.textBoxUsername = new TextBox();
            this.labelConfirm = new Label();
            this.textBoxConfirm = new TextBox();
            this.panelLeft = new Panel();
            this.pictureBoxMinimise = new PictureBox();
            this.pictureBoxClose = new PictureBox();
            this.labelAddPw = new Label();
            ((ISupportInitialize)(this.pictureBoxMinimise)).BeginInit();
            ((ISupportInitialize)(this.pictureBoxClose)).BeginInit();
            this.SuspendLayout();
            // 
            // labelAccount
            // 
            this.labelAccount.AutoSize = true;
            this.labelAccount.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
            this.labelAccount.ForeColor = Color.White;
            this.labelAccount.Location = new Point(318, 135);
            this.labelAccount.Name = "labelAccount";
            this.labelAccount.Size = new Size(98, 29);
            this.labelAccount.TabIndex = 52;
            this.labelAccount.Text = "Account";
            // 
            // textBoxAccount
            // 
            this.textBoxAccount.Font = new Font("Microsoft Sans Serif", 12F);
            this.textBoxAccount.Location = new Point(320, 165);
            this.textBoxAccount.Name = "textBoxAccount";
            this.textBoxAccount.Size = new Size(811, 26);
            this.textBoxAccount.TabIndex = 1;
            // 
            // labelEmail
            // 
            this.labelEmail.AutoSize = true;
            this.labelEmail.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
            this.labelEmail.ForeColor = Color.White;
            this.labelEmail.Location = new Point(314, 234);
            this.labelEmail.Name = "labelEmail";
            this.labelEmail.Size = new Size(82, 29);
            this.labelEmail.TabIndex = 50;
            this.labelEmail.Text = "E-mail";
            // 
            // textBoxEmail
            // 
            this.textBoxEmail.Font = new Font("Microsoft Sans Serif", 12F);
            this.textBoxEmail.Location = new Point(320, 265);
            this.textBoxEmail.Name = "textBoxEmail";
            this.textBoxEmail.Size = new Size(811, 26);
            this.textBoxEmail.TabIndex = 2;
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackColor = Color.LightSeaGreen;
            this.buttonCancel.Font = new Font("Century Gothic", 14F);
            this.buttonCancel.ForeColor = Color.White;
            this.buttonCancel.Location = new Point(738, 705);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(111, 38);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.BackColor = Color.LightSeaGreen;
            this.buttonAdd.Font = new Font("Century Gothic", 14F);
            this.buttonAdd.ForeColor = Color.White;
            this.buttonAdd.Location = new Point(609, 705);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new Size(111, 38);
            this.buttonAdd.TabIndex = 6;
            this.buttonAdd.Text = "Add";
            this.buttonAdd.UseVisualStyleBackColor = false;
            this.buttonAdd.Click += new EventHandler(this.buttonAdd_Click);
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Font = new Font("Microsoft Sans Serif", 12F);
            this.textBoxPassword.Location = new Point(320, 465);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new Size(811, 26);
            this.textBoxPassword.TabIndex = 4;
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
            this.labelPassword.ForeColor = Color.White;
            this.labelPassword.Location = new Point(314, 434);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Size = new Size(120, 29);
            this.labelPassword.TabIndex = 45;
            this.labelPassword.Text = "Password";
            // 
            // labelUsername
            // 
            this.labelUsername.AutoSize = true;
            this.labelUsername.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
            this.labelUsername.ForeColor = Color.White;
            this.labelUsername.Location = new Point(314, 334);
            this.labelUsername.Name = "labelUsername";
            this.labelUsername.Size = new Size(124, 29);
            this.labelUsername.TabIndex = 44;
            this.labelUsername.Text = "Username";
            // 
            // textBoxUsername
            // 
            this.textBoxUsername.Font = new Font("Microsoft Sans Serif", 12F);
            this.textBoxUsername.Location = new Point(320, 365);
            this.textBoxUsername.Name = "textBoxUsername";
            this.textBoxUsername.Size = new Size(811, 26);
            this.textBoxUsername.TabIndex = 3;
            // 
            // labelConfirm
            // 
            this.labelConfirm.AutoSize = true;
            this.labelConfirm.Font = new Font("Microsoft Sans Serif", 18F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(0)));
            this.labelConfirm.ForeColor = Color.White;
            this.labelConfirm.Location = new Point(317, 534);
            this.labelConfirm.Name = "labelConfirm";
            this.labelConfirm.Size = new Size(210, 29);
            this.labelConfirm.TabIndex = 53;
            this.labelConfirm.Text = "Confirm Password";
            // 
            // textBoxConfirm
            // 
            this.textBoxConfirm.Font = new Font("Microsoft Sans Serif", 12F);
            this.textBoxConfirm.Location = new Point(320, 565);
            this.textBoxConfirm.Name = "textBoxConfirm";
            this.textBoxConfirm.Size = new Size(811, 26);
            this.textBoxConfirm.TabIndex = 5;
            // 
            // panelLeft
            // 
            this.panelLeft.BackColor = Color.LightSeaGreen;
            this.panelLeft.Dock = DockStyle.Left;
            this.panelLeft.Location = new Point(0, 0);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new Size(271, 787);
            this.panelLeft.TabIndex = 78;
            // 
            // pictureBoxMinimise
            // 
            this.pictureBoxMinimise.Image = ((Image)(resources.GetObject("pictureBoxMinimise.Image")));
            this.pictureBoxMinimise.Location = new Point(1082, 12);
            this.pictureBoxMinimise.Name = "pictureBoxMinimise";
            this.pictureBoxMinimise.Size = new Size(49, 50);
            this.pictureBoxMinimise.TabIndex = 85;
            this.pictureBoxMinimise.TabStop = false;
            this.pictureBoxMinimise.Click += new EventHandler(this.pictureBoxMinimise_Click);
            // 
            // pictureBoxClose
            // 
            this.pictureBoxClose.Image = ((Image)(resources.GetObject("pictureBoxClose.Image")));
            this.pictureBoxClose.Location = new Point(1130, 12);
            this.pictureBoxClose.Name = "pictureBoxClose";
            this.pictureBoxClose.Size = new Size(49, 50);
            this.pictureBoxClose.TabIndex = 84;
            this.pictureBoxClose.TabStop = false;
            this.pictureBoxClose.Click += new EventHandler(this.pictureBoxClose_Click);
            // 
            // labelAddPw
            // 
            this.labelAddPw.AutoSize = true;
            this.labelAddPw.Font = new Font("Century Gothic", 36F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.labelAddPw.ForeColor = Color.White;
            this.labelAddPw.Location = new Point(310, 23);
            this.labelAddPw.Name = "labelAddPw";
            this.labelAddPw.Size = new Size(354, 58);
            this.labelAddPw.TabIndex = 86;
            this.labelAddPw.Text = "Add Password";
            // 
            // FormAddPassword
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(25, 25, 25);
            this.ClientSize = new Size(1191, 787);
            this.Controls.Add(this.labelAddPw);
            this.Controls.Add(this.pictureBoxMinimise);
            this.Controls.Add(this.pictureBoxClose);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.textBoxConfirm);
            this.Controls.Add(this.labelConfirm);
            this.Controls.Add(this.labelAccount);
            this.Controls.Add(this.textBoxAccount);
            this.Controls.Add(this.labelEmail);
            this.Controls.Add(this.textBoxEmail);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.labelUsername);
            this.Controls.Add(this.textBoxUsername);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "FormAddPassword";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Add Password";
            ((ISupportInitialize)(this.pictureBoxMinimise)).EndInit();
            ((ISupportInitialize)(this.pictureBoxClose)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
