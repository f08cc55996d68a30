namespace iHelp
{
    partial class frmDetails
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
            if (disposing && components != null)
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
            this.UnitDetails = new System.Windows.Forms.RichTextBox();
            this.btnDone = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // UnitDetails
            // 
            this.UnitDetails.BackColor = System.Drawing.Color.White;
            this.UnitDetails.Font = new System.Drawing.Font("Cambria", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.UnitDetails.Location = new System.Drawing.Point(16, 15);
            this.UnitDetails.Margin = new System.Windows.Forms.Padding(4);
            this.UnitDetails.Name = "UnitDetails";
            this.UnitDetails.ReadOnly = true;
            this.UnitDetails.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
            this.UnitDetails.Size = new System.Drawing.Size(345, 292);
            this.UnitDetails.TabIndex = 0;
            this.UnitDetails.Text = "";
            // 
            // btnDone
            // 
            this.btnDone.Location = new System.Drawing.Point(260, 318);
            this.btnDone.Name = "btnDone";
            this.btnDone.Size = new System.Drawing.Size(101, 23);
            this.btnDone.TabIndex = 1;
            this.btnDone.Text = "Done";
            this.btnDone.UseVisualStyleBackColor = true;
            this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
            // 
            // frmDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(376, 353);
            this.Controls.Add(this.btnDone);
            this.Controls.Add(this.UnitDetails);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximumSize = new System.Drawing.Size(394, 400);
            this.MinimumSize = new System.Drawing.Size(394, 400);
            this.Name = "Details";
            this.Text = "Details";
            this.ResumeLayout(false);

        }
            
        #endregion

        private System.Windows.Forms.RichTextBox UnitDetails;
        private System.Windows.Forms.Button btnDone;
    }
}
