namespace CyraRel
{
    partial class SendForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.pnlButtons = new System.Windows.Forms.GroupBox();
            this.pBarStatus = new System.Windows.Forms.ProgressBar();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnAction = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSelectCertificate = new System.Windows.Forms.Button();
            this.radTypeA3 = new System.Windows.Forms.RadioButton();
            this.radTypeA1 = new System.Windows.Forms.RadioButton();
            this.pnlCertificate = new System.Windows.Forms.GroupBox();
            this.pnlSelectedCertficate = new System.Windows.Forms.GroupBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.lblName = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lblNfeType = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.pictureAppLogo = new System.Windows.Forms.PictureBox();
            this.pnlButtons.SuspendLayout();
            this.pnlCertificate.SuspendLayout();
            this.pnlSelectedCertficate.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureAppLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.pBarStatus);
            this.pnlButtons.Controls.Add(this.lblStatus);
            this.pnlButtons.Controls.Add(this.btnAction);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(0, 330);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(500, 53);
            this.pnlButtons.TabIndex = 5;
            this.pnlButtons.TabStop = false;
            // 
            // pBarStatus
            // 
            this.pBarStatus.Location = new System.Drawing.Point(15, 33);
            this.pBarStatus.Name = "pBarStatus";
            this.pBarStatus.Size = new System.Drawing.Size(211, 11);
            this.pBarStatus.TabIndex = 3;
            // 
            // lblStatus
            // 
            this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStatus.Location = new System.Drawing.Point(12, 14);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(255, 13);
            this.lblStatus.TabIndex = 2;
            this.lblStatus.Text = "[status]";
            // 
            // btnAction
            // 
            this.btnAction.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnAction.Image = global::CyraRel.Properties.Resources.confirm_16x16;
            this.btnAction.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnAction.Location = new System.Drawing.Point(273, 15);
            this.btnAction.Name = "btnAction";
            this.btnAction.Size = new System.Drawing.Size(109, 28);
            this.btnAction.TabIndex = 1;
            this.btnAction.Text = "Enviar nota";
            this.btnAction.UseVisualStyleBackColor = true;
            this.btnAction.Click += new System.EventHandler(this.btnAction_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Image = global::CyraRel.Properties.Resources.cancel_16x16;
            this.btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancel.Location = new System.Drawing.Point(388, 15);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(99, 28);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancelar";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSelectCertificate
            // 
            this.btnSelectCertificate.Location = new System.Drawing.Point(156, 56);
            this.btnSelectCertificate.Name = "btnSelectCertificate";
            this.btnSelectCertificate.Size = new System.Drawing.Size(142, 34);
            this.btnSelectCertificate.TabIndex = 6;
            this.btnSelectCertificate.Text = "Selecionar certificado...";
            this.btnSelectCertificate.UseVisualStyleBackColor = true;
            this.btnSelectCertificate.Click += new System.EventHandler(this.btnSelectCertificate_Click);
            // 
            // radTypeA3
            // 
            this.radTypeA3.AutoSize = true;
            this.radTypeA3.Checked = true;
            this.radTypeA3.Location = new System.Drawing.Point(24, 31);
            this.radTypeA3.Name = "radTypeA3";
            this.radTypeA3.Size = new System.Drawing.Size(78, 17);
            this.radTypeA3.TabIndex = 7;
            this.radTypeA3.TabStop = true;
            this.radTypeA3.Text = "A3 (Token)";
            this.radTypeA3.UseVisualStyleBackColor = true;
            // 
            // radTypeA1
            // 
            this.radTypeA1.AutoSize = true;
            this.radTypeA1.Location = new System.Drawing.Point(24, 65);
            this.radTypeA1.Name = "radTypeA1";
            this.radTypeA1.Size = new System.Drawing.Size(83, 17);
            this.radTypeA1.TabIndex = 7;
            this.radTypeA1.Text = "A1 (Arquivo)";
            this.radTypeA1.UseVisualStyleBackColor = true;
            // 
            // pnlCertificate
            // 
            this.pnlCertificate.Controls.Add(this.pnlSelectedCertficate);
            this.pnlCertificate.Controls.Add(this.radTypeA3);
            this.pnlCertificate.Controls.Add(this.btnSelectCertificate);
            this.pnlCertificate.Controls.Add(this.radTypeA1);
            this.pnlCertificate.Location = new System.Drawing.Point(15, 125);
            this.pnlCertificate.Name = "pnlCertificate";
            this.pnlCertificate.Size = new System.Drawing.Size(472, 192);
            this.pnlCertificate.TabIndex = 8;
            this.pnlCertificate.TabStop = false;
            this.pnlCertificate.Text = "Tipo de certificado";
            // 
            // pnlSelectedCertficate
            // 
            this.pnlSelectedCertficate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlSelectedCertficate.Controls.Add(this.checkBox1);
            this.pnlSelectedCertficate.Controls.Add(this.lblName);
            this.pnlSelectedCertficate.Controls.Add(this.pictureBox2);
            this.pnlSelectedCertficate.Location = new System.Drawing.Point(24, 107);
            this.pnlSelectedCertficate.Name = "pnlSelectedCertficate";
            this.pnlSelectedCertficate.Size = new System.Drawing.Size(428, 79);
            this.pnlSelectedCertficate.TabIndex = 9;
            this.pnlSelectedCertficate.TabStop = false;
            this.pnlSelectedCertficate.Text = "Certificado";
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(6, 57);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(163, 17);
            this.checkBox1.TabIndex = 3;
            this.checkBox1.Text = "Salvar seleção de certificado";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // lblName
            // 
            this.lblName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblName.Location = new System.Drawing.Point(53, 18);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(369, 44);
            this.lblName.TabIndex = 1;
            this.lblName.Text = "[name]";
            // 
            // pictureBox2
            // 
            this.pictureBox2.Image = global::CyraRel.Properties.Resources.certificate_32x32;
            this.pictureBox2.Location = new System.Drawing.Point(6, 19);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(39, 32);
            this.pictureBox2.TabIndex = 0;
            this.pictureBox2.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 91);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Tipo de Nota:";
            // 
            // lblNfeType
            // 
            this.lblNfeType.AutoSize = true;
            this.lblNfeType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNfeType.Location = new System.Drawing.Point(90, 91);
            this.lblNfeType.Name = "lblNfeType";
            this.lblNfeType.Size = new System.Drawing.Size(41, 13);
            this.lblNfeType.TabIndex = 10;
            this.lblNfeType.Text = "label2";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BackColor = System.Drawing.Color.DarkGray;
            this.panel1.Location = new System.Drawing.Point(0, 67);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(500, 2);
            this.panel1.TabIndex = 12;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(12, 47);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(226, 14);
            this.label2.TabIndex = 13;
            this.label2.Text = "Emissor de Nota Fiscal Eletrônica";
            // 
            // pictureAppLogo
            // 
            this.pictureAppLogo.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.pictureAppLogo.Image = global::CyraRel.Properties.Resources.placeholder_130x60;
            this.pictureAppLogo.Location = new System.Drawing.Point(364, 3);
            this.pictureAppLogo.Name = "pictureAppLogo";
            this.pictureAppLogo.Size = new System.Drawing.Size(130, 60);
            this.pictureAppLogo.TabIndex = 14;
            this.pictureAppLogo.TabStop = false;
            // 
            // SendForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(500, 383);
            this.ControlBox = false;
            this.Controls.Add(this.pictureAppLogo);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.lblNfeType);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pnlCertificate);
            this.Controls.Add(this.pnlButtons);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SendForm";
            this.Text = "Emissor de Nota Fiscal Eletrônica";
            this.Load += new System.EventHandler(this.SendForm_Load);
            this.pnlButtons.ResumeLayout(false);
            this.pnlCertificate.ResumeLayout(false);
            this.pnlCertificate.PerformLayout();
            this.pnlSelectedCertficate.ResumeLayout(false);
            this.pnlSelectedCertficate.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureAppLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox pnlButtons;
        private System.Windows.Forms.Button btnAction;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnSelectCertificate;
        private System.Windows.Forms.RadioButton radTypeA3;
        private System.Windows.Forms.RadioButton radTypeA1;
        private System.Windows.Forms.GroupBox pnlCertificate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblNfeType;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ProgressBar pBarStatus;
        private System.Windows.Forms.GroupBox pnlSelectedCertficate;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.PictureBox pictureAppLogo;
    }
}
