namespace BTUPDATERJALNEVIK
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Timer Mytimer_Tick;
        private System.Windows.Forms.TextBox lbVIDPID;
        private System.Windows.Forms.TextBox lbDeviceName;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.PictureBox pbDeviceModel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.Mytimer_Tick = new System.Windows.Forms.Timer(this.components);
            this.lbVIDPID = new System.Windows.Forms.TextBox();
            this.lbDeviceName = new System.Windows.Forms.TextBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.pbDeviceModel = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbDeviceModel)).BeginInit();
            this.SuspendLayout();
            // 
            // Mytimer_Tick
            // 
            this.Mytimer_Tick.Enabled = true;
            this.Mytimer_Tick.Interval = 500;
            this.Mytimer_Tick.Tick += new System.EventHandler(this.Mytimer_Tick_Tick);
            // 
            // lbVIDPID
            // 
            this.lbVIDPID.Location = new System.Drawing.Point(12, 68);
            this.lbVIDPID.Name = "lbVIDPID";
            this.lbVIDPID.Size = new System.Drawing.Size(183, 21);
            this.lbVIDPID.TabIndex = 13;
            // 
            // lbDeviceName
            // 
            this.lbDeviceName.Location = new System.Drawing.Point(12, 24);
            this.lbDeviceName.Name = "lbDeviceName";
            this.lbDeviceName.Size = new System.Drawing.Size(183, 21);
            this.lbDeviceName.TabIndex = 12;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 112);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(284, 23);
            this.progressBar1.TabIndex = 11;
            // 
            // pbDeviceModel
            // 
            this.pbDeviceModel.Image = global::BTUpdater_Gateway.Properties.Resources.BT_700Q;
            this.pbDeviceModel.Location = new System.Drawing.Point(212, 12);
            this.pbDeviceModel.Name = "pbDeviceModel";
            this.pbDeviceModel.Size = new System.Drawing.Size(84, 85);
            this.pbDeviceModel.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbDeviceModel.TabIndex = 10;
            this.pbDeviceModel.TabStop = false;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(317, 151);
            this.Controls.Add(this.lbVIDPID);
            this.Controls.Add(this.lbDeviceName);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.pbDeviceModel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "BT Headset Upgrader V1.0";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_Close);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_Close);
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pbDeviceModel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
