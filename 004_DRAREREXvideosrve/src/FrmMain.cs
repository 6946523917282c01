using System;
using System.Windows.Forms;

namespace DRAREREX.videosrv_e
{
    /// <summary>
    /// Главное окно программы: соединение с БД и его состояние
    /// </summary>
    public partial class FrmMain : ColorStyledForm
    {
        public FrmMain()
        {
            InitializeComponent();

            // Вызывается после InitializeComponent, когда элементы уже созданы
            Program.LocHelper.Localize(this);
        }

        private void FrmMain_Shown(object sender, EventArgs e)
        {
            // Соединение начинается после показа окна
            BeginInvoke(new MethodInvoker(connect));
        }

        private void connect()
        {
            try
            {
                // Первое обращение ждёт соединения с обеими БД и создаёт запись DlClients этого места
                _log.InfoFormat("Client {0} is ready", AppSettings.Instance.ClientId);
            }
            catch (Exception ex)
            {
                // Ошибка идёт в обработчик Program, как ошибки окна (Mono не передаёт ему ошибки BeginInvoke)
                Application.OnThreadException(ex);
            }
        }

        /// <summary>
        /// Показать состояние связи с БД (может вызываться из рабочих потоков)
        /// </summary>
        public void ShowDbConnectionStatus(bool isConnected)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<bool>(ShowDbConnectionStatus), isConnected);
                return;
            }
            lblDbLinkOk.Visible = isConnected;
            lblDbLinkLost.Visible = !isConnected;
        }

        private void FrmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Цикл сообщений запущен без формы: закрытие окна завершает программу
            Application.Exit();
        }

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(typeof(FrmMain));
    }
}
