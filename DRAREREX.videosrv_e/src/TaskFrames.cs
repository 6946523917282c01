/*
 * Dialog for creating a frame-grab task on top of the shared task form. The constructor sets
 * timeout defaults. The load handler fills in a frame count of 1 and a spacing of 1000, and the
 * count selector shows the spacing field only when more than one frame is chosen. On Create, the
 * handler reads the millisecond offset, frame count and spacing into the pending task and stops at
 * the first bad value. It closes the dialog with OK only after the base form's own check passes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using DRAREREX.VideosrvLibrary;
using System.Globalization;


namespace DRAREREX.videosrv_e
{
    public class TaskFrames : TaskForm
    {
        public TaskFrames(string objectId, bool searchBased) : base(objectId, searchBased)
        {
            // At design time the constructor skips control setup and localization.
            if (this.DesignMode)
                return;
            InitializeComponent();
            Program.LocHelper.Localize(this);
            MinTimeOut = 10;//позволяем драть видео не менее чем за 10 секунд.
            cbTimeout.Text = "60";
        }

        /// <summary>
        /// Tells the base form which kind of task this dialog produces.
        /// </summary>
        protected override TaskType getTaskType()
        {
            return TaskType.Frames;
        }

        private void btnCreate_Click(object sender, EventArgs e)
        {
            if (!_isFormValid)
                return;

            int milliseconds; 
            int framesCount;
            uint framesDistance;
          
            // The offset is added to the chosen camera time; edMilliseconds allows 0 to 999, so
            // 250 moves the time forward by a quarter second.
            if (int.TryParse(edMilliseconds.Text, out milliseconds))
                _newTask.CameraTime = _newTask.CameraTime.AddMilliseconds(milliseconds);                
            else
            {
                MsgDlgForm.Instance.ShowError(Properties.Resources.MES_CANT_PARSE_MILLISEC);
                return;
            }

            if (int.TryParse(cbCount.Text, out framesCount))
                _newTask.FramesCount = framesCount;
            else
            {
                _log.Error("Can't parse FramesCount");
                // Refusing cancels the whole dialog; agreeing falls back to a single frame.
                if (!MsgDlgForm.Instance.MessageQuery(Properties.Resources.MES_CANT_PARSE_FRAMES_COUNT))
                {
                    _log.Info("User refused task creation with frames count = 1");
                    DialogResult = DialogResult.Cancel;
                    return;
                }
                _newTask.FramesCount = 1;
            }

            // Spacing matters only for several frames; a single frame stores 0 and ignores the
            // spacing field.
            if (_newTask.FramesCount != 1 || _newTask.FramesCount == null)
            {
                // Parsing as uint plus the > 0 test rejects signs, zero and non-digits, so "500"
                // gives 500 while "0" or "-5" shows an error and keeps the dialog open.
                if (uint.TryParse(cbDistance.Text, out framesDistance) && framesDistance > 0)
                    _newTask.FramesDistance = (int)framesDistance;
                else
                {
                    MsgDlgForm.Instance.ShowError(Properties.Resources.MES_CANT_PARSE_FRAMES_DISTANCE);
                    return;
                }
            }
            else
                _newTask.FramesDistance = 0;
            // The base form's check has the final say; if it fails, the dialog stays open.
            if (canCreateTask())
                DialogResult = DialogResult.OK;
        }

        private void TaskFrames_Load(object sender, EventArgs e)
        {
            // Invariant formatting keeps these strings identical to the ones the count handler
            // compares against.
            cbCount.Text = DEFAULT_FRAMES_COUNT.ToString(CultureInfo.InvariantCulture);
            cbDistance.Text = DEFAULT_FRAMES_DISTANCE.ToString(CultureInfo.InvariantCulture);
        }

        private const int DEFAULT_FRAMES_COUNT = 1;
        private const int DEFAULT_FRAMES_DISTANCE = 1000;

        private void cbCount_SelectedValueChanged(object sender, EventArgs e)
        {
            // The spacing box and its two labels stay hidden while the count reads "1"; choosing
            // "5", for example, shows them.
            cbDistance.Visible = (cbCount.Text != DEFAULT_FRAMES_COUNT.ToString(CultureInfo.InvariantCulture));
            label4.Visible = (cbCount.Text != DEFAULT_FRAMES_COUNT.ToString(CultureInfo.InvariantCulture));
            label5.Visible = (cbCount.Text != DEFAULT_FRAMES_COUNT.ToString(CultureInfo.InvariantCulture));
        }

        private void edMilliseconds_TextChanged(object sender, EventArgs e)
        {
            // Не проверяется в designer.cs почему-то
            if (edMilliseconds.Value > edMilliseconds.Maximum)
                edMilliseconds.Value = edMilliseconds.Maximum;  
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskFrames));
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cbCount = new DRAREREX.videosrv_e.Controls.ComboBoxEx();
            this.cbDistance = new DRAREREX.videosrv_e.Controls.TextBoxEx();
            this.edMilliseconds = new System.Windows.Forms.NumericUpDown();
            this.label6 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edMilliseconds)).BeginInit();
            this.SuspendLayout();
            // 
            // dpDateFrom
            // 
            resources.ApplyResources(this.dpDateFrom, "dpDateFrom");
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.label5);
            this.panel1.Controls.Add(this.label6);
            this.panel1.Controls.Add(this.cbDistance);
            this.panel1.Controls.Add(this.cbCount);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.edMilliseconds);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.SetChildIndex(this.edMilliseconds, 0);
            this.panel1.Controls.SetChildIndex(this.label4, 0);
            this.panel1.Controls.SetChildIndex(this.cbCount, 0);
            this.panel1.Controls.SetChildIndex(this.cbDistance, 0);
            this.panel1.Controls.SetChildIndex(this.label6, 0);
            this.panel1.Controls.SetChildIndex(this.label5, 0);
            this.panel1.Controls.SetChildIndex(this.label3, 0);
            this.panel1.Controls.SetChildIndex(this.cbCamera, 0);
            this.panel1.Controls.SetChildIndex(this.dpDateFrom, 0);
            // 
            // dpStart
            // 
            resources.ApplyResources(this.dpStart, "dpStart");
            // 
            // btnCreate
            // 
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // cbCount
            // 
            this.cbCount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbCount.FormattingEnabled = true;
            this.cbCount.Items.AddRange(new object[] {
            resources.GetString("cbCount.Items"),
            resources.GetString("cbCount.Items1"),
            resources.GetString("cbCount.Items2"),
            resources.GetString("cbCount.Items3"),
            resources.GetString("cbCount.Items4"),
            resources.GetString("cbCount.Items5"),
            resources.GetString("cbCount.Items6"),
            resources.GetString("cbCount.Items7"),
            resources.GetString("cbCount.Items8")});
            resources.ApplyResources(this.cbCount, "cbCount");
            this.cbCount.Name = "cbCount";
            this.cbCount.SelectedValueChanged += new System.EventHandler(this.cbCount_SelectedValueChanged);
            // 
            // cbDistance
            // 
            resources.ApplyResources(this.cbDistance, "cbDistance");
            this.cbDistance.IsDigit = true;
            this.cbDistance.MaxLength = 6;
            this.cbDistance.Name = "cbDistance";
            this.cbDistance.TabStop = true;
            // 
            // edMilliseconds
            // 
            resources.ApplyResources(this.edMilliseconds, "edMilliseconds");
            this.edMilliseconds.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.edMilliseconds.Name = "edMilliseconds";
            this.edMilliseconds.TextChanged += new System.EventHandler(this.edMilliseconds_TextChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // TaskFrames
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "TaskFrames";
            this.Load += new System.EventHandler(this.TaskFrames_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edMilliseconds)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Label label3;
        private Label label4;
        private Label label5;
        private Controls.ComboBoxEx cbCount;
        private Controls.TextBoxEx cbDistance;
        private NumericUpDown edMilliseconds;
        private Label label6;
    }
}
