using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using cyvera;

using PrivovanSoft.RtfToHtml;
using RectangleF=System.Drawing.RectangleF;


namespace WinProgramDemoPrivovanSoft
{
    /// <summary>
    /// Demo window that hosts a single Line control. Its paint handler works out the page-unit size
    /// of the area being repainted.
    /// </summary>
    public class JustForm : System.Windows.Forms.Form
	{
		private PrivovanSoft.Line line1;
		private System.ComponentModel.IContainer components;

		public JustForm()
		{
			
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.line1 = new PrivovanSoft.Line();
			this.SuspendLayout();
			// 
			// line1
			// 
			this.line1.ForeColor = System.Drawing.Color.Transparent;
			this.line1.Location = new System.Drawing.Point(56, 472);
			this.line1.Name = "line1";
			this.line1.Size = new System.Drawing.Size(800, 8);
			this.line1.TabIndex = 0;
			this.line1.Text = "line1";
			// 
			// JustForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Controls.Add(this.line1);
			this.Name = "JustForm";
			this.ResumeLayout(false);

		}
		#endregion

		[STAThread]
		static void Main() 
		{


			// Pins the thread culture to en-US so number and date formatting do not depend on the
			// machine's regional settings.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo( "en-us" );
			// Main is marked STAThread because Windows Forms needs a single-threaded apartment.
			Application.Run(new JustForm());
		}

		protected override void OnPaint(PaintEventArgs e)
		{	
			//The clip rectangle specifies the printable region of the drawing area in device coordinates.
			RectangleF clip = e.Graphics.ClipBounds;

			GraphicsUnit pageUnit=GraphicsUnit.Document;
			RectangleF pageClip = e.Graphics.ClipBounds;
			SizeF clientSize=new SizeF(pageClip.Width,pageClip.Height);
			// The result is computed in document units (1/300 inch), but it is not used in this
			// handler.
			SizeF pageSize = ClientToPage(clientSize,e.Graphics,pageUnit);
		}

		/// <summary>
		/// Scales a device-space size by pixels per millimetre, then maps it from device space to
		/// page space. Example: HORZRES 1920 and HORZSIZE 508 mm give 1920/5080, a factor of about
		/// 0.378.
		/// </summary>
		private SizeF ClientToPage(SizeF size,Graphics g,GraphicsUnit pageUnit)
		{
			int horzRes=GetDeviceCaps(g.GetHdc(),8); // HORZRES = 8
			// Every GetHdc must be matched by ReleaseHdc before the Graphics is used again, so
			// each query takes and releases its own handle.
			g.ReleaseHdc();
			float horzSize=GetDeviceCaps(g.GetHdc(),4); // HORZSIZE = 4
			g.ReleaseHdc();
			// horzRes is an int while horzSize is a float, so the division is done in floating
			// point and does not truncate to zero.
			float factor =horzRes/(horzSize*10); // convert mm to pixels
			PointF[] points = new PointF[] 
			{new PointF(size.Width*factor,size.Height*factor)};
			g.PageUnit = pageUnit;
			g.TransformPoints(CoordinateSpace.Page,CoordinateSpace.Device, points);
			return new SizeF(points[0].X,points[0].Y);
		}

		[System.Runtime.InteropServices.DllImport("gdi32.dll")]
		public static extern int GetDeviceCaps(
			IntPtr hdc, // handle to DC
			int nIndex // index of capability
			);
	}


}
