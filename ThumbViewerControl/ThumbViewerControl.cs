using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace ThumbViewerControl
{
	/// <summary>
	/// Scrollable grid of selectable image thumbnails.
	/// </summary>
	public class ThumbViewer : System.Windows.Forms.UserControl
	{
		private const int baseSize = 150;
		private const int padding = 2;

		private int thumbSize;
		private int cols;
		private int rows;
		private int gridSize;
		private int selectedIndex;
		private ArrayList images = new ArrayList();
		private Pen framePen;
		private Pen frameErasePen;
		
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ThumbViewer()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// enable double buffering
			this.SetStyle(ControlStyles.DoubleBuffer,true);
			this.SetStyle(ControlStyles.UserPaint,true);
			// Together with DoubleBuffer and UserPaint, this makes all painting go through
			// OnPaint.
			this.SetStyle(ControlStyles.AllPaintingInWmPaint,true);

			this.BackColor = SystemColors.Window;

			// The pen width equals padding, so the frame fits the padding inset.
			framePen = new Pen(SystemColors.Highlight,padding);
			thumbSize = 64;		// arbitrarily set default thumbnail size to 64
			selectedIndex = -1;
			updateRowsCols();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ThumbViewer
			// 
			this.Name = "ThumbViewer";
			this.Size = new System.Drawing.Size(427, 299);
			this.ResumeLayout(false);
		}
		#endregion

		/**********************************************************/
		/* PUBLIC PROPERTIES									  */
		/**********************************************************/
		
		public int SelectedIndex 
		{
			get 
			{
				return selectedIndex;
			}
		}
	
		/***********************************************************/
		/* ADDs A NEW THUMB TO THE QUEUE					       */
		/***********************************************************/
		public void Add(Image img)
		{
			// 1) RESIZE THE IMAGE	
			Bitmap smImg;
			// Scales the longer side to baseSize and keeps the aspect ratio. For example, 600x400
			// becomes 150x100. Integer division truncates the shorter side.
			if (img.Width > img.Height)
				smImg = new Bitmap(img, baseSize, (baseSize*img.Height)/img.Width);
			else
				smImg = new Bitmap(img, (baseSize*img.Width)/img.Height, baseSize);

			// 2) ADD THE IMAGE TO THE QUEU
			images.Add(smImg);	// add to arraylist

			// 3) UPDATE THE GRID DIMENSIONS AND DRAW THE NEW ITEM
			updateRowsCols();
			using(Graphics g = this.CreateGraphics())
				drawOne(g, images.Count-1, false);
		
			return;
		}
		
		/***********************************************************/
		/* THUMBGNAIL SIZE PAINT PROPERTY					       */
		/***********************************************************/
		public int ThumbnailSize 
		{
			get 
			{
				return thumbSize;
			}
			set 
			{
				thumbSize = value;
				// With no images, the grid is not recomputed until the next Add or resize.
				if (images.Count == 0)
					return;		// return if the count is zero. don't waste time
				// redraw all the thumbnails
				updateRowsCols();
				this.Invalidate();
			}
		}
		
		/***********************************************************/
		/* CLEARS THE THUMB IMAGE QUEUE					           */
		/***********************************************************/
		public void Clear()
		{
			// These bitmaps were created in Add, so disposing them here frees only the control's
			// own copies.
			foreach(Image img in images)
				img.Dispose();
			images.Clear();

			selectedIndex = -1;
			updateRowsCols();
			this.Invalidate();
			return;
		}

		/***********************************************************/
		/* SETS THE SELECTED INDEX						           */
		/***********************************************************/
		public void SetIndex(int index)
		{
			// This neither repaints nor checks bounds. The frame shows on the next full paint.
			selectedIndex = index;
			return;
		}

		/***********************************************************/
		/* PERFORMS THE IMAGE CENTERING                            */
		/***********************************************************/
		private void drawImageCenter(Graphics g, Image image, int x, int y, int w, int h)
		{
			// calculate the scale factor of the image
			float gx = (float)w / (float)image.Width;
			float gy = (float)h / (float)image.Height;
			// Using the smaller factor fits the whole image inside the box. For example, 150x100
			// in 60x60 gives s=0.4, which draws 60x40 offset 10 down.
			float s = Math.Min(gx, gy);

			gx = image.Width * s;
			gy = image.Height * s;
			g.DrawImage(image, x + (w - gx)/2, y + (h - gy)/2, gx, gy);
		}

		private void drawFrameRectangle(Graphics g, int x, int y, int w, int h, Boolean draw)
		{
			// get the erase pen
			frameErasePen = new Pen(this.BackColor,padding);
			// if the draw variable is set draw the frame, otherwise erase it
			Pen pen;
			pen = draw ? this.framePen : this.frameErasePen;
			g.DrawRectangle(pen, x+padding, y+padding, w-2*padding, h-2*padding);
			// free up the system resource used by the pen
			frameErasePen.Dispose();
			return;
		}
		/***********************************************************/
		/* DRAW ONE OBJECT INTO THE WINDOW FRAME THUMB				*/
		/***********************************************************/
		private void drawOne(Graphics g, int index, Boolean selected)
		{
			// index to row, col conversion
			int c = index % cols;
			int r = index / cols;
			
			// using centered algorithm	
			drawImageCenter(g, (Image) images[index], 
								c * gridSize + (gridSize-thumbSize)/2 + padding, 
								r * gridSize + (gridSize-thumbSize)/2 + padding + this.AutoScrollPosition.Y, 
								thumbSize-2*padding, thumbSize-2*padding);

			// draw the frame for the target if it is selected
			if (selected)
				drawFrame(g, index, true);
			return;
		}

		/***********************************************************/
		/* DRAW THE FRAME FOR THE INDEX SPECIFIED				   */
		/***********************************************************/
		private void drawFrame(Graphics g, int index, Boolean draw)
		{
			// row column conversion
			int c = index % cols;
			int r = index / cols;
			// draw the target frame to show the user what is selected
			drawFrameRectangle(g, c * gridSize, 
								r * gridSize + this.AutoScrollPosition.Y, 
								gridSize, gridSize, draw);
			return;
		}

		/***********************************************************/
		/* UPDATES THE ROW AND COL DIMENSIONS					   */
		/***********************************************************/
		private void updateRowsCols()
		{
			// verify that it is time to perform an update
			Size sz = this.ClientSize;
			if (sz.Width <= 0)
				return;		// return if we know that the width is zero

			// compute the column count
			cols = this.ClientSize.Width / (thumbSize + 2 * padding);
			if (cols == 0)
				cols = 1;
			// compute the grid dimensions
			gridSize = this.ClientSize.Width / cols; // width dimension
			rows = images.Count / cols;
			if (images.Count % cols > 0)
				rows ++;
			// This can permanently lower thumbSize when the control is narrow. Widening it again
			// does not restore the old value.
			if (thumbSize > gridSize-2*padding)
				thumbSize = gridSize-2*padding;
			// set the autoscroll dimensions if applicable
			this.AutoScrollMinSize = new Size(0,rows*gridSize);
			return;
		}

		/***********************************************************/
		/* ON PAINT EVENT HANDLER				      			   */
		/***********************************************************/
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
			int rowLow, rowHigh;
			System.Drawing.Point pos = this.AutoScrollPosition; // position is offset (negative)
			// AutoScrollPosition.Y is negative, so negating it gives the content offset. For
			// example, with a scroll of 100, a clip of 0..299 and gridSize 71, rows 1 through 6
			// are painted.
			rowLow = (-pos.Y+e.ClipRectangle.Y) / gridSize;
			// The +1 covers a partially visible bottom row. The loop bound clamps to images.Count.
			rowHigh = (-this.AutoScrollPosition.Y+e.ClipRectangle.Y+e.ClipRectangle.Height) / gridSize+1;
			int maxindex = rowHigh * cols;

			for (int i=rowLow*cols; i<Math.Min(maxindex, images.Count); i++) 
			{
				drawOne(e.Graphics, i, i==selectedIndex);
			}
		}

		/***********************************************************/
		/* ON RESIZE EVENT HANDLER							       */
		/***********************************************************/
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			updateRowsCols();
			this.Invalidate();
			return;
		}

		/***********************************************************/
		/* ON MOUSE DOWN EVENT HANDLER				       		   */
		/***********************************************************/
		protected override void OnMouseDown(MouseEventArgs e)
		{
			int col = e.X / gridSize;	// get the column of the click
			int row = (e.Y - this.AutoScrollPosition.Y) / gridSize;	// get the row of the click
			int index = row*cols + col;
			// Clicks past the last thumbnail return here, before base.OnMouseDown, so no MouseDown
			// event is raised for them.
			if (index > images.Count-1)
				return;		// out of bounds click. this messes up the repainting
			if (index != selectedIndex) 
			{
				// valid new pressed region
				using(Graphics g = this.CreateGraphics())
				{
					if (selectedIndex != -1)
					{
						// paint away the frame on the old previous one
						drawFrame(g, selectedIndex, false);
						drawOne(g, selectedIndex, false);
					}

					selectedIndex = index;
					// paint a new frame
					drawOne(g, selectedIndex, true);
				}
			}

			// fire the mouse down event.
			base.OnMouseDown(e);
			return;
		}
	}
}
