using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace JaldeMex.LicenseManager.Utility
{
	/// <summary>
	/// Summary description for Entertainer.
	/// </summary>
	public class Entertainer : System.Windows.Forms.UserControl
	{
		private System.Drawing.Image loadedImage;
		private double rotationAngle;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.TableLayoutPanel layoutPanel;
		private System.Windows.Forms.Label label1;
      private System.Windows.Forms.Label label2;

		public Entertainer()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// Image is loaded here to speed up rotation
			loadedImage = pictureBox1.Image;
		}

      public void UpdateTitle()
      {
         label2.Text = Properties.Resources.ToolNameServerWithLineBreak;
      }

		/// <summary>
		/// http://stackoverflow.com/questions/2163829/how-do-i-rotate-a-picture-in-winforms
		/// </summary>
		/// <param name="inputImg"></param>
		/// <param name="degreeAngle"></param>
		/// <returns></returns>
		private static Image RotateImage(Image inputImg, double degreeAngle)
		{
			// make an array representing the outline of the image
			PointF[] pts = new PointF[]
			{
				new PointF(0, 0),
				new PointF(inputImg.Width, 0),
				new PointF(0, inputImg.Height),
				new PointF(inputImg.Width, inputImg.Height)
			};

			// rotate the image outline
			PointMath.RotatePoints(pts, new PointF(inputImg.Width / 2f, inputImg.Height / 2f), degreeAngle);

			// get the bounding box of the rotated image
			Rectangle bbox = PointMath.GetBounds(pts);

			// make a bitmap to hold the rotated result
			Bitmap bm = new Bitmap(bbox.Width, bbox.Height);

			// use a graphics object to draw the resized image into the bitmap
			using (Graphics graph = Graphics.FromImage(bm))
			{
				// set the resize quality modes to high quality
				graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
				graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

				// create a matrix that will rotate the resulting image based upon the users parms
				using (System.Drawing.Drawing2D.Matrix matrix = new System.Drawing.Drawing2D.Matrix())
				{
					// rotate the image around its center
					matrix.RotateAt((float) degreeAngle, new PointF(inputImg.Width / 2f, inputImg.Height / 2f));

					// center the image in the new bitmap
					matrix.Translate(-bbox.Left, -bbox.Top, System.Drawing.Drawing2D.MatrixOrder.Append);

					// set the transform to the matrix rotating our image
					graph.Transform = matrix;
				}
				// The appended translate moves the rotated bounding box to start at (0, 0), so no
				// corner is cut off.
				graph.DrawImage(inputImg, 0, 0);
			}
			return bm;
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Steps 10 degrees per tick from 10 up to 360, then wraps back to 10, so one turn
			// takes 36 frames. The angle stays a whole multiple of 10, so the exact comparison
			// with 360 holds.
			if (rotationAngle.Equals(360))
			{
				rotationAngle = 10;
			}
			else
			{
				rotationAngle += 10;
			}

			// Rotates the original image by the full angle each time, so quality loss does not
			// build up from frame to frame. At 45 degrees a 100x100 image needs a 141x141 bitmap.
			Image previous = pictureBox1.Image;
			pictureBox1.Image = RotateImage(loadedImage, rotationAngle);
			if (previous != loadedImage)
			{
				previous.Dispose();
			}
			pictureBox1.Refresh();
			Application.DoEvents();
		}

		public void Start()
		{
			timer1.Enabled = true;
		}

		public void Stop()
		{
			// The wheel stays at its last angle, and the next Start continues from there.
			timer1.Enabled = false;
		}

		public bool Running
		{
			get
			{
				return timer1.Enabled;
			}
		}

		/// <summary>
		/// Text reads and writes the status label, label1.
		/// </summary>
		public override string Text
		{
			get
			{
				return this.label1.Text;
			}
			set
			{
				this.label1.Text = value;
			}
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// components owns timer1, so this also disposes the timer.
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Vom Komponenten-Designer generierter Code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Entertainer));
         this.components = new System.ComponentModel.Container();
         this.timer1 = new System.Windows.Forms.Timer(this.components);
         this.pictureBox1 = new System.Windows.Forms.PictureBox();
         this.layoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this.label1 = new System.Windows.Forms.Label();
         this.label2 = new System.Windows.Forms.Label();
         ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
         this.layoutPanel.SuspendLayout();
         this.SuspendLayout();
         // 
         // timer1
         // 
         this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
         // 
         // pictureBox1
         // 
         this.pictureBox1.BackColor = System.Drawing.SystemColors.Window;
         resources.ApplyResources(this.pictureBox1, "pictureBox1");
         this.pictureBox1.Image = global::JaldeMex.LicenseManager.Utility.Properties.Resources.wheel;
         this.pictureBox1.Name = "pictureBox1";
         this.pictureBox1.TabStop = false;
         // 
         // layoutPanel
         // 
         resources.ApplyResources(this.layoutPanel, "layoutPanel");
         this.layoutPanel.Controls.Add(this.label1, 0, 2);
         this.layoutPanel.Controls.Add(this.pictureBox1, 0, 1);
         this.layoutPanel.Controls.Add(this.label2, 0, 0);
         this.layoutPanel.Name = "layoutPanel";
         // 
         // label1
         // 
         resources.ApplyResources(this.label1, "label1");
         this.label1.BackColor = System.Drawing.SystemColors.Window;
         this.label1.Name = "label1";
         // 
         // label2
         // 
         resources.ApplyResources(this.label2, "label2");
         this.label2.BackColor = System.Drawing.SystemColors.ControlLight;
         this.label2.Name = "label2";
         // 
         // Entertainer
         // 
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
         this.Controls.Add(this.layoutPanel);
         this.Name = "Entertainer";
         ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
         this.layoutPanel.ResumeLayout(false);
         this.layoutPanel.PerformLayout();
         this.ResumeLayout(false);

		}
		#endregion
	}
}
