/*
 * Combo box that draws its own closed face and its list items. The constructor turns on user
 * painting, double buffering and fixed-height owner drawing. As a result, OnPaint renders the
 * closed box and ComboBoxEx_DrawItem renders each list entry. Each color property repaints only
 * when its value actually changes. The closed face shows a flat border, the text, and a colored
 * button with a small down arrow built from short lines. The border changes color while the
 * control has focus. When disabled, the text and the button use TextDisabledColor.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DRAREREX.videosrv_e.Controls
{
    public class ComboBoxEx : ComboBox
    {
        private Color _borderColor = Color.White;
        private Color _textDisabledColor = Color.Black;
        
        private Color _buttonColor = Color.Gray;
        private Color _borderSelectedColor = Color.White;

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

        public Color TextDisabledColor
        {
            get { return _textDisabledColor; }
            set { 
                if (_textDisabledColor != value)
                {
                    _textDisabledColor = value;
                    Invalidate();
                }
            }
        }

        public Color ButtonColor
        {
            get { return _buttonColor; }
            set { 
                if (_buttonColor != value)
                {
                    _buttonColor = value;
                    Invalidate();
                }
            }
        }

        public Color BorderSelectedColor
        {
            get { return _borderSelectedColor; }
            set { 
                if (_borderSelectedColor != value)
                {
                    _borderSelectedColor = value;
                    Invalidate();
                }
            }
        }

        public ComboBoxEx()
        {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            
            DrawMode = DrawMode.OwnerDrawFixed;
            DrawItem += ComboBoxEx_DrawItem;
        }

        private void ComboBoxEx_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index -1 comes when there is no item to draw, and Items[-1] would throw.
            if (e.Index < 0)
                return;

            // Focused, selected or hot items get the system highlight background. All other items
            // are filled with the control's BackColor.
            if ((e.State & DrawItemState.Focus) == DrawItemState.Focus ||
                (e.State & DrawItemState.Selected) == DrawItemState.Selected ||
                (e.State & DrawItemState.HotLight) == DrawItemState.HotLight)
            {
                e.DrawBackground();
            }
            else
            {
                using (Brush brush = new SolidBrush(BackColor))
                    e.Graphics.FillRectangle(brush, e.Bounds);
            }

            // Item text always uses ForeColor, even on the highlight background.
            using (Brush brush = new SolidBrush(ForeColor))
                e.Graphics.DrawString(Items[e.Index].ToString(), Font, brush, new RectangleF(e.Bounds.X, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height));

            // While the list is open, each item draw asks for a repaint of the control.
            if (DroppedDown) Invalidate();
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // The border color follows focus. The same pen also draws the button frame and the
            // arrow, and is disposed at the end.
            Pen borderPen = Focused ? 
                new Pen(BorderSelectedColor, 1) : 
                new Pen(BorderColor, 1);
            
            using (Brush brush = new SolidBrush(BackColor))
                pe.Graphics.FillRectangle(brush, 0, 0, 
                    ClientRectangle.Width, ClientRectangle.Height);
            
            pe.Graphics.DrawRectangle(borderPen, ClientRectangle.X, ClientRectangle.Y, 
                ClientRectangle.Width - 1, ClientRectangle.Height - 1);
            
            // Text starts at a fixed offset of 3 pixels from the top left.
            using (Brush brush = new SolidBrush(Enabled ? ForeColor : TextDisabledColor))
                pe.Graphics.DrawString(Text, Font, brush, 3, 3);
           
            // The button is a 15 by 18 block whose left edge sits 17 pixels in from the right
            // edge, so it is at x 83 on a box 100 pixels wide. Its frame is one pixel smaller in
            // each direction.
            using (Brush brush = new SolidBrush(Enabled ? ButtonColor : TextDisabledColor))
                pe.Graphics.FillRectangle(brush, ClientRectangle.Width - 17, 2, 15, 18);
            
            pe.Graphics.DrawRectangle(borderPen, ClientRectangle.Width - 17, 2, 14, 17);

            if (Enabled)
            {
                // The arrow shrinks row by row: 7, 5 and 3 pixels wide at y 9, 10 and 11, centered
                // on Width - 10. A last one-pixel stroke reaches down to y 12 for the tip.
                pe.Graphics.DrawLine(borderPen, 
                    new Point(ClientRectangle.Width - 13, 9), new Point(ClientRectangle.Width - 7, 9));
                pe.Graphics.DrawLine(borderPen, 
                    new Point(ClientRectangle.Width - 12, 10), new Point(ClientRectangle.Width - 8, 10));
                pe.Graphics.DrawLine(borderPen, 
                    new Point(ClientRectangle.Width - 11, 11), new Point(ClientRectangle.Width - 9, 11));
                pe.Graphics.DrawLine(borderPen, 
                    new Point(ClientRectangle.Width - 10, 12), new Point(ClientRectangle.Width - 10, 11));
            }
            borderPen.Dispose();
        }
    }
}
