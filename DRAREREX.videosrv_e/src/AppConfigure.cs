/*
 * Settings dialog: Load fills the fields from AppSettings.Instance, Save validates the maximum
 * duration and writes it and the records choice back before closing with OK, and Cancel writes
 * nothing. Address, port and secure code are only displayed.
 */
using System.Windows.Forms;
using DRAREREX.videosrv_e.Controls;
using DRAREREX.VideosrvLibrary;

namespace DRAREREX.videosrv_e
{
    public partial class AppConfigure : ColorStyledForm
    {
        public AppConfigure()
        {
            InitializeComponent();

            ShowInTaskbar = false;

            Program.LocHelper.Localize(this);
        }

        void AppConfigure_Load(object sender, System.EventArgs e)
        {
            var ip = AppSettings.Instance.DestinationIpPoint;
            tbAddress.Text = ip.Address.ToString();
            tbPort.Text = ip.Port.ToString(System.Globalization.CultureInfo.InvariantCulture);
            cbDurationMax.Text = AppSettings.Instance.DurationMax.ToString(System.Globalization.CultureInfo.InvariantCulture);
            tbSecureCode.Text = AppSettings.Instance.SecureCode;

            // A stored count of 0 selects the first item; any other count selects an item by its
            // text, so 50 needs an item reading 50.
            if(AppSettings.Instance.ShowLastRecordsCount == 0)
                cbArchTasksPeriod.SelectedIndex = 0;
            else
                cbArchTasksPeriod.Text = AppSettings.Instance.ShowLastRecordsCount.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        void btnSave_Click(object sender, System.EventArgs e)
        {
            int newDurationMax;
            // Non-integer text and values of zero or less are refused; every refusal returns
            // before anything is written.
            if(!int.TryParse(cbDurationMax.Text, out newDurationMax) || newDurationMax <= 0)
            {
                MsgDlgForm.Instance.ShowError(Properties.Resources.MES_CANT_PARSE_MAX_DURATION);
                return;
            }
            // If DurationAbsoluteMax were 120, an entry of 300 would pass the first check but stop
            // here, and the message would show 120.
            if(newDurationMax > AppSettings.Instance.DurationAbsoluteMax)
            {
                MsgDlgForm.Instance.ShowError(string.Format(Properties.Resources.MES_MAX_DURATION_IS_TOO_BIG,
                                                            AppSettings.Instance.DurationAbsoluteMax));
                return;
            }
            AppSettings.Instance.DurationMax = newDurationMax;

            // The first item stores 0; every other item must be integer text for int.Parse.
            AppSettings.Instance.ShowLastRecordsCount = cbArchTasksPeriod.SelectedIndex == 0 ? 0 : int.Parse(cbArchTasksPeriod.Text);

            DialogResult = DialogResult.OK;
            Close();
        }

        /* Вывод цветов обрамления кнопок */
        void btn_MouseHover(object sender, System.EventArgs e)
        {
            btnColor_MouseHover(sender, e);
        }
        void btn_MouseLeave(object sender, System.EventArgs e)
        {
            btnColor_MouseLeave(sender, e);
        }

        void btnCancel_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
