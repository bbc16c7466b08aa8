namespace LorvaTec
{
    partial class FormMain
    {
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.timerIPC = new System.Windows.Forms.Timer(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.timerDisappearForm = new System.Windows.Forms.Timer(this.components);
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.btnExit = new System.Windows.Forms.Button();
            this.ckbDratezo = new System.Windows.Forms.CheckBox();
            this.ckbGraphApi = new System.Windows.Forms.CheckBox();
            this.ckbTeamsService = new System.Windows.Forms.CheckBox();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // richTextBox1
            // 
            this.richTextBox1.Location = new System.Drawing.Point(9, 206);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(741, 544);
            this.richTextBox1.TabIndex = 0;
            this.richTextBox1.Text = "";
            // 
            // timerIPC
            // 
            this.timerIPC.Interval = 1000;
            this.timerIPC.Tick += new System.EventHandler(this.timerIPC_Tick);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::LorvaTec.Properties.Resources.DNDDISK04;
            this.pictureBox1.Location = new System.Drawing.Point(9, 11);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(119, 119);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.Text = "notifyIcon1";
            this.notifyIcon1.Visible = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // timerDisappearForm
            // 
            this.timerDisappearForm.Interval = 5000;
            this.timerDisappearForm.Tick += new System.EventHandler(this.timerDisappearForm_Tick);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(159, 11);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(592, 119);
            this.textBox1.TabIndex = 3;
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(9, 141);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(115, 29);
            this.btnExit.TabIndex = 4;
            this.btnExit.Text = "EXIT";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // ckbDratezo
            // 
            this.ckbDratezo.AutoSize = true;
            this.ckbDratezo.Checked = true;
            this.ckbDratezo.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckbDratezo.Location = new System.Drawing.Point(269, 141);
            this.ckbDratezo.Name = "ckbDratezo";
            this.ckbDratezo.Size = new System.Drawing.Size(97, 19);
            this.ckbDratezo.TabIndex = 5;
            this.ckbDratezo.Text = "device log";
            this.ckbDratezo.UseVisualStyleBackColor = true;
            this.ckbDratezo.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // ckbGraphApi
            // 
            this.ckbGraphApi.AutoSize = true;
            this.ckbGraphApi.Location = new System.Drawing.Point(405, 141);
            this.ckbGraphApi.Name = "ckbGraphApi";
            this.ckbGraphApi.Size = new System.Drawing.Size(113, 19);
            this.ckbGraphApi.TabIndex = 6;
            this.ckbGraphApi.Text = "GraphApi log";
            this.ckbGraphApi.UseVisualStyleBackColor = true;
            this.ckbGraphApi.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // 
            // ckbTeamsService
            // 
            this.ckbTeamsService.AutoSize = true;
            this.ckbTeamsService.Checked = true;
            this.ckbTeamsService.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ckbTeamsService.Location = new System.Drawing.Point(561, 141);
            this.ckbTeamsService.Name = "ckbTeamsService";
            this.ckbTeamsService.Size = new System.Drawing.Size(145, 19);
            this.ckbTeamsService.TabIndex = 7;
            this.ckbTeamsService.Text = "CV Processor log";
            this.ckbTeamsService.UseVisualStyleBackColor = true;
            this.ckbTeamsService.CheckedChanged += new System.EventHandler(this.checkBox3_CheckedChanged);
            // 
            // checkBox4
            // 
            this.checkBox4.AutoSize = true;
            this.checkBox4.Location = new System.Drawing.Point(142, 141);
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.Size = new System.Drawing.Size(83, 19);
            this.checkBox4.TabIndex = 8;
            this.checkBox4.Text = "stop log";
            this.checkBox4.UseVisualStyleBackColor = true;
            this.checkBox4.CheckedChanged += new System.EventHandler(this.checkBox4_CheckedChanged);
            // 
            // FormMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(760, 760);
            this.Controls.Add(this.checkBox4);
            this.Controls.Add(this.ckbTeamsService);
            this.Controls.Add(this.ckbGraphApi);
            this.Controls.Add(this.ckbDratezo);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.richTextBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormMain";
            this.Opacity = 0D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "VELTELORDndApp";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FormMain_MouseMove);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.Timer timerIPC;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.Timer timerDisappearForm;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.CheckBox ckbDratezo;
        private System.Windows.Forms.CheckBox ckbGraphApi;
        private System.Windows.Forms.CheckBox ckbTeamsService;
        private System.Windows.Forms.CheckBox checkBox4;
    }
}
