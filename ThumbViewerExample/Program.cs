using System;
using System.Drawing;
using System.Windows.Forms;
using ThumbViewerControl;

namespace ThumbViewerExample
{
	/// <summary>
	/// Example: shows the image files named on the command line in a ThumbViewer.
	/// </summary>
	public class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Form form = new Form();
			form.Text = "ThumbViewer";
			form.ClientSize = new Size(427, 299);

			ThumbViewer viewer = new ThumbViewer();
			viewer.Dock = DockStyle.Fill;
			form.Controls.Add(viewer);

			// Image.FromFile throws on a missing or unreadable file, so one bad argument ends the
			// program before the form opens.
			foreach (string file in args)
				viewer.Add(Image.FromFile(file));

			Application.Run(form);
		}
	}
}
