/*
 * Text display built on a text box that is disabled at construction and drawn entirely by its own
 * OnPaint: a BackColor fill, a one-pixel BorderColor frame, then the text in ForeColor. Multiline
 * text wraps inside an inset rectangle. Single-line text is drawn at a small fixed offset that
 * depends on LeftAlign. Of its own properties, only a BorderColor change asks for a repaint.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DRAREREX.videosrv_e.Controls
{
    public class TextBoxDisabled : TextBox
    {
        public bool LeftAlign { get; set; }
        
        private Color _borderColor = Color.White;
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

        public TextBoxDisabled()
        {
            SetStyle(ControlStyles.UserPaint, true);
            // The control starts disabled, and its text comes only from OnPaint.
            Enabled = false;
            LeftAlign = false;
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            using (var brush = new SolidBrush(BackColor))
                pe.Graphics.FillRectangle(brush, 0, 0, ClientRectangle.Width, ClientRectangle.Height);

            using (var pen = new Pen(BorderColor, 1))
                pe.Graphics.DrawRectangle(pen, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1);

            // Multiline text wraps inside the client area inset 3 pixels on every side. A 100 by
            // 40 box gives a 94 by 34 area starting at 3,3.
            if (Multiline)
            {
                var r = new RectangleF(
                    ClientRectangle.X + 3,
                    ClientRectangle.Y + 3,
                    ClientRectangle.Width - 6,
                    ClientRectangle.Height - 6
                    );
                using (var brush = new SolidBrush(ForeColor))
                    pe.Graphics.DrawString(Text, Font, brush, r);
            }
            else
            {
                // Single-line text is drawn from 3,3, or from 0,2 when LeftAlign is set.
                using (var brush = new SolidBrush(ForeColor))
                    pe.Graphics.DrawString(Text, Font, brush, LeftAlign ? 0 : 3, LeftAlign ? 2 : 3);
            }
        }
    }
}
