/*
 * Shows the menu reached after login. One button replaces the menu with the add-password form, and
 * the other ends the application.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PasswordManagementSystem
{
    public class FormMainMenu : Form
    {
        private IContainer components;
        private Button buttonAddPassword;
        private Button buttonExit;

        public FormMainMenu()
        {
            InitializeComponent();
        }

        //Button click event to open the add password form
        private void buttonAddPassword_Click(object sender, EventArgs e)
        {
            // Opens form 
            FormAddPassword formAddPassword = new FormAddPassword();
            formAddPassword.Show();
            // Closing the menu doesn't end the program, because the hidden login form owns the
            // message loop and the add form stays open.
            Close();
        }

        private void buttonExit_Click(object sender, EventArgs e)
        {
            //Ends the program, as the hidden login form keeps it running
            Application.Exit();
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
            this.buttonAddPassword = new Button();
            this.buttonExit = new Button();
            this.SuspendLayout();
            // 
            // buttonAddPassword
            // 
            this.buttonAddPassword.BackColor = Color.LightSeaGreen;
            this.buttonAddPassword.Font = new Font("Century Gothic", 14F);
            this.buttonAddPassword.ForeColor = Color.White;
            this.buttonAddPassword.Location = new Point(100, 60);
            this.buttonAddPassword.Name = "buttonAddPassword";
            this.buttonAddPassword.Size = new Size(200, 38);
            this.buttonAddPassword.TabIndex = 1;
            this.buttonAddPassword.Text = "Add Password";
            this.buttonAddPassword.UseVisualStyleBackColor = false;
            this.buttonAddPassword.Click += new EventHandler(this.buttonAddPassword_Click);
            // 
            // buttonExit
            // 
            this.buttonExit.BackColor = Color.LightSeaGreen;
            this.buttonExit.Font = new Font("Century Gothic", 14F);
            this.buttonExit.ForeColor = Color.White;
            this.buttonExit.Location = new Point(100, 130);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new Size(200, 38);
            this.buttonExit.TabIndex = 2;
            this.buttonExit.Text = "Exit";
            this.buttonExit.UseVisualStyleBackColor = false;
            this.buttonExit.Click += new EventHandler(this.buttonExit_Click);
            // 
            // FormMainMenu
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(25, 25, 25);
            this.ClientSize = new Size(400, 230);
            this.Controls.Add(this.buttonAddPassword);
            this.Controls.Add(this.buttonExit);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "FormMainMenu";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Main Menu";
            this.ResumeLayout(false);
        }
    }
}
