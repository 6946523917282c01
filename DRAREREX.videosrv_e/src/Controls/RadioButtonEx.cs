/*
 * Radio button that paints its own round marker. OnPaint clears to BackColor, draws an 11-pixel
 * circle filled with PointBackColor and outlined with PointBorderColor, and adds a small
 * PointForeColor dot when checked. It then draws the text to the right. Setting a point color to
 * Color.Empty stores the current ForeColor or BackColor instead, taken at the moment of setting.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DRAREREX.videosrv_e.Controls
{
    public class RadioButtonEx : RadioButton
    {
        /// <summary>
        /// These start from the static Control defaults, not from this control's own colors.
        /// </summary>
        private Color _pointBorderColor = DefaultForeColor;
        private Color _pointBackColor = DefaultBackColor;
        private Color _pointForeColor = DefaultForeColor;

        public Color PointBorderColor
        {
            get { return _pointBorderColor; }
            set
            {
                if (_pointBorderColor != value)
                {
                    _pointBorderColor = (value == Color.Empty) ? ForeColor : value;
                    Invalidate();
                }
            }
        }

        public Color PointBackColor
        {
            get { return _pointBackColor; }
            set
            {
                if (_pointBackColor != value)
                {
                    _pointBackColor = (value == Color.Empty) ? BackColor : value;
                    Invalidate();
                }
            }
        }

        public Color PointForeColor
        {
            get { return _pointForeColor; }
            set
            {
                if (value != _pointForeColor)
                {
                    _pointForeColor = (value == Color.Empty) ? ForeColor : value;
                    Invalidate();
                }
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            pe.Graphics.Clear(BackColor);
            // The circle is centered vertically. A height of 17 puts its top at y 3, so it spans 3
            // to 14, and the 3-pixel dot at x 5, y Height/2 - 1 shares its center.
            using (var brush = new SolidBrush(PointBackColor))
                pe.Graphics.FillEllipse(brush, 1, Height / 2 - 5, 11, 11);
            using (var pen = new Pen(PointBorderColor, 1))
                pe.Graphics.DrawEllipse(pen, 1, Height / 2 - 5, 11, 11);
            if (Checked)
            {
                using (var pen = new Pen(PointForeColor, 1))
                    pe.Graphics.DrawEllipse(pen, 5, Height / 2 - 1, 3, 3);
                using (var brush = new SolidBrush(PointForeColor))
                    pe.Graphics.FillEllipse(brush, 5, Height / 2 - 1, 3, 3);
            }
            Size textSize = TextRenderer.MeasureText(Text, Font);
            // Text starts at x 14, just past the circle, and is centered on half the height.
            TextRenderer.DrawText(pe.Graphics, Text, Font, new Point(14, Height / 2 - textSize.Height / 2), ForeColor, TextFormatFlags.Default);
        }
    }
}
