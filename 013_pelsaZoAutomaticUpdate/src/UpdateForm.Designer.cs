namespace pelsaZo.AutomaticUpdate
{
    partial class UpdateForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateForm));
            this.updateProgressBar = new System.Windows.Forms.ProgressBar();
            this.updateLabel = new System.Windows.Forms.Label();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.logo = new System.Windows.Forms.PictureBox();
            ( (System.ComponentModel.ISupportInitialize)( this.logo ) ).BeginInit();
            this.SuspendLayout();
            // 
            // updateProgressBar
            // 
            this.updateProgressBar.Location = new System.Drawing.Point(21, 202);
            this.updateProgressBar.Margin = new System.Windows.Forms.Padding(4);
            this.updateProgressBar.Name = "updateProgressBar";
            this.updateProgressBar.Size = new System.Drawing.Size(402, 27);
            this.updateProgressBar.TabIndex = 0;
            this.updateProgressBar.Value = 1;
            // 
            // updateLabel
            // 
            this.updateLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ));
            this.updateLabel.Location = new System.Drawing.Point(56, 166);
            this.updateLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.updateLabel.Name = "updateLabel";
            this.updateLabel.Size = new System.Drawing.Size(343, 30);
            this.updateLabel.TabIndex = 1;
            this.updateLabel.Text = "Progress";
            this.updateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(ProcessUpdateStatus);
            // 
            // logo
            // 
            this.logo.Image = global::pelsaZo.AutomaticUpdate.Properties.Resources.logo_image;
            this.logo.Location = new System.Drawing.Point(16, 0);
            this.logo.Margin = new System.Windows.Forms.Padding(4);
            this.logo.Name = "logo";
            this.logo.Size = new System.Drawing.Size(407, 162);
            this.logo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.logo.TabIndex = 2;
            this.logo.TabStop = false;
            // 
            // UpdateForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(440, 248);
            this.ControlBox = false;
            this.Controls.Add(this.logo);
            this.Controls.Add(this.updateLabel);
            this.Controls.Add(this.updateProgressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ( (System.Drawing.Icon)( resources.GetObject("$this.Icon") ) );
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateForm";
            this.Text = "Updating pelsaZo...";
            ( (System.ComponentModel.ISupportInitialize)( this.logo ) ).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ProgressBar updateProgressBar;
        private System.Windows.Forms.Label updateLabel;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.PictureBox logo;
    }
}
