/*
 * A header strip for wizard pages that lays out a caption, a sub-caption and an image in a table
 * panel, with sizes, positions and texts taken from the control's resources. The properties pass
 * values straight through to child controls that InitializeComponent creates.
 */
using System.Drawing;
using System.Windows.Forms;

namespace JaldeMex.LicenseManager.Utility
{
    public class WizardHeader : UserControl
    {
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel headerLayout;
        private Label headerText;
        private PictureBox headerImage;
        private PictureBox lang;
        private Label subCaption;

        public WizardHeader()
        {
            // This call must come first, because every property reads or writes a child control it
            // creates.
            InitializeComponent();
        }

        public string Caption
        {
            get
            {
                return headerText.Text;
            }
            set
            {
                headerText.Text = value;
            }
        }

        public string SubCaption
        {
            get
            {
                return subCaption.Text;
            }

            set
            {
                // Any assignment, even an empty string, makes the label visible.
                subCaption.Visible = true;
                subCaption.Text = value;
            }
        }

        public Image Picture
        {
            get
            {
                return headerImage.Image;
            }
            set
            {
                headerImage.Image = value;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Docking is set again on each paint, which keeps the header at the top of its
            // container.
            this.Dock = DockStyle.Top;

            base.OnPaint(e);
        }

        #region Required designer code
        #pragma warning disable 1591

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Cells are given as column and row, and headerImage spans two columns and three rows.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WizardHeader));
            this.headerLayout = new TableLayoutPanel();
            this.headerText = new Label();
            this.headerImage = new PictureBox();
            this.lang = new PictureBox();
            this.subCaption = new Label();
            this.headerLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.headerImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lang)).BeginInit();
            this.SuspendLayout();
            // 
            // headerLayout
            // 
            this.headerLayout.BackColor = SystemColors.Window;
            resources.ApplyResources(this.headerLayout, "headerLayout");
            this.headerLayout.Controls.Add(this.headerText, 0, 1);
            this.headerLayout.Controls.Add(this.headerImage, 1, 0);
            this.headerLayout.Controls.Add(this.lang, 0, 0);
            this.headerLayout.Controls.Add(this.subCaption, 0, 2);
            this.headerLayout.Name = "headerLayout";
            // 
            // headerText
            // 
            resources.ApplyResources(this.headerText, "headerText");
            this.headerText.Name = "headerText";
            // 
            // headerImage
            // 
            this.headerLayout.SetColumnSpan(this.headerImage, 2);
            resources.ApplyResources(this.headerImage, "headerImage");
            this.headerImage.Name = "headerImage";
            this.headerLayout.SetRowSpan(this.headerImage, 3);
            this.headerImage.TabStop = false;
            // 
            // lang
            // 
            resources.ApplyResources(this.lang, "lang");
            this.lang.Name = "lang";
            this.lang.TabStop = false;
            // 
            // subCaption
            // 
            resources.ApplyResources(this.subCaption, "subCaption");
            this.subCaption.Name = "subCaption";
            // 
            // WizardHeader
            // 
            this.BackColor = SystemColors.ButtonFace;
            this.Controls.Add(this.headerLayout);
            this.Name = "WizardHeader";
            resources.ApplyResources(this, "$this");
            this.headerLayout.ResumeLayout(false);
            this.headerLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.headerImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lang)).EndInit();
            this.ResumeLayout(false);
        }

        #pragma warning restore 1591
        #endregion
    }
}
