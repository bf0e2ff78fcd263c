namespace AllaZa
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asks the e-mail address and the description of a request or issue; Submit sets sEmailAddress and
    /// sDescription, Cancel leaves them empty and Form1 then sends nothing.
    /// </summary>
    public class RequestIssueInfoForm : Form
    {
        public string sEmailAddress = "";
        public string sDescription = "";
        private Label lblEmailAddress;
        private TextBox txtEmailAddress;
        private Label lblDescription;
        private TextBox txtDescription;
        private Button bSubmit;
        private Button bCancel;
        private IContainer components = null;

        public RequestIssueInfoForm()
        {
            this.InitializeComponent();
        }

        private void bSubmit_Click(object sender, EventArgs e)
        {
            // Only the address is trimmed; the description keeps its leading spaces and line
            // breaks exactly as typed.
            this.sEmailAddress = this.txtEmailAddress.Text.Trim();
            this.sDescription = this.txtDescription.Text;
            base.Close();
        }

        private void bCancel_Click(object sender, EventArgs e)
        {
            // Both fields are cleared so the caller sees empty strings, even after an earlier
            // Submit; Escape also lands here through CancelButton.
            this.sEmailAddress = "";
            this.sDescription = "";
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblEmailAddress = new Label();
            this.txtEmailAddress = new TextBox();
            this.lblDescription = new Label();
            this.txtDescription = new TextBox();
            this.bSubmit = new Button();
            this.bCancel = new Button();
            base.SuspendLayout();
            this.lblEmailAddress.AutoSize = true;
            this.lblEmailAddress.Location = new Point(12, 15);
            this.lblEmailAddress.Name = "lblEmailAddress";
            this.lblEmailAddress.Size = new Size(102, 13);
            this.lblEmailAddress.TabIndex = 0;
            this.lblEmailAddress.Text = "Your e-mail address:";
            this.txtEmailAddress.Location = new Point(126, 12);
            this.txtEmailAddress.Name = "txtEmailAddress";
            this.txtEmailAddress.Size = new Size(274, 20);
            this.txtEmailAddress.TabIndex = 1;
            this.lblDescription.AutoSize = true;
            this.lblDescription.Location = new Point(12, 41);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new Size(160, 13);
            this.lblDescription.TabIndex = 2;
            this.lblDescription.Text = "Describe your request or issue:";
            this.txtDescription.Location = new Point(15, 59);
            this.txtDescription.Multiline = true;
            this.txtDescription.Name = "txtDescription";
            this.txtDescription.ScrollBars = ScrollBars.Vertical;
            this.txtDescription.Size = new Size(385, 140);
            this.txtDescription.TabIndex = 3;
            this.bSubmit.Location = new Point(241, 211);
            this.bSubmit.Name = "bSubmit";
            this.bSubmit.Size = new Size(75, 23);
            this.bSubmit.TabIndex = 4;
            this.bSubmit.Text = "Submit";
            this.bSubmit.UseVisualStyleBackColor = true;
            this.bSubmit.Click += new EventHandler(this.bSubmit_Click);
            this.bCancel.Location = new Point(322, 211);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new Size(75, 23);
            this.bCancel.TabIndex = 5;
            this.bCancel.Text = "Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new EventHandler(this.bCancel_Click);
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.bCancel;
            base.ClientSize = new Size(412, 246);
            base.Controls.Add(this.lblEmailAddress);
            base.Controls.Add(this.txtEmailAddress);
            base.Controls.Add(this.lblDescription);
            base.Controls.Add(this.txtDescription);
            base.Controls.Add(this.bSubmit);
            base.Controls.Add(this.bCancel);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "RequestIssueInfoForm";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Submit Request or Issue";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
