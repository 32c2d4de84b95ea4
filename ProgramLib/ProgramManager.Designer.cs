using System.Windows.Forms;

namespace ProgramLib
{
    partial class ProgramManager
    {
        #region 控件初始化

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public ComboBox ProgramList;
        private Label label1;
        public Button buttonLoadProgram;
        private Label label3;
        private Label labelProgramStatus;
        private Label label4;
        private Panel panelProgram;
        #endregion

        private void InitializeComponent()
        {
            this.ProgramList = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonLoadProgram = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.labelProgramStatus = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.panelProgram = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // ProgramList
            // 
            this.ProgramList.FormattingEnabled = true;
            this.ProgramList.Location = new System.Drawing.Point(86, 31);
            this.ProgramList.Name = "ProgramList";
            this.ProgramList.Size = new System.Drawing.Size(121, 20);
            this.ProgramList.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.label1.Location = new System.Drawing.Point(13, 34);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "可用程序";
            // 
            // buttonLoadProgram
            // 
            this.buttonLoadProgram.Location = new System.Drawing.Point(15, 88);
            this.buttonLoadProgram.Name = "buttonLoadProgram";
            this.buttonLoadProgram.Size = new System.Drawing.Size(90, 35);
            this.buttonLoadProgram.TabIndex = 2;
            this.buttonLoadProgram.Text = "加载程序";
            this.buttonLoadProgram.UseVisualStyleBackColor = true;
            this.buttonLoadProgram.Click += new System.EventHandler(this.buttonLoadProgram_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.label3.Location = new System.Drawing.Point(242, 37);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.TabIndex = 3;
            this.label3.Text = "程序状态";
            // 
            // labelProgramStatus
            // 
            this.labelProgramStatus.AutoSize = true;
            this.labelProgramStatus.BackColor = System.Drawing.Color.Transparent;
            this.labelProgramStatus.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.labelProgramStatus.Location = new System.Drawing.Point(242, 65);
            this.labelProgramStatus.Name = "labelProgramStatus";
            this.labelProgramStatus.Size = new System.Drawing.Size(53, 12);
            this.labelProgramStatus.TabIndex = 4;
            this.labelProgramStatus.Text = "程序状态";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.Transparent;
            this.label4.Font = new System.Drawing.Font("Newtown", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.label4.Location = new System.Drawing.Point(24, 143);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(271, 25);
            this.label4.TabIndex = 5;
            this.label4.Text = "Program Manager";
            // 
            // panelProgram
            // 
            this.panelProgram.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.panelProgram.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelProgram.Location = new System.Drawing.Point(0, 174);
            this.panelProgram.Name = "panelProgram";
            this.panelProgram.Size = new System.Drawing.Size(415, 184);
            this.panelProgram.TabIndex = 6;
            // 
            // ProgramManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelProgram);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.labelProgramStatus);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.buttonLoadProgram);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ProgramList);
            this.Name = "ProgramManager";
            this.Size = new System.Drawing.Size(415, 358);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
