namespace AllaZa
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Call Records screen: Form1.UpdateCallRecords adds every call event to lbCallRecords.
    /// </summary>
    public class ChildCallRecords : Form
    {
        public ListBox lbCallRecords;
        private IContainer components = null;

        public ChildCallRecords()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Fills Form1's MDI area whenever the screen is neither minimized nor maximized; this also undoes
        /// Mono's restore of a minimized MDI child at the size of its minimized bar.
        /// </summary>
        private void ChildCallRecords_Resize(object sender, EventArgs e)
        {
            if ((base.WindowState == FormWindowState.Normal) && (base.Parent != null) && (base.Bounds != base.Parent.ClientRectangle))
            {
                base.Bounds = base.Parent.ClientRectangle;
            }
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
            this.lbCallRecords = new ListBox();
            base.SuspendLayout();
            this.lbCallRecords.Dock = DockStyle.Fill;
            this.lbCallRecords.FormattingEnabled = true;
            this.lbCallRecords.HorizontalScrollbar = true;
            this.lbCallRecords.Location = new Point(0, 0);
            this.lbCallRecords.Name = "lbCallRecords";
            this.lbCallRecords.Size = new Size(760, 420);
            this.lbCallRecords.TabIndex = 0;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(760, 420);
            base.Controls.Add(this.lbCallRecords);
            base.Name = "ChildCallRecords";
            this.Text = "Call Records";
            base.Load += new EventHandler(this.ChildCallRecords_Resize);
            base.Resize += new EventHandler(this.ChildCallRecords_Resize);
            base.ResumeLayout(false);
        }
    }
}
