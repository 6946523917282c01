namespace DRAREREX.videosrv_e {
    partial class ObjectSelectForm {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectSelectForm));
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.splitContainerHiddenHint = new System.Windows.Forms.SplitContainer();
            this.dgvObjectList = new System.Windows.Forms.DataGridView();
            this.groupBoxLookUp = new DRAREREX.videosrv_e.Controls.GroupBoxEx();
            this.tbLookUp = new DRAREREX.videosrv_e.Controls.TextBoxDisabled();
            this.rbNames = new DRAREREX.videosrv_e.Controls.RadioButtonEx();
            this.rbID = new DRAREREX.videosrv_e.Controls.RadioButtonEx();
            this.rtbLegend = new System.Windows.Forms.RichTextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerHiddenHint)).BeginInit();
            this.splitContainerHiddenHint.Panel1.SuspendLayout();
            this.splitContainerHiddenHint.Panel2.SuspendLayout();
            this.splitContainerHiddenHint.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvObjectList)).BeginInit();
            this.groupBoxLookUp.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.splitContainer.Panel1.Controls.Add(this.splitContainerHiddenHint);
            // 
            // splitContainer.Panel2
            // 
            this.splitContainer.Panel2.Controls.Add(this.btnOk);
            this.splitContainer.Panel2.Controls.Add(this.btnCancel);
            // 
            // splitContainerHiddenHint
            // 
            resources.ApplyResources(this.splitContainerHiddenHint, "splitContainerHiddenHint");
            this.splitContainerHiddenHint.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerHiddenHint.Name = "splitContainerHiddenHint";
            // 
            // splitContainerHiddenHint.Panel1
            // 
            this.splitContainerHiddenHint.Panel1.Controls.Add(this.dgvObjectList);
            this.splitContainerHiddenHint.Panel1.Controls.Add(this.groupBoxLookUp);
            // 
            // splitContainerHiddenHint.Panel2
            // 
            this.splitContainerHiddenHint.Panel2.Controls.Add(this.rtbLegend);
            // 
            // dgvObjectList
            // 
            this.dgvObjectList.AllowUserToAddRows = false;
            this.dgvObjectList.AllowUserToDeleteRows = false;
            this.dgvObjectList.AllowUserToResizeColumns = false;
            this.dgvObjectList.AllowUserToResizeRows = false;
            this.dgvObjectList.BackgroundColor = System.Drawing.SystemColors.ControlLight;
            this.dgvObjectList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            resources.ApplyResources(this.dgvObjectList, "dgvObjectList");
            this.dgvObjectList.MultiSelect = false;
            this.dgvObjectList.Name = "dgvObjectList";
            this.dgvObjectList.ReadOnly = true;
            this.dgvObjectList.RowHeadersVisible = false;
            this.dgvObjectList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvObjectList.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvObjectList_CellDoubleClick);
            this.dgvObjectList.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgvObjectList_CellFormatting);
            this.dgvObjectList.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgvObjectList_ColumnHeaderMouseClick);
            this.dgvObjectList.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dgvObjectList_KeyPress);
            this.dgvObjectList.MouseClick += new System.Windows.Forms.MouseEventHandler(this.dgvObjectList_MouseClick);
            // 
            // groupBoxLookUp
            // 
            this.groupBoxLookUp.BorderColor = System.Drawing.SystemColors.ControlLight;
            this.groupBoxLookUp.BorderThickness = 1;
            this.groupBoxLookUp.Controls.Add(this.tbLookUp);
            this.groupBoxLookUp.Controls.Add(this.rbNames);
            this.groupBoxLookUp.Controls.Add(this.rbID);
            resources.ApplyResources(this.groupBoxLookUp, "groupBoxLookUp");
            this.groupBoxLookUp.Name = "groupBoxLookUp";
            this.groupBoxLookUp.TabStop = false;
            // 
            // tbLookUp
            // 
            this.tbLookUp.BorderColor = System.Drawing.Color.White;
            this.tbLookUp.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.tbLookUp, "tbLookUp");
            this.tbLookUp.LeftAlign = true;
            this.tbLookUp.Name = "tbLookUp";
            this.tbLookUp.ReadOnly = true;
            this.tbLookUp.TabStop = false;
            // 
            // rbNames
            // 
            resources.ApplyResources(this.rbNames, "rbNames");
            this.rbNames.Name = "rbNames";
            this.rbNames.PointBackColor = System.Drawing.SystemColors.Control;
            this.rbNames.PointBorderColor = System.Drawing.SystemColors.ControlText;
            this.rbNames.PointForeColor = System.Drawing.SystemColors.ControlText;
            this.rbNames.UseVisualStyleBackColor = true;
            // 
            // rbID
            // 
            resources.ApplyResources(this.rbID, "rbID");
            this.rbID.Checked = true;
            this.rbID.Name = "rbID";
            this.rbID.PointBackColor = System.Drawing.SystemColors.Control;
            this.rbID.PointBorderColor = System.Drawing.SystemColors.ControlText;
            this.rbID.PointForeColor = System.Drawing.SystemColors.ControlText;
            this.rbID.TabStop = true;
            this.rbID.UseVisualStyleBackColor = true;
            this.rbID.CheckedChanged += new System.EventHandler(this.rbID_CheckedChanged);
            // 
            // rtbLegend
            // 
            this.rtbLegend.Cursor = System.Windows.Forms.Cursors.IBeam;
            resources.ApplyResources(this.rtbLegend, "rtbLegend");
            this.rtbLegend.Name = "rtbLegend";
            this.rtbLegend.ReadOnly = true;
            this.rtbLegend.TabStop = false;
            this.rtbLegend.Text = global::DRAREREX.videosrv_e.Properties.Resources.MES_OBJECT_VIDEO_DOWNLOAD_NOT_SUPPORTED;
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.MouseLeave += new System.EventHandler(this.btn_MouseLeave);
            this.btnOk.MouseHover += new System.EventHandler(this.btn_MouseHover);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.MouseLeave += new System.EventHandler(this.btn_MouseLeave);
            this.btnCancel.MouseHover += new System.EventHandler(this.btn_MouseHover);
            // 
            // ObjectSelectForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(156, 174, 214);
            this.Controls.Add(this.splitContainer);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ObjectSelectForm";
            this.Load += new System.EventHandler(this.ObjectSelectForm_Load);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.splitContainerHiddenHint.Panel1.ResumeLayout(false);
            this.splitContainerHiddenHint.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerHiddenHint)).EndInit();
            this.splitContainerHiddenHint.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvObjectList)).EndInit();
            this.groupBoxLookUp.ResumeLayout(false);
            this.groupBoxLookUp.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer;
        private System.Windows.Forms.DataGridView dgvObjectList;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.SplitContainer splitContainerHiddenHint;
        private System.Windows.Forms.RichTextBox rtbLegend;
        private DRAREREX.videosrv_e.Controls.GroupBoxEx groupBoxLookUp;
        private DRAREREX.videosrv_e.Controls.RadioButtonEx rbID;
        private DRAREREX.videosrv_e.Controls.RadioButtonEx rbNames;
        private DRAREREX.videosrv_e.Controls.TextBoxDisabled tbLookUp;
    }
}
