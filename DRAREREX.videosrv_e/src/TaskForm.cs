/*
 * Abstract dialog base that builds one download task for a terminal's camera. The constructor
 * fills the camera list for the given terminal id. The Create button checks the camera caption,
 * the timeout and the start time, then stores a DlTasks record that DownloadTask exposes.
 * Subclasses supply the task type through getTaskType and can call canCreateTask afterwards to
 * refuse a duplicate unfinished task. The "open immediately" choice is loaded from AppSettings on
 * Load and saved back on closing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using EntityModelCodeGenerator;
using DRAREREX.videosrv_e.Controls;
using DRAREREX.videosrv_e.Properties;
using log4net;
using DRAREREX.VideosrvLibrary;
using System.Linq;

namespace DRAREREX.videosrv_e
{
	///<summary>
	/// Использует CameraTime, CameraNum, Timeout из настроек формы + ...
	///</summary>
	public abstract class TaskForm : ColorStyledForm
	{
		/// <summary>
		/// The returned value is cast to int and stored as Type in every task built by
		/// btnCreate_Click.
		/// </summary>
		protected abstract TaskType getTaskType();

		protected DlTasks _newTask;
		protected string _atmId;
		protected bool _searchBased;
		/// <summary>
		/// Set true at the start of each Create click and false on any validation failure; _newTask
		/// is replaced only while it stays true, so a failed click leaves the previous task, or
		/// null.
		/// </summary>
		protected bool _isFormValid;

		/// <summary>
		/// Lower bound for the timeout field; it stays 0 unless a caller sets it.
		/// </summary>
		public int MinTimeOut
		{
			get { return _minTimeOut; }
			set { _minTimeOut = value; }
		}

        public DlTasks DownloadTask { get { return _newTask; } }

		private int _minTimeOut;

		private System.ComponentModel.IContainer components;
		public DateTimePicker dpDateFrom;
		private Button btnCancel;
		private Label label1;
		private Label label2;
		private GroupBoxEx groupBox1;
		private SplitContainer splitContainer1;
		protected Panel panel1;
		public CheckBox cbOpenImmediatly;
		public RadioButtonEx rbStartOnTime;
		public RadioButtonEx rbStartImmediatly;
		public DateTimePicker dpStart;
		protected Button btnCreate;
		private Label label3;
		protected ComboBoxEx cbCamera;
		protected TextBoxEx cbTimeout;
		private ImageList imListCheckBox;

		protected static readonly ILog _log = LogManager.GetLogger(typeof(TaskForm));

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="objectId">atm_terminal id</param>
		/// <param name="searchBased"></param>
		protected TaskForm(string objectId, bool searchBased)
		{
			// When DesignMode is true nothing is built, so every control field stays null.
			if (DesignMode)
				return;

			InitializeComponent();

			ShowInTaskbar = false;

			// must be after InitializeComponent()
			Program.LocHelper.Localize(this);

			_atmId = objectId;
			_searchBased = searchBased;

			// The first camera is preselected so that Create has a list position to turn into
			// CameraNum.
			cbCamera.Items.AddRange(Stuff.GetObjectCameraList(_atmId).ToArray());
            Stuff.SetHorisontalScrollWidth(cbCamera);
            if (cbCamera.Items.Count > 0)
                cbCamera.SelectedIndex = 0;
		}

		private void frmTask_Load(object sender, EventArgs e)
		{
			// setting culture dependent custom formats
			dpDateFrom.CustomFormat = Stuff.DatetimeFormat;
			// The formats are set before the DesignMode check, so they also apply in the designer.
			dpStart.CustomFormat = Stuff.DatetimeFormat;
			
			if (DesignMode)
				return;

			// Defaults to one hour ahead; it is read only when timed start is chosen.
			dpStart.Value = DateTime.Now.AddHours(1);

		    cbOpenImmediatly.Checked = AppSettings.Instance.DefaultImmediateOpen;

			// Search-based forms lock the combo box, but SetCameraByName and SetCameraByNumber can
			// still pick an item because they set Text directly.
			if (_searchBased)
			{
				cbCamera.Enabled = false;
			}
		}

	    private void FrmTask_FormClosing(object sender, FormClosingEventArgs e)
	    {
	        // Saved on every close, including Cancel.
	        AppSettings.Instance.DefaultImmediateOpen = cbOpenImmediatly.Checked;
	    }

		private void btnCancel_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

        private void btnCreate_Click(object sender, EventArgs e)
        {
            _isFormValid = true;

            // Extracts the caption's format arguments; the last one must be an integer camera id
            // or "?", and for "?" cameraId stays 0. Fewer arguments than the pattern has
            // placeholders is also rejected.
            var cameraData = Stuff.ReverseStringFormat(Stuff.CAMERA_NUMBER_CAPTION, cbCamera.Text, true).ToList();
            int cameraId = 0;

            // there may be camera without id if item is a placeholder 
            if (cameraData.Count < Stuff.GetFormatPatternArgsCount(Stuff.CAMERA_NUMBER_CAPTION) ||
                !(int.TryParse(cameraData.Last(), out cameraId) || cameraData.Last()=="?"))
            {
                _log.Error("Can't parse camera details: " + cbCamera.Text);
                MsgDlgForm.Instance.ShowError(Resources.MES_CANT_PARSE_CAMERA_DETAILS);
                _isFormValid = false;
                return;
            }

            // CameraNum is the 1-based list position, not a parsed number; for example, the third
            // item gives 3.
            int cameraNum = cbCamera.SelectedIndex + 1, timeout = 0;
            // Drops the sub-second ticks, e.g. 12:00:05.750 becomes 12:00:05, so the equality test
            // in canCreateTask compares whole seconds.
            DateTime cameraTime = dpDateFrom.Value.AddTicks(-dpDateFrom.Value.Ticks % TimeSpan.TicksPerSecond);

            // The box is limited to four digits, but empty text still fails the parse.
            if (!int.TryParse(cbTimeout.Text, out timeout))
            {
                _log.Error("Can't parse timeout: " + cbTimeout.Text);
                MsgDlgForm.Instance.ShowError(Resources.MES_CANT_PARSE_TIMEOUT);
                _isFormValid = false;
				return;
            }

            if (timeout < MinTimeOut)
            {
                _log.Error(string.Format("Timeout value({0}) is less than min({1})", timeout, MinTimeOut));
                MsgDlgForm.Instance.ShowError(string.Format(Resources.MES_TIMEOUT_IS_TOO_SMALL, MinTimeOut));
                _isFormValid = false;
                return;
            }

            DateTime shouldStart = dpStart.Value;
            // Immediate start takes the moment of the click and ignores dpStart.
            if (rbStartImmediatly.Checked)
                shouldStart = DateTime.Now;

            if (_isFormValid) 
            {
				// An unknown terminal gives an empty AtmName instead of an error.
				var atm = DbConnector.Instance.MonitorSstvContext.atm_list.FirstOrDefault(a => a.Terminal_id == _atmId);

				// Each valid click makes a new TaskID with status Waiting and zeroed transfer
				// counters.
				_newTask = new DlTasks
				{
					TaskID = Guid.NewGuid(),
					ClientID = AppSettings.Instance.ClientId ,
					AtmID = _atmId,

					AtmName = atm != null ? atm.Name : string.Empty,
					Type = (int)getTaskType(),
					Status = (int)TaskStatus.Waiting,
					CreatedAt = DateTime.Now,

					ShouldStartAt = shouldStart,
					
					CameraNum = cameraNum,
					CameraID = cameraId,
					CameraName = cbCamera.Text,
					CameraTime = cameraTime,
					Path = string.Empty, //must be specified later

					OpenImmediately = (short)(cbOpenImmediatly.Checked ? 1 : 0),
					BytesTotal = 0,
					BytesReceived = 0,
					DownloadSpeed = 0,
					Timeout = timeout
				};
            }
        }

		private void rbStartOnTime_CheckedChanged(object sender, EventArgs e)
		{
			// Both radio handlers use the same expression, so either event leaves dpStart enabled
			// only for timed start.
			dpStart.Enabled = rbStartOnTime.Checked;
		}

		private void rbStartImmediatly_CheckedChanged(object sender, EventArgs e)
		{
			dpStart.Enabled = rbStartOnTime.Checked;
		}

		protected bool canCreateTask()
		{
			// Needs _newTask, so it must follow a successful Create; it matches tasks for the same
			// terminal, CameraTime and CameraNum whose status is neither Completed nor
			// NotCompleted.
			var r = from s in DbConnector.Instance.MonitorSstvContext.DlTasks
					where 
					s.AtmID == _atmId &&
					s.CameraTime.CompareTo(_newTask.CameraTime) == 0 &&
					s.CameraNum == _newTask.CameraNum &&
					s.Status != (int)TaskStatus.Completed &&
					s.Status != (int)TaskStatus.NotCompleted
					select s;

            // ToList runs the query against the database context; any match shows an error and
            // returns false.
            if (r.ToList().Any())
			{
				_log.Error(string.Format("User can't create more than one tasks at a time at one CameraTime, time is: {0}, atm: {1}", _newTask.CameraTime, _atmId));
                MsgDlgForm.Instance.ShowError(Resources.MES_CANT_DUPLICATE_TASKS);

				return false;
			}

			return true;
		}

		/// <summary>
		/// Selects camera from combobox by its name
		/// </summary>
		/// <param name="cameraName"></param>
		public void SetCameraByName(string cameraName)
		{
        	bool notFoundByName = true;
			// Uses a culture-sensitive exact match; the first equal item wins.
			foreach (string item in cbCamera.Items)
				if (item.CompareTo(cameraName) == 0)
				{
					cbCamera.Text = item;
					notFoundByName = false;
					break;
				}

			if (notFoundByName)
			{
				// Fallback: the first format argument of the given name, if numeric, is passed to
				// SetCameraByNumber; otherwise the selection is unchanged.
				var t = Stuff.ReverseStringFormat(Stuff.CAMERA_NUMBER_CAPTION, cameraName, false).ToList();

				if (t.Any())
				{
					string s = t.First();
					int k;
					if (int.TryParse(s, out k))
                		SetCameraByNumber(k);
				}
			}
		}

		/// <summary>
		/// Selects camera from combobox by its id
		/// </summary>
		/// <param name="cameraNumber"></param>
		public void SetCameraByNumber(int cameraNumber)
		{
			// Compares the first parsed argument of each item with cameraNumber; the first match
			// is selected, and with no match the selection is unchanged.
			foreach (string item in cbCamera.Items)
			{
				var t = Stuff.ReverseStringFormat(Stuff.CAMERA_NUMBER_CAPTION, item, false).ToList();
				int k;

				if (t.Any())
				{
					string s = t.First();
					if (int.TryParse(s, out k) && k == cameraNumber)
					{
						cbCamera.Text = item;
						break;
					}
				}
			}
		}

    	private void btn_MouseHover(object sender, EventArgs e)
    	{
    		btnColor_MouseHover(sender, e);
    	}

    	private void btn_MouseLeave(object sender, EventArgs e)
    	{
    		btnColor_MouseLeave(sender, e);
    	}

    	private void cbOpenImmediatly_CheckedChanged(object sender, EventArgs e)
    	{
    		// Shows image 1 of imListCheckBox when checked and image 0 when unchecked.
    		cbOpenImmediatly.ImageIndex = cbOpenImmediatly.Checked ? 1 : 0;
    	}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout from the form's resources and wires every event handler used above;
		/// immediate start and "open immediately" begin checked.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskForm));
			this.imListCheckBox = new ImageList(this.components);
			this.splitContainer1 = new SplitContainer();
			this.panel1 = new Panel();
			this.cbCamera = new ComboBoxEx();
			this.dpDateFrom = new DateTimePicker();
			this.label1 = new Label();
			this.label2 = new Label();
			this.cbTimeout = new TextBoxEx();
			this.label3 = new Label();
			this.groupBox1 = new GroupBoxEx();
			this.dpStart = new DateTimePicker();
			this.rbStartOnTime = new RadioButtonEx();
			this.rbStartImmediatly = new RadioButtonEx();
			this.cbOpenImmediatly = new CheckBox();
			this.btnCreate = new Button();
			this.btnCancel = new Button();
			((System.ComponentModel.ISupportInitialize)this.splitContainer1).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// imListCheckBox
			// 
			this.imListCheckBox.ImageStream = (ImageListStreamer)resources.GetObject("imListCheckBox.ImageStream");
			this.imListCheckBox.TransparentColor = Color.Transparent;
			this.imListCheckBox.Images.SetKeyName(0, "0.bmp");
			this.imListCheckBox.Images.SetKeyName(1, "1.bmp");
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.FixedPanel = FixedPanel.Panel2;
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel1.Controls.Add(this.panel1);
			this.splitContainer1.Panel2.Controls.Add(this.cbTimeout);
			this.splitContainer1.Panel2.Controls.Add(this.label3);
			this.splitContainer1.Panel2.Controls.Add(this.groupBox1);
			this.splitContainer1.Panel2.Controls.Add(this.cbOpenImmediatly);
			this.splitContainer1.Panel2.Controls.Add(this.btnCreate);
			this.splitContainer1.Panel2.Controls.Add(this.btnCancel);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.cbCamera);
			this.panel1.Controls.Add(this.dpDateFrom);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.label2);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// cbCamera
			// 
			this.cbCamera.BorderColor = Color.White;
			this.cbCamera.BorderSelectedColor = Color.White;
			this.cbCamera.ButtonColor = Color.Gray;
			this.cbCamera.DrawMode = DrawMode.OwnerDrawFixed;
			this.cbCamera.DropDownStyle = ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.cbCamera, "cbCamera");
			this.cbCamera.FormattingEnabled = true;
			this.cbCamera.Name = "cbCamera";
			this.cbCamera.TextDisabledColor = Color.Black;
			// 
			// dpDateFrom
			// 
			resources.ApplyResources(this.dpDateFrom, "dpDateFrom");
			this.dpDateFrom.Format = DateTimePickerFormat.Custom;
			this.dpDateFrom.Name = "dpDateFrom";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cbTimeout
			// 
			this.cbTimeout.BorderColor = Color.Gray;
			this.cbTimeout.BorderSelectedColor = Color.Blue;
			resources.ApplyResources(this.cbTimeout, "cbTimeout");
			this.cbTimeout.IsDigit = true;
			this.cbTimeout.MaxLength = 4;
			this.cbTimeout.Name = "cbTimeout";
			this.cbTimeout.TabStop = true;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// groupBox1
			// 
			this.groupBox1.BorderColor = SystemColors.ControlLight;
			this.groupBox1.BorderThickness = 1;
			this.groupBox1.Controls.Add(this.dpStart);
			this.groupBox1.Controls.Add(this.rbStartOnTime);
			this.groupBox1.Controls.Add(this.rbStartImmediatly);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// dpStart
			// 
			resources.ApplyResources(this.dpStart, "dpStart");
			this.dpStart.Format = DateTimePickerFormat.Custom;
			this.dpStart.Name = "dpStart";
			// 
			// rbStartOnTime
			// 
			resources.ApplyResources(this.rbStartOnTime, "rbStartOnTime");
			this.rbStartOnTime.Name = "rbStartOnTime";
			this.rbStartOnTime.PointBackColor = SystemColors.Control;
			this.rbStartOnTime.PointBorderColor = SystemColors.ControlText;
			this.rbStartOnTime.PointForeColor = SystemColors.ControlText;
			this.rbStartOnTime.UseVisualStyleBackColor = true;
			this.rbStartOnTime.CheckedChanged += new EventHandler(this.rbStartOnTime_CheckedChanged);
			// 
			// rbStartImmediatly
			// 
			resources.ApplyResources(this.rbStartImmediatly, "rbStartImmediatly");
			this.rbStartImmediatly.Checked = true;
			this.rbStartImmediatly.Name = "rbStartImmediatly";
			this.rbStartImmediatly.PointBackColor = SystemColors.Control;
			this.rbStartImmediatly.PointBorderColor = SystemColors.ControlText;
			this.rbStartImmediatly.PointForeColor = SystemColors.ControlText;
			this.rbStartImmediatly.TabStop = true;
			this.rbStartImmediatly.UseVisualStyleBackColor = true;
			this.rbStartImmediatly.CheckedChanged += new EventHandler(this.rbStartImmediatly_CheckedChanged);
			// 
			// cbOpenImmediatly
			// 
			resources.ApplyResources(this.cbOpenImmediatly, "cbOpenImmediatly");
			this.cbOpenImmediatly.Checked = true;
			this.cbOpenImmediatly.CheckState = CheckState.Checked;
			this.cbOpenImmediatly.FlatAppearance.BorderSize = 0;
			this.cbOpenImmediatly.ImageList = this.imListCheckBox;
			this.cbOpenImmediatly.Name = "cbOpenImmediatly";
			this.cbOpenImmediatly.UseVisualStyleBackColor = true;
			this.cbOpenImmediatly.CheckedChanged += new EventHandler(this.cbOpenImmediatly_CheckedChanged);
			// 
			// btnCreate
			// 
			resources.ApplyResources(this.btnCreate, "btnCreate");
			this.btnCreate.Name = "btnCreate";
			this.btnCreate.UseVisualStyleBackColor = true;
			this.btnCreate.Click += new EventHandler(this.btnCreate_Click);
			this.btnCreate.MouseLeave += new EventHandler(this.btn_MouseLeave);
			this.btnCreate.MouseHover += new EventHandler(this.btn_MouseHover);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			this.btnCancel.MouseLeave += new EventHandler(this.btn_MouseLeave);
			this.btnCancel.MouseHover += new EventHandler(this.btn_MouseHover);
			// 
			// TaskForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.FromArgb(156, 174, 214);
			this.Controls.Add(this.splitContainer1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TaskForm";
			this.FormClosing += new FormClosingEventHandler(this.FrmTask_FormClosing);
			this.Load += new EventHandler(this.frmTask_Load);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)this.splitContainer1).EndInit();
			this.splitContainer1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
    }
}
