/*
 * Tab control that paints over the base drawing. OnPaint lets the base class paint, then
 * DrawControl fills the whole client area with BackgroundColor, frames the page area and calls
 * DrawTab for each tab in order. DrawTab draws a tab as a polygon with 3-pixel cut corners, filled
 * with the page's own back color. For the selected tab, it paints over the edge it shares with the
 * page so the two look joined. Color properties repaint only when their value changes.
 */
using System.Drawing;
using System.Windows.Forms;

namespace  DRAREREX.videosrv_e.Controls
{
    public class TabControlEx : TabControl
    {
        private Color _backgroundColor = Color.White;
        private Color _foregroundColor = Color.Black;
        private Color _selectedColor = Color.Blue;
        private Color _borderColor = Color.Black;

        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set { 
                if (_backgroundColor != value)
                {
                    _backgroundColor = value;
                    Invalidate();
                }
            }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set 
            { 
                if (_borderColor != value)
                {
                    _borderColor = value;
                    Invalidate();
                }
            }
        }

        public Color ForegroundColor
        {
            get { return _foregroundColor; }
            set { 
                if (_foregroundColor != value)
                {
                    _foregroundColor = value;
                    Invalidate();
                }
            }
        }

        public Color SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                if (_selectedColor != value)
                {
                    _selectedColor = value;
                    Invalidate();
                }
            }
        }

        public TabControlEx()
        {
            // User painting sends all drawing through OnPaint. Double buffering keeps the full
            // repaint from flickering.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // The base paint runs first and is then fully covered by the fill in DrawControl.
            base.OnPaint(pe);

            DrawControl(pe.Graphics);
        }

        internal void DrawControl(Graphics g)
        {
            // A hidden control skips all drawing.
            if (!Visible)
                return;

            Rectangle tabControlRectangle = ClientRectangle;
            Rectangle tabRectangle = DisplayRectangle;

            using (Brush backgroundBrush = new SolidBrush(BackgroundColor))
                g.FillRectangle(backgroundBrush, tabControlRectangle);

            int borderWidth = SystemInformation.Border3DSize.Width;
            // DisplayRectangle is the page area. Inflating it by the 3D border width, for example
            // 2 pixels a side, puts the frame just outside the page content.
            tabRectangle.Inflate(borderWidth, borderWidth);

            using (var borderPen = new Pen(BorderColor))
                g.DrawRectangle(borderPen, tabRectangle);

            // Tabs are drawn after the frame, so the selected tab's edge lines can cover it.
            for (int index = 0; index < TabCount; index++)
            {
                DrawTab(g, TabPages[index], index);
            }
        }

        internal void DrawTab(Graphics g, TabPage tabPage, int nIndex)
        {
            Rectangle tabBounds = GetTabRect(nIndex);
            // The same bounds as a float rectangle give the area for centered text.
            RectangleF tabTextArea = GetTabRect(nIndex);

            bool isSelected = (SelectedIndex == nIndex);

            var pts = new Point[7];
            // Top tabs get cut top corners. Every other alignment, including Left and Right, uses
            // the shape with cut bottom corners. The seventh point repeats the first to close the
            // outline.
            if (Alignment == TabAlignment.Top)
            {
                pts[0] = new Point(tabBounds.Left, tabBounds.Bottom);
                pts[1] = new Point(tabBounds.Left, tabBounds.Top + 3);
                pts[2] = new Point(tabBounds.Left + 3, tabBounds.Top);
                pts[3] = new Point(tabBounds.Right - 3, tabBounds.Top);
                pts[4] = new Point(tabBounds.Right, tabBounds.Top + 3);
                pts[5] = new Point(tabBounds.Right, tabBounds.Bottom);
                pts[6] = new Point(tabBounds.Left, tabBounds.Bottom);
            }
            else
            {
                pts[0] = new Point(tabBounds.Left, tabBounds.Top);
                pts[1] = new Point(tabBounds.Right, tabBounds.Top);
                pts[2] = new Point(tabBounds.Right, tabBounds.Bottom - 3);
                pts[3] = new Point(tabBounds.Right - 3, tabBounds.Bottom);
                pts[4] = new Point(tabBounds.Left + 3, tabBounds.Bottom);
                pts[5] = new Point(tabBounds.Left, tabBounds.Bottom - 3);
                pts[6] = new Point(tabBounds.Left, tabBounds.Top);
            }

            using (var tabBackgroundBrush = new SolidBrush(tabPage.BackColor))
                g.FillPolygon(tabBackgroundBrush, pts);

            using (var borderPen = new Pen(BorderColor))
                g.DrawPolygon(borderPen, pts);

            // The selected tab joins its page by drawing the page color over the shared edge, with
            // two lines for Top and three for Bottom. Left and Right alignments get none.
            if (isSelected)
            {
                using (var p = new Pen(tabPage.BackColor))
                {
                    switch (Alignment)
                    {
                        case TabAlignment.Top:
                            g.DrawLine(p, tabBounds.Left + 1, tabBounds.Bottom, tabBounds.Right - 1, tabBounds.Bottom);
                            g.DrawLine(p, tabBounds.Left + 1, tabBounds.Bottom + 1, tabBounds.Right - 1, tabBounds.Bottom + 1);
                            break;
                        case TabAlignment.Bottom:
                            g.DrawLine(p, tabBounds.Left + 1, tabBounds.Top, tabBounds.Right - 1, tabBounds.Top);
                            g.DrawLine(p, tabBounds.Left + 1, tabBounds.Top - 1, tabBounds.Right - 1, tabBounds.Top - 1);
                            g.DrawLine(p, tabBounds.Left + 1, tabBounds.Top - 2, tabBounds.Right - 1, tabBounds.Top - 2);
                            break;
                    }
                }
            }

            // Text is centered both ways in the tab bounds. The selected tab uses SelectedColor,
            // and the others use ForegroundColor.
            using (var format = new StringFormat
            {
                Alignment = StringAlignment.Center, 
                LineAlignment = StringAlignment.Center
            })
            using (Brush foregroundBrush = new SolidBrush(isSelected ? SelectedColor : ForegroundColor))
                g.DrawString(tabPage.Text, Font, foregroundBrush, tabTextArea, format);
        }
    }
}
