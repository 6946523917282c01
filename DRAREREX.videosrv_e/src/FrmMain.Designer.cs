namespace DRAREREX.videosrv_e
{
    partial class FrmMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lblDbLinkOk = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblDbLinkLost = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btnNewFrames = new System.Windows.Forms.ToolStripButton();
            this.btnPause = new System.Windows.Forms.ToolStripButton();
            this.btnOpen = new System.Windows.Forms.ToolStripButton();
            this.btnSettings = new System.Windows.Forms.ToolStripButton();
            this.dgvTasks = new System.Windows.Forms.DataGridView();
            this.colProgress = new DRAREREX.videosrv_e.DataGridViewProgressColumn();
            this.tmrTasks = new System.Windows.Forms.Timer(this.components);
            this.tmrQuery = new System.Windows.Forms.Timer(this.components);
            this.statusStrip.SuspendLayout();
            this.toolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTasks)).BeginInit();
            this.SuspendLayout();
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblDbLinkOk,
            this.lblDbLinkLost});
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.Name = "statusStrip";
            // 
            // lblDbLinkOk
            // 
            this.lblDbLinkOk.ForeColor = System.Drawing.Color.LightGreen;
            this.lblDbLinkOk.Name = "lblDbLinkOk";
            resources.ApplyResources(this.lblDbLinkOk, "lblDbLinkOk");
            // 
            // lblDbLinkLost
            // 
            this.lblDbLinkLost.ForeColor = System.Drawing.Color.LightSalmon;
            this.lblDbLinkLost.Name = "lblDbLinkLost";
            resources.ApplyResources(this.lblDbLinkLost, "lblDbLinkLost");
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnNewFrames,
            this.btnPause,
            this.btnOpen,
            this.btnSettings});
            resources.ApplyResources(this.toolStrip, "toolStrip");
            this.toolStrip.Name = "toolStrip";
            // 
            // btnNewFrames
            // 
            this.btnNewFrames.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnNewFrames.Name = "btnNewFrames";
            resources.ApplyResources(this.btnNewFrames, "btnNewFrames");
            this.btnNewFrames.Click += new System.EventHandler(this.btnNewFrames_Click);
            // 
            // btnPause
            // 
            this.btnPause.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnPause.Name = "btnPause";
            resources.ApplyResources(this.btnPause, "btnPause");
            this.btnPause.Click += new System.EventHandler(this.btnPause_Click);
            // 
            // btnOpen
            // 
            this.btnOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnOpen.Name = "btnOpen";
            resources.ApplyResources(this.btnOpen, "btnOpen");
            this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
            // 
            // btnSettings
            // 
            this.btnSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSettings.Name = "btnSettings";
            resources.ApplyResources(this.btnSettings, "btnSettings");
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // dgvTasks
            // 
            this.dgvTasks.AllowUserToAddRows = false;
            this.dgvTasks.AllowUserToDeleteRows = false;
            this.dgvTasks.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colProgress});
            resources.ApplyResources(this.dgvTasks, "dgvTasks");
            this.dgvTasks.MultiSelect = false;
            this.dgvTasks.Name = "dgvTasks";
            this.dgvTasks.ReadOnly = true;
            this.dgvTasks.RowHeadersVisible = false;
            this.dgvTasks.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvTasks.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dgvTasks_CellFormatting);
            // 
            // colProgress
            // 
            this.colProgress.DataPropertyName = "Progress";
            resources.ApplyResources(this.colProgress, "colProgress");
            this.colProgress.Name = "colProgress";
            this.colProgress.ReadOnly = true;
            // 
            // tmrTasks
            // 
            this.tmrTasks.Interval = 1000;
            this.tmrTasks.Tick += new System.EventHandler(this.tmrTasks_Tick);
            // 
            // tmrQuery
            // 
            this.tmrQuery.Interval = 3000;
            this.tmrQuery.Tick += new System.EventHandler(this.tmrQuery_Tick);
            // 
            // FrmMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvTasks);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.statusStrip);
            this.Name = "FrmMain";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMain_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmMain_FormClosed);
            this.Shown += new System.EventHandler(this.FrmMain_Shown);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTasks)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel lblDbLinkOk;
        private System.Windows.Forms.ToolStripStatusLabel lblDbLinkLost;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton btnNewFrames;
        private System.Windows.Forms.ToolStripButton btnPause;
        private System.Windows.Forms.ToolStripButton btnOpen;
        private System.Windows.Forms.ToolStripButton btnSettings;
        private System.Windows.Forms.DataGridView dgvTasks;
        private DataGridViewProgressColumn colProgress;
        private System.Windows.Forms.Timer tmrTasks;
        private System.Windows.Forms.Timer tmrQuery;
    }
}
