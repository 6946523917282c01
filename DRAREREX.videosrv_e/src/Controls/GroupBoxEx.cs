/*
 * Group box drawn as a single polyline frame with a gap where the caption sits. OnPaint measures
 * the caption, places it near the top left, draws the frame around that gap and then draws the
 * caption. BorderColor and BorderThickness repaint only when changed. The thickness sets both the
 * pen width and how far every frame line is inset.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DRAREREX.videosrv_e.Controls
{
    public class GroupBoxEx : GroupBox
    {
        private const int HEADER_INTERVAL = 5;
        private const int BORDER_THINKNESS = 1;
        private const int MIN_PADDING = 1;
        private const int MIN_TOP_PADDING = 10;

        private Color _borderColor = SystemColors.ControlLight;
        private int _borderThickness = BORDER_THINKNESS;
        public Color BorderColor
        { 
            get { return _borderColor; }
            set { 
                if (_borderColor != value)
                {
                    _borderColor = value;
                    Invalidate();
                }
            }
        }
        
        public int BorderThickness
        {
            get { return _borderThickness; }
            set
            {
                if (_borderThickness != value)
                {
                    _borderThickness = value;
                    Invalidate();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            Size headerTextSize = TextRenderer.MeasureText(Text, Font);

            // The caption is centered vertically on the top line. With thickness 1 and text height
            // 13, integer division gives y = 10 + 0 - 6 = 4, while the top line sits at y 11.
            var headerLocation = new Point(
                    11,
                    MIN_TOP_PADDING + BorderThickness / 2 - headerTextSize.Height / 2
                );

            // The polyline runs left along the top, down the left side, across the bottom, up the
            // right side, then back along the top to stop one interval after the caption.
            var boundedLines = new [] { 
                new Point(headerLocation.X - HEADER_INTERVAL, MIN_TOP_PADDING + BorderThickness),
                new Point(MIN_PADDING + BorderThickness, MIN_TOP_PADDING + BorderThickness),
                new Point(MIN_PADDING + BorderThickness, Height - MIN_PADDING - BorderThickness),
                new Point(Width - MIN_PADDING - BorderThickness, Height - MIN_PADDING - BorderThickness),
                new Point(Width - MIN_PADDING - BorderThickness, MIN_TOP_PADDING + BorderThickness),
                new Point(headerLocation.X + headerTextSize.Width + HEADER_INTERVAL, MIN_TOP_PADDING + BorderThickness)
            };

            using (var pen = new Pen(BorderColor, BorderThickness))
                pe.Graphics.DrawLines(pen, boundedLines);

            // The caption bounds equal its measured size, so it fills the frame gap, which runs
            // from x 6 to the caption width plus 16.
            var headerTextBounds = new Rectangle(
                headerLocation.X,
                headerLocation.Y,
                headerTextSize.Width,
                headerTextSize.Height
                );
        
            TextRenderer.DrawText(pe.Graphics, Text, Font, headerTextBounds, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
