/*
 * Wraps a TextBox in a Panel so the panel can draw its own one-pixel border around it, in one
 * colour normally and another while the inner box has focus. The panel's one-pixel padding leaves
 * a ring around the docked container, and OnPaint draws the rectangle into that ring using the
 * colour chosen from textBox.Focused. Focus changes and resizes of the inner box call Invalidate
 * so the border follows them. Text, MaxLength and TextBoxWidth read and write the inner box
 * directly, and IsDigit makes the KeyPress handler drop non-digit keys.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;

namespace DRAREREX.videosrv_e.Controls
{
    /// <summary>
    /// Поле ввода с настраиваемым цветом рамки
    /// </summary>
    public class TextBoxEx : System.Windows.Forms.Panel
    {
        #region Поля

        /// <summary>
        /// Цвет границы
        /// </summary>
        private Color _borderColor = Color.Gray;

        /// <summary>
        /// Цвет фокусированной границы
        /// </summary>
        private Color _borderSelectedColor = Color.Blue;

        #endregion

        #region Свойства

        /// <summary>
        /// Цвет границ
        /// </summary>
        public Color BorderColor
        {
            get
            {
                return _borderColor;
            }
            set
            {
                // Repaints only when the colour really changes; assigning the same colour causes
                // no Invalidate.
                if (_borderColor != value)
                {
                    _borderColor = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Цвет фокусированной границы
        /// </summary>
        public Color BorderSelectedColor
        {
            get
            {
                return _borderSelectedColor;
            }
            set
            {
                if (_borderSelectedColor != value)
                {
                    _borderSelectedColor = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Только ввод цыфр
        /// </summary>
        public bool IsDigit { get; set; }

        /// <summary>
        /// Текст контрола
        /// </summary>
        public override string Text
        {
            get
            {
                // The Panel's own Text is bypassed; the value lives only in the inner TextBox, so
                // reads return what the user typed.
                return textBox.Text;
            }

            set
            {
                textBox.Text = value;
            }
        }

        /// <summary>
        /// Максимальная длинна символов, которые можно ввести
        /// </summary>
        public int MaxLength
        {
            get
            {
                return textBox.MaxLength;
            }

            set
            {
                textBox.MaxLength = value;
            }
        }

        /// <summary>
        /// Ширина инпута
        /// </summary>
        public int TextBoxWidth
        {
            get
            {
                return textBox.Width;
            }

            set
            {
                // Sets only the inner box width; the panel keeps its own size.
                textBox.Width = value;
            }
        }

        #endregion

        #region Конструкторы

        public TextBoxEx()
        {
            textBox = new TextBox();
            textBox.BorderStyle = BorderStyle.FixedSingle;
            // Placed at -1,-1 so the box's own top and left border pixels fall outside the
            // container and are clipped.
            textBox.Location = new Point(-1, -1);
            // Anchored on all sides, so the box follows the container, which fills the panel.
            textBox.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;

            Control pnlContainer = new ContainerControl();
            pnlContainer.Dock = DockStyle.Fill;
            pnlContainer.Padding = new Padding(-1);
            pnlContainer.Controls.Add(textBox);

            this.Controls.Add(pnlContainer);
            this.DoubleBuffered = true;
            // The one-pixel padding keeps the container off the panel edge, leaving the ring where
            // OnPaint draws.
            this.Padding = new Padding(1, 1, 1, 1);
            this.Size = textBox.Size;

            // Enter and Leave change textBox.Focused, which OnPaint reads, so both must repaint;
            // Resize keeps the frame matching the new size.
            textBox.Enter += textBox_Refresh;
            textBox.Leave += textBox_Refresh;
            textBox.Resize += textBox_Refresh;
            textBox.KeyPress += this.textBox_KeyPress;
        }

        #endregion

        #region Рисунки

        /// <summary>
        /// Перерисовка контрола
        /// </summary>
        private void textBox_Refresh(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// Управление вводом символов
        /// </summary>
        private void textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // With IsDigit set, a key that is neither a control character nor a digit is marked
            // handled and never reaches the box; Backspace passes as a control character, while
            // 'a' is dropped.
            if (IsDigit && (!(Char.IsControl(e.KeyChar)) && !(Char.IsDigit(e.KeyChar))))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Отрисовка
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            using (Pen pen = new Pen(textBox.Focused ? BorderSelectedColor : BorderColor))
            {
                // Width and height minus one keep the right and bottom edges inside the client
                // area: a 100x20 panel gets a frame from 0,0 to 99,19.
                e.Graphics.DrawRectangle(pen, new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1));
            }
            base.OnPaint(e);
        }

        #endregion

        #region Элементы

        /// <summary>
        /// Базовый инпут
        /// </summary>
        public TextBox textBox;

        #endregion
    }
}
