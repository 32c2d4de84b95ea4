namespace ProgramLib
{
    partial class NodeDataProgram
    {
        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.TextBox textBoxNodeData;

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
            this.textBoxNodeData = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBoxNodeData
            // 
            this.textBoxNodeData.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.textBoxNodeData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxNodeData.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.textBoxNodeData.Location = new System.Drawing.Point(0, 0);
            this.textBoxNodeData.Multiline = true;
            this.textBoxNodeData.Name = "textBoxNodeData";
            this.textBoxNodeData.ReadOnly = true;
            this.textBoxNodeData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxNodeData.Size = new System.Drawing.Size(415, 184);
            this.textBoxNodeData.TabIndex = 0;
            this.textBoxNodeData.WordWrap = false;
            // 
            // NodeDataProgram
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxNodeData);
            this.Name = "NodeDataProgram";
            this.Size = new System.Drawing.Size(415, 184);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
