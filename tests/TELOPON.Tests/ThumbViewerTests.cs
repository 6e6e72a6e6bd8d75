/*
 * Hosts a 300x200 ThumbViewer in a shown 400x300 form. Each test adds bitmaps that alternate
 * between 120x60 and 48x96, then reads the private images, cols, rows and gridSize fields by
 * reflection. Clicks go straight to OnMouseDown to test hit-testing against the 75-pixel grid.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ThumbViewerControl;
using Xunit;

public class ThumbViewerTests : IDisposable
{
    private readonly Form form = new Form();
    private readonly ThumbViewer viewer = new ThumbViewer();

    public ThumbViewerTests()
    {
        form.ClientSize = new Size(400, 300);
        viewer.Size = new Size(300, 200);
        form.Controls.Add(viewer);
        form.Show();
    }

    public void Dispose()
    {
        form.Dispose();
    }

    private int Get(string name)
    {
        // Throws if the field is missing or does not hold an int.
        return (int)typeof(ThumbViewer).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewer);
    }

    private void AddImages(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Even indexes add a landscape bitmap and odd indexes a portrait one, so the scaling
            // of both orientations is checked.
            viewer.Add(new Bitmap(i % 2 == 0 ? 120 : 48, i % 2 == 0 ? 60 : 96));
        }
    }

    private void Click(int x, int y)
    {
        typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(viewer, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
    }

    [Fact]
    public void AddLaysOutAGridThatScrollsWhenTaller()
    {
        AddImages(5);
        var images = (ArrayList)typeof(ThumbViewer).GetField("images", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewer);
        // Each image is expected to be stored scaled so its long side is 150: 120x60 becomes
        // 150x75 and 48x96 becomes 75x150.
        Assert.Equal(new Size(150, 75), ((Image)images[0]).Size);
        Assert.Equal(new Size(75, 150), ((Image)images[1]).Size);

        // 300 / (64 + 2 * 2) = 4 columns of 75
        Assert.Equal(4, Get("cols"));
        // Five images in 4 columns need 2 rows of 75, so the content is 150 high. That fits the
        // 200-pixel height, and no scroll bar appears.
        Assert.Equal(2, Get("rows"));
        Assert.Equal(new Size(0, 150), viewer.AutoScrollMinSize);
        Assert.False(viewer.VerticalScroll.Visible);

        AddImages(6);
        // Eleven images need ceil(11 / 4) = 3 rows, so the content is 225 high, taller than 200,
        // and the vertical scroll bar appears.
        Assert.Equal(3, Get("rows"));
        Assert.Equal(new Size(0, 225), viewer.AutoScrollMinSize);
        Assert.True(viewer.VerticalScroll.Visible);
    }

    [Fact]
    public void ThumbnailSizeIsAtMostTheGridCell()
    {
        AddImages(3);
        // An oversized value is clamped to one grid cell minus the 2-pixel margin on each side,
        // leaving a single column.
        viewer.ThumbnailSize = 500;
        Assert.Equal(1, Get("cols"));
        Assert.Equal(Get("gridSize") - 4, viewer.ThumbnailSize);

        viewer.ThumbnailSize = 32;
        Assert.Equal(32, viewer.ThumbnailSize);
        // A size of 32 fits, and each cell becomes 32 + 4 = 36 wide, so cols equals the client
        // width divided by 36.
        Assert.Equal(viewer.ClientSize.Width / 36, Get("cols"));
    }

    [Fact]
    public void ClickSelectsTheThumbnailUnderThePointer()
    {
        AddImages(5);
        // The point (105, 30) falls in column 1, row 0, which is index 1. The point (255, 105)
        // maps to row 1, column 3, index 7, past the five images, so the selection stays 1. The
        // point (30, 105) is index 4.
        Click(75 + 30, 30);
        Assert.Equal(1, viewer.SelectedIndex);
        Click(75 * 3 + 30, 75 + 30);
        Assert.Equal(1, viewer.SelectedIndex);
        Click(30, 75 + 30);
        Assert.Equal(4, viewer.SelectedIndex);

        viewer.SetIndex(2);
        Assert.Equal(2, viewer.SelectedIndex);
    }

    [Fact]
    public void ClearRemovesAllThumbnails()
    {
        AddImages(5);
        Click(30, 30);
        // Clear is expected to reset the selection to -1, rows to 0 and the scroll size to 0. A
        // later click then selects nothing.
        viewer.Clear();
        Assert.Equal(-1, viewer.SelectedIndex);
        Assert.Equal(0, Get("rows"));
        Assert.Equal(new Size(0, 0), viewer.AutoScrollMinSize);
        Click(30, 30);
        Assert.Equal(-1, viewer.SelectedIndex);
    }
}
