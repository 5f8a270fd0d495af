namespace Evmeria.Orpheus.IM1.Harness
{
    partial class IM1HarnessForm
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IM1HarnessForm));
            this.btnRegulator = new System.Windows.Forms.Button();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.btnAllLoaders = new System.Windows.Forms.Button();
            this.btnRunLoader = new System.Windows.Forms.Button();
            this.comboBoxLoaders = new System.Windows.Forms.ComboBox();
            this.textBoxLogging = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.regServiceStatusLabel = new System.Windows.Forms.Label();
            this.regServiceStopStartBtn = new System.Windows.Forms.Button();
            this.serviceController1 = new System.ServiceProcess.ServiceController();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.label2 = new System.Windows.Forms.Label();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // btnRegulator
            // 
            this.btnRegulator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRegulator.Location = new System.Drawing.Point(905, 12);
            this.btnRegulator.Name = "btnRegulator";
            this.btnRegulator.Size = new System.Drawing.Size(100, 23);
            this.btnRegulator.TabIndex = 0;
            this.btnRegulator.Text = "Download";
            this.btnRegulator.UseVisualStyleBackColor = true;
            this.btnRegulator.Click += new System.EventHandler(this.btnRegulator_Click);
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new System.Drawing.Point(12, 41);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(234, 17);
            this.radioButton1.TabIndex = 1;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "Use Evmeria.Orpheus.IM1.Harness.exe.config";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(12, 64);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(259, 17);
            this.radioButton2.TabIndex = 2;
            this.radioButton2.Text = "Use Evmeria.Orpheus.Service.Regulator.exe.config";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
            // 
            // btnAllLoaders
            // 
            this.btnAllLoaders.Location = new System.Drawing.Point(12, 87);
            this.btnAllLoaders.Name = "btnAllLoaders";
            this.btnAllLoaders.Size = new System.Drawing.Size(89, 23);
            this.btnAllLoaders.TabIndex = 3;
            this.btnAllLoaders.Text = "Run all Loaders";
            this.btnAllLoaders.UseVisualStyleBackColor = true;
            this.btnAllLoaders.Click += new System.EventHandler(this.btnAllLoaders_Click);
            // 
            // btnRunLoader
            // 
            this.btnRunLoader.Location = new System.Drawing.Point(12, 116);
            this.btnRunLoader.Name = "btnRunLoader";
            this.btnRunLoader.Size = new System.Drawing.Size(89, 23);
            this.btnRunLoader.TabIndex = 4;
            this.btnRunLoader.Text = "Run Loader:";
            this.btnRunLoader.UseVisualStyleBackColor = true;
            this.btnRunLoader.Click += new System.EventHandler(this.btnRunLoader_Click);
            // 
            // comboBoxLoaders
            // 
            this.comboBoxLoaders.FormattingEnabled = true;
            this.comboBoxLoaders.Location = new System.Drawing.Point(107, 117);
            this.comboBoxLoaders.Name = "comboBoxLoaders";
            this.comboBoxLoaders.Size = new System.Drawing.Size(139, 21);
            this.comboBoxLoaders.TabIndex = 5;
            // 
            // textBoxLogging
            // 
            this.textBoxLogging.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLogging.Location = new System.Drawing.Point(12, 164);
            this.textBoxLogging.Multiline = true;
            this.textBoxLogging.Name = "textBoxLogging";
            this.textBoxLogging.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxLogging.Size = new System.Drawing.Size(993, 226);
            this.textBoxLogging.TabIndex = 6;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 149);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(25, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Log";
            // 
            // regServiceStatusLabel
            // 
            this.regServiceStatusLabel.AutoSize = true;
            this.regServiceStatusLabel.Location = new System.Drawing.Point(261, 17);
            this.regServiceStatusLabel.Name = "regServiceStatusLabel";
            this.regServiceStatusLabel.Size = new System.Drawing.Size(74, 13);
            this.regServiceStatusLabel.TabIndex = 8;
            this.regServiceStatusLabel.Text = "Service status";
            // 
            // regServiceStopStartBtn
            // 
            this.regServiceStopStartBtn.Location = new System.Drawing.Point(12, 12);
            this.regServiceStopStartBtn.Name = "regServiceStopStartBtn";
            this.regServiceStopStartBtn.Size = new System.Drawing.Size(93, 23);
            this.regServiceStopStartBtn.TabIndex = 9;
            this.regServiceStopStartBtn.Text = "Stop/Start";
            this.regServiceStopStartBtn.UseVisualStyleBackColor = true;
            this.regServiceStopStartBtn.Click += new System.EventHandler(this.regServiceStopStartBtn_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(111, 17);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(153, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "EvmeriaRegulator service status:";
            // 
            // timer2
            // 
            this.timer2.Interval = 1000;
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // IM1HarnessForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1017, 402);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.regServiceStopStartBtn);
            this.Controls.Add(this.regServiceStatusLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxLogging);
            this.Controls.Add(this.comboBoxLoaders);
            this.Controls.Add(this.btnRunLoader);
            this.Controls.Add(this.btnAllLoaders);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.btnRegulator);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "IM1HarnessForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "IM1Harness";
            this.Load += new System.EventHandler(this.EDTHarness_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button btnRegulator;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.Button btnAllLoaders;
        private System.Windows.Forms.Button btnRunLoader;
        private System.Windows.Forms.ComboBox comboBoxLoaders;
        private System.Windows.Forms.TextBox textBoxLogging;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label regServiceStatusLabel;
        private System.Windows.Forms.Button regServiceStopStartBtn;
        private System.ServiceProcess.ServiceController serviceController1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Timer timer2;
    }
}
