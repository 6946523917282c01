namespace DRAREREX.videosrv_e
{
    partial class AppConfigure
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppConfigure));
            this.label1 = new System.Windows.Forms.Label();
            this.tbPort = new DRAREREX.videosrv_e.Controls.TextBoxDisabled();
            this.btnSave = new System.Windows.Forms.Button();
            this.groupBox1 = new DRAREREX.videosrv_e.Controls.GroupBoxEx();
            this.tbAddress = new DRAREREX.videosrv_e.Controls.TextBoxDisabled();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cbDurationMax = new DRAREREX.videosrv_e.Controls.TextBoxEx();
            this.tbSecureCode = new DRAREREX.videosrv_e.Controls.TextBoxDisabled();
            this.label4 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.cbArchTasksPeriod = new DRAREREX.videosrv_e.Controls.ComboBoxEx();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // tbPort
            // 
            this.tbPort.BorderColor = System.Drawing.Color.White;
            resources.ApplyResources(this.tbPort, "tbPort");
            this.tbPort.LeftAlign = false;
            this.tbPort.Name = "tbPort";
            // 
            // btnSave
            // 
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Name = "btnSave";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            this.btnSave.MouseLeave += new System.EventHandler(this.btn_MouseLeave);
            this.btnSave.MouseHover += new System.EventHandler(this.btn_MouseHover);
            // 
            // groupBox1
            // 
            this.groupBox1.BorderColor = System.Drawing.SystemColors.ControlLight;
            this.groupBox1.BorderThickness = 1;
            this.groupBox1.Controls.Add(this.tbAddress);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.tbPort);
            this.groupBox1.Controls.Add(this.label1);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // tbAddress
            // 
            this.tbAddress.BorderColor = System.Drawing.Color.White;
            resources.ApplyResources(this.tbAddress, "tbAddress");
            this.tbAddress.LeftAlign = false;
            this.tbAddress.Name = "tbAddress";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // cbDurationMax
            // 
            this.cbDurationMax.BorderColor = System.Drawing.Color.Gray;
            this.cbDurationMax.BorderSelectedColor = System.Drawing.Color.Blue;
            resources.ApplyResources(this.cbDurationMax, "cbDurationMax");
            this.cbDurationMax.IsDigit = true;
            this.cbDurationMax.MaxLength = 4;
            this.cbDurationMax.Name = "cbDurationMax";
            this.cbDurationMax.TabStop = true;
            // 
            // tbSecureCode
            // 
            this.tbSecureCode.BorderColor = System.Drawing.Color.White;
            resources.ApplyResources(this.tbSecureCode, "tbSecureCode");
            this.tbSecureCode.LeftAlign = false;
            this.tbSecureCode.Name = "tbSecureCode";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.btnCancel.MouseLeave += new System.EventHandler(this.btn_MouseLeave);
            this.btnCancel.MouseHover += new System.EventHandler(this.btn_MouseHover);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // cbArchTasksPeriod
            // 
            this.cbArchTasksPeriod.BorderColor = System.Drawing.Color.White;
            this.cbArchTasksPeriod.BorderSelectedColor = System.Drawing.Color.White;
            this.cbArchTasksPeriod.ButtonColor = System.Drawing.Color.Gray;
            this.cbArchTasksPeriod.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbArchTasksPeriod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.cbArchTasksPeriod, "cbArchTasksPeriod");
            this.cbArchTasksPeriod.FormattingEnabled = true;
            this.cbArchTasksPeriod.Items.AddRange(new object[] {
            resources.GetString("cbArchTasksPeriod.Items"),
            resources.GetString("cbArchTasksPeriod.Items1"),
            resources.GetString("cbArchTasksPeriod.Items2"),
            resources.GetString("cbArchTasksPeriod.Items3"),
            resources.GetString("cbArchTasksPeriod.Items4"),
            resources.GetString("cbArchTasksPeriod.Items5")});
            this.cbArchTasksPeriod.Name = "cbArchTasksPeriod";
            this.cbArchTasksPeriod.TextDisabledColor = System.Drawing.Color.Black;
            // 
            // AppConfigure
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(156, 174, 214);
            this.Controls.Add(this.cbArchTasksPeriod);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.tbSecureCode);
            this.Controls.Add(this.cbDurationMax);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AppConfigure";
            this.Load += new System.EventHandler(this.AppConfigure_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label1;
        private DRAREREX.videosrv_e.Controls.TextBoxDisabled tbPort;
        private System.Windows.Forms.Button btnSave;
        private DRAREREX.videosrv_e.Controls.GroupBoxEx groupBox1;
        private DRAREREX.videosrv_e.Controls.TextBoxDisabled tbAddress;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private DRAREREX.videosrv_e.Controls.TextBoxEx cbDurationMax;
        private DRAREREX.videosrv_e.Controls.TextBoxDisabled tbSecureCode;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label5;
        protected DRAREREX.videosrv_e.Controls.ComboBoxEx cbArchTasksPeriod;
    }
}
