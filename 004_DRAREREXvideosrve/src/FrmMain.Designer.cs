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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lblDbLinkOk = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblDbLinkLost = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip.SuspendLayout();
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
            // FrmMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.statusStrip);
            this.Name = "FrmMain";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmMain_FormClosed);
            this.Shown += new System.EventHandler(this.FrmMain_Shown);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel lblDbLinkOk;
        private System.Windows.Forms.ToolStripStatusLabel lblDbLinkLost;
    }
}
