using System.Drawing;
using System.Windows.Forms;

namespace PrivovanSoft
{
	/// <summary>
	/// A control that draws a horizontal line across its width, in its ForeColor.
	/// </summary>
	public class Line : Control
	{
		protected override void OnPaint(PaintEventArgs e)
		{
			using (Pen pen = new Pen(ForeColor))
			{
				e.Graphics.DrawLine(pen, 0, Height / 2, Width, Height / 2);
			}
			base.OnPaint(e);
		}
	}
}
