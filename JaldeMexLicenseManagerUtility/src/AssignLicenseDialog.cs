/*
 * Shows one of three license prompts, chosen by calling RegisterLicenseDialog,
 * AssignLicenseReminder or ReturnReminder after construction; each of these builds the controls
 * itself through InitializeComponent. Each setup method loads an RTF template through
 * Settings.Tool.GetRTFFile, substitutes placeholder tokens in the raw RTF markup and sets the
 * button texts and dialog results. A link click in the text opens LongUrl. ContentsResized grows
 * the text panel to fit the content, and that panel's Resize event makes the auto-sized form lay
 * itself out again.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;

namespace JaldeMex.LicenseManager.Utility
{
    /// <summary>
    /// Dialog to notify a user, that assigning a license is an alternative
    /// </summary>
    public class AssignLicenseDialog : Form
    {
        private IContainer components;
        private Button button1;
        private Button button2;
        private RichTextBox richTextBox1;
        private Panel panel1;
        private PictureBox PictureBoxIcon;
        private Panel panel2;
        private Label label1;

        /// <summary>
        /// The TYpe of the form
        /// </summary>
        public FormType MyFormType { get; set; }

        /// <summary>
        /// The URL to the Internet Page
        /// </summary>
        public Uri LongUrl { get; set; }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="formType">Type of the form</param>
        public AssignLicenseDialog(FormType formType)
        {
            // Only the type is stored here; the controls stay null until one of the setup methods
            // runs InitializeComponent.
            MyFormType = formType;
        }

        /// <summary>
        /// Initialize the RegisterLicenseDialog
        /// </summary>
        /// <param name="header"></param>
        /// <param name="title">Title of the Dialog</param>
        /// <param name="dialogIcon">Icon for the Dialog</param>
        /// <param name="buttonProceed">Text for the Proceed-Button (right)</param>
        /// <param name="buttonCancel">Text for the Cancel-Button (left)</param>
        /// <param name="shortUri"></param>
        /// <param name="longUri">URL, if Hyperlink is clicked</param>
        public void RegisterLicenseDialog(string header, string title, Icon dialogIcon, string buttonProceed, string buttonCancel, Uri shortUri, Uri longUri)
        {
            InitializeComponent();
            Text = title;
            label1.Text = header;
            PictureBoxIcon.Image = SystemIcons.Information.ToBitmap();
            Icon = dialogIcon;
            button1.Text = buttonCancel;
            button2.Text = buttonProceed;
            button1.DialogResult = DialogResult.Cancel;
            button2.DialogResult = DialogResult.Yes;
            // The text box is made editable while its RTF is loaded and rewritten, then locked
            // again once the substitutions are done.
            richTextBox1.ReadOnly = false;

            // Prevent resizing of the dialog box
            FormBorderStyle = FormBorderStyle.FixedSingle;

            richTextBox1.Rtf = Settings.Tool.GetRTFFile("AssignLicense.rtf");

            // Replace works on the raw RTF string, so the token must appear literally in the
            // template markup. The short URI is what the user sees, while LongUrl is what a click
            // opens.
            richTextBox1.Rtf = richTextBox1.Rtf.Replace("<AssignLicURL>", shortUri.OriginalString);

            richTextBox1.ReadOnly = true;
            richTextBox1.DetectUrls = false;
            LongUrl = longUri;
            AcceptButton = button2;

            panel2.Parent = panel1;


        }

        /// <summary>
        /// Initialize the RegisterLicenseDialog
        /// </summary>
        /// <param name="header"></param>
        /// <param name="body">The message describing the reason for the prompt</param>
        /// <param name="buttonProceed">Text for the Proceed-Button (right)</param>
        /// <param name="buttonClose">Text for the CLose-Button (left)</param>
        /// <param name="shortUri"></param>
        /// <param name="longUri">URL, if Hyperlink is clicked</param>
        public void AssignLicenseReminder(string header, string body, string buttonProceed, string buttonClose, Uri shortUri, Uri longUri)
        {
            InitializeComponent();
            label1.Text = header;
            PictureBoxIcon.Image = SystemIcons.Information.ToBitmap();
            button1.Text = buttonClose;
            button2.Text = buttonProceed;
            // Moves the text panel down 20 pixels and shrinks it by the same amount, so its bottom
            // edge stays put: the designer values top 39 and height 79 become top 59 and height
            // 59, still ending at 118.
            panel2.Top = panel2.Top + 20;
            panel2.Height = panel2.Height - 20;
            richTextBox1.ReadOnly = false;

            // Prevent resizing of the dialog box
            FormBorderStyle = FormBorderStyle.FixedSingle;

            richTextBox1.Rtf = Settings.Tool.GetRTFFile("AssignReminder.rtf");
            // The body is converted to RTF before it is spliced into the markup. Because it is
            // inserted before the URL token is replaced, any "<AssignLicURL>" inside the body
            // would be replaced too.
            richTextBox1.Rtf = richTextBox1.Rtf.Replace("<ActIDLink>", UtilityFunctions.ConvertTextToRtf(body));
            richTextBox1.Rtf = richTextBox1.Rtf.Replace("<AssignLicURL>", shortUri.OriginalString);
            richTextBox1.ReadOnly = true;
            richTextBox1.DetectUrls = false;
            LongUrl = longUri;
            // Here the left button returns No rather than Cancel as in RegisterLicenseDialog. It
            // is still the form's CancelButton, so Escape also yields No.
            button1.DialogResult = DialogResult.No;
            button2.DialogResult = DialogResult.Yes;
            AcceptButton = button2;

            panel2.Parent = panel1;
        }


        /// <summary>
        /// Initialize the RegisterLicenseDialog
        /// </summary>
        /// <param name="header">Title of the Reminder</param>
        /// <param name="body">Describe why the reminder comes trough</param>
        /// <param name="button1Ok">Text for the Proceed-Button (right)</param>
        /// <param name="shortUri"></param>
        /// <param name="longUri">URL, if Hyperlink is clicked</param>
        public void ReturnReminder(string header, string body, string button1Ok, Uri shortUri, Uri longUri)
        {
            InitializeComponent();
            label1.Text = header;

            richTextBox1.ReadOnly = false;

            // Prevent resizing of the dialog box
            FormBorderStyle = FormBorderStyle.FixedSingle;

            richTextBox1.Rtf = Settings.Tool.GetRTFFile("ReturnReminder.rtf");

            // A temporary RichTextBox turns the plain body text into a complete RTF document,
            // which is pasted into the template at "<DenyContent>".
            using (RichTextBox rich = new RichTextBox())
            {
                rich.Text = body;
                richTextBox1.Rtf = richTextBox1.Rtf.Replace("<DenyContent>", rich.Rtf);
            }

            richTextBox1.Rtf = richTextBox1.Rtf.Replace("<AssignLicenseLink>", shortUri.OriginalString);

            // Selecting everything and assigning SelectedRtf back reloads the control from its own
            // serialisation of the combined text, so the nested document becomes a single RTF
            // document.
            richTextBox1.Select(0, richTextBox1.TextLength);
            richTextBox1.Rtf = richTextBox1.SelectedRtf;

            richTextBox1.ReadOnly = true;
            // Unlike the other two prompts, this one turns URL detection on, so URLs in the body
            // become links as well; a click on any of them still opens LongUrl.
            richTextBox1.DetectUrls = true;
            button1.Text = button1Ok;
            PictureBoxIcon.Image = SystemIcons.Error.ToBitmap();
            LongUrl = longUri;
            button1.DialogResult = DialogResult.OK;
            // With only one button shown, button1 is both the accept button and the form's
            // CancelButton, and either way the result is OK.
            button2.Visible = false;
            AcceptButton = button1;

            panel2.Parent = panel1;
        }

        private void richTextBox1_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            // The clicked link text in e is ignored; whichever link is clicked, LongUrl is opened.
            Process.Start(LongUrl.OriginalString);
        }

        private void richTextBox1_ContentsResized(object sender, ContentsResizedEventArgs e)
        {
            // The panel only grows, never shrinks. The extra 2 pixels cover panel2's 1-pixel
            // padding on each side, so content 120 pixels high gives a panel height of 122, and
            // the docked text box fills it.
            if (richTextBox1.Height < e.NewRectangle.Height)
            {
                panel2.Height = e.NewRectangle.Height + 2;

            }

        }

        private void panel2_Resize(object sender, EventArgs e)
        {
            // Lays the form out again so that the auto-sizing form, set to GrowOnly, can expand to
            // fit the taller panel.
            PerformLayout();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
            button1 = new Button();
            button2 = new Button();
            richTextBox1 = new RichTextBox();
            panel1 = new Panel();
            label1 = new Label();
            panel2 = new Panel();
            PictureBoxIcon = new PictureBox();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            ((ISupportInitialize)PictureBoxIcon).BeginInit();
            SuspendLayout();
            // 
            // button1
            // 
            button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            button1.DialogResult = DialogResult.Cancel;
            button1.Location = new Point(549, 130);
            button1.Name = "button1";
            button1.Padding = new Padding(1);
            button1.Size = new Size(105, 32);
            button1.TabIndex = 3;
            button1.Text = "Cancel";
            button1.UseVisualStyleBackColor = true;
            // 
            // button2
            // 
            button2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            button2.DialogResult = DialogResult.Yes;
            button2.Location = new Point(438, 130);
            button2.Name = "button2";
            button2.Padding = new Padding(1);
            button2.Size = new Size(105, 32);
            button2.TabIndex = 1;
            button2.Text = "Proceed";
            button2.UseVisualStyleBackColor = true;
            // 
            // richTextBox1
            // 
            richTextBox1.BackColor = SystemColors.Control;
            richTextBox1.BorderStyle = BorderStyle.None;
            richTextBox1.Dock = DockStyle.Fill;
            richTextBox1.Location = new Point(1, 1);
            richTextBox1.Name = "richTextBox1";
            richTextBox1.ReadOnly = true;
            richTextBox1.ScrollBars = RichTextBoxScrollBars.None;
            richTextBox1.Size = new Size(584, 77);
            richTextBox1.TabIndex = 4;
            richTextBox1.Text = "";
            richTextBox1.ContentsResized += new ContentsResizedEventHandler(richTextBox1_ContentsResized);
            richTextBox1.LinkClicked += new LinkClickedEventHandler(richTextBox1_LinkClicked);
            // 
            // panel1
            // 
            panel1.AutoSize = true;
            panel1.Controls.Add(button2);
            panel1.Controls.Add(button1);
            panel1.Controls.Add(label1);
            panel1.Controls.Add(panel2);
            panel1.Controls.Add(PictureBoxIcon);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Padding = new Padding(1);
            panel1.Size = new Size(666, 166);
            panel1.TabIndex = 7;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Font = new Font("Microsoft Sans Serif", 10.2F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            label1.Location = new Point(58, 12);
            label1.Name = "label1";
            label1.Size = new Size(59, 20);
            label1.TabIndex = 10;
            label1.Text = "label1";
            // 
            // panel2
            // 
            panel2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            panel2.AutoSize = true;
            panel2.Controls.Add(richTextBox1);
            panel2.Location = new Point(60, 39);
            panel2.Name = "panel2";
            panel2.Padding = new Padding(1);
            panel2.Size = new Size(586, 79);
            panel2.TabIndex = 9;
            panel2.Resize += new EventHandler(panel2_Resize);
            // 
            // PictureBoxIcon
            // 
            PictureBoxIcon.Location = new Point(12, 12);
            PictureBoxIcon.Name = "PictureBoxIcon";
            PictureBoxIcon.Padding = new Padding(1, 1, 0, 0);
            PictureBoxIcon.Size = new Size(79, 80);
            PictureBoxIcon.TabIndex = 7;
            PictureBoxIcon.TabStop = false;
            // 
            // AssignLicenseDialog
            // 
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowOnly;
            CancelButton = button1;
            ClientSize = new Size(666, 166);
            Controls.Add(panel1);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AssignLicenseDialog";
            Text = "AssignLicenseDialog";
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            panel2.ResumeLayout(false);
            ((ISupportInitialize)PictureBoxIcon).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
