/*
 * Shows a modal message window with an icon, a text that sets the window size, and either OK alone
 * or OK and Cancel. Callers go through Instance. Each Show method or MessageQuery lays the
 * controls out for the text and shows the dialog. It then disposes the window and clears the
 * shared instance, so the next use of Instance builds a new form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAREREX.videosrv_e;
using DRAREREX.videosrv_e.Properties;

namespace DRAREREX.VideosrvLibrary
{
    /// <summary>
    /// Окно сообщений (аналог MsgDlg из ARMSelector для Windows Forms): картинка, текст, кнопки OK/Отмена
    /// </summary>
    public class MsgDlgForm : ColorStyledForm
    {
        private const int MIN_WIDTH = 350;
        /// <summary>
        /// This is a percentage. The label's width is capped at that share of the primary monitor
        /// minus 80 pixels, so long lines wrap instead of widening the window; on a 1920-pixel
        /// monitor the cap is 1920 × 70 / 100 − 80 = 1264.
        /// </summary>
        private const int MAX_WIDTH = 70; // процент ширины основного монитора
        private const int AREA_BETWEEN_BUTTONS = 64;

        private static MsgDlgForm _instance;
        private readonly PictureBox _image = new PictureBox { Location = new Point(12, 12), Size = new Size(32, 32), SizeMode = PictureBoxSizeMode.Zoom };
        private readonly Label _text = new Label { Location = new Point(60, 12), AutoSize = true };
        private readonly Button _btnOk = new Button { Text = "OK", Size = new Size(75, 23), DialogResult = DialogResult.OK };
        private readonly Button _btnCancel = new Button { Size = new Size(75, 23), DialogResult = DialogResult.Cancel };

        /// <summary>
        /// Окно создаётся заново после каждого показа
        /// </summary>
        public static MsgDlgForm Instance
        {
            // The form is created lazily. showMsg sets the field back to null after disposing, so
            // Instance makes a new form on the next call.
            get { return _instance ?? (_instance = new MsgDlgForm()); }
        }

        public MsgDlgForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            AcceptButton = _btnOk;
            CancelButton = _btnCancel;
            _btnCancel.Text = Resources.UI_BTN_CANCEL;
            // A MaximumSize height of 0 leaves the height unlimited. Only the width is capped, so
            // the auto-sized label grows downwards as it wraps.
            _text.MaximumSize = new Size(SystemInformation.PrimaryMonitorSize.Width * MAX_WIDTH / 100 - 80, 0);
            Controls.AddRange(new Control[] { _image, _text, _btnOk, _btnCancel });
            _btnOk.MouseHover += btnColor_MouseHover;
            _btnOk.MouseLeave += btnColor_MouseLeave;
            _btnCancel.MouseHover += btnColor_MouseHover;
            _btnCancel.MouseLeave += btnColor_MouseLeave;
        }

        private bool showMsg(string title, string msg, Image image, bool fOneBtn = true)
        {
            Text = title;
            _image.Image = image;
            _text.Text = msg;
            // An empty proposed size asks for the label's natural size, still limited by its
            // MaximumSize width.
            var textSize = _text.GetPreferredSize(Size.Empty);
            // Example: a text measuring 200 × 40 gives a width of max(350, 60 + 200 + 20 = 280) =
            // 350 and a height of 12 + max(40, 32) + 60 = 112.
            ClientSize = new Size(Math.Max(MIN_WIDTH, _text.Left + textSize.Width + 20), _text.Top + Math.Max(textSize.Height, _image.Height) + 60);
            _btnCancel.Visible = !fOneBtn;
            // With the 350 × 112 client area, a single OK sits at x = (350 − 75) / 2 = 137. With
            // two buttons, OK sits at (350 − 75 − 75 − 64) / 2 = 68 and Cancel at 68 + 75 + 64 =
            // 207. Both sit at y = 112 − 23 − 15 = 74.
            _btnOk.Location = new Point(fOneBtn ? (ClientSize.Width - _btnOk.Width) / 2
                : (ClientSize.Width - _btnOk.Width - _btnCancel.Width - AREA_BETWEEN_BUTTONS) / 2, ClientSize.Height - _btnOk.Height - 15);
            _btnCancel.Location = new Point(_btnOk.Right + AREA_BETWEEN_BUTTONS, _btnOk.Top);
            // Только OK даёт true; Отмена, Escape и закрытие окна - false
            var bResult = ShowDialog() == DialogResult.OK;
            // Closing a form shown with ShowDialog only hides it, so the form is disposed here and
            // the field cleared to release it.
            Dispose();
            _instance = null;
            return bResult;
        }

        /// <summary>
        /// With one button the dialog result does not matter, so it is discarded.
        /// </summary>
        public void ShowError(string msg)
        {
            showMsg(Resources.UI_MES_ERROR_CAPTION, msg, Resources.Error);
        }

        public void ShowWarning(string msg)
        {
            showMsg(Resources.UI_MES_WARNING_CAPTION, msg, Resources.Warning);
        }

        public void ShowInfo(string msg)
        {
            showMsg(Resources.UI_MES_INFO_CAPTION, msg, Resources.Info);
        }

        public bool MessageQuery(string msg)
        {
            return showMsg(Resources.UI_MES_CONFIRMATION_CAPTION, msg, Resources.Confirm, false);
        }
    }
}
