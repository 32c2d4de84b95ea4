using System.Collections.Generic;
using System.Windows.Forms;
using System;
using System.Reflection;
using XMoveData;

namespace CommMethod
{
    public partial class ComManager : UserControl
    {
        #region 控件初始化

        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        public ComboBox ComMethodList;
        private Label label1;
        private Label label2;
        public ComboBox comboBoxPortList;
        private Button buttonSearchPort;
        private Button buttonOpenPort;
        private Button buttonClosePort;
        private Label label3;
        private Label labelComSatus;
        private AxMSCommLib.AxMSComm axMSComm1;
        private Label label4;
        private Panel panelComm;
        #endregion

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ComManager));
            this.ComMethodList = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxPortList = new System.Windows.Forms.ComboBox();
            this.buttonSearchPort = new System.Windows.Forms.Button();
            this.buttonOpenPort = new System.Windows.Forms.Button();
            this.buttonClosePort = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.labelComSatus = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.axMSComm1 = new AxMSCommLib.AxMSComm();
            this.panelComm = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.axMSComm1)).BeginInit();
            this.SuspendLayout();
            // 
            // ComMethodList
            // 
            this.ComMethodList.FormattingEnabled = true;
            this.ComMethodList.Location = new System.Drawing.Point(86, 31);
            this.ComMethodList.Name = "ComMethodList";
            this.ComMethodList.Size = new System.Drawing.Size(121, 20);
            this.ComMethodList.TabIndex = 0;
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
            this.label1.Text = "通信方法";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.label2.Location = new System.Drawing.Point(13, 65);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "可用端口";
            // 
            // comboBoxPortList
            // 
            this.comboBoxPortList.FormattingEnabled = true;
            this.comboBoxPortList.Location = new System.Drawing.Point(86, 62);
            this.comboBoxPortList.Name = "comboBoxPortList";
            this.comboBoxPortList.Size = new System.Drawing.Size(120, 20);
            this.comboBoxPortList.TabIndex = 3;
            this.comboBoxPortList.SelectedIndexChanged += new System.EventHandler(this.comboBoxPortList_SelectedIndexChanged);
            // 
            // buttonSearchPort
            // 
            this.buttonSearchPort.Location = new System.Drawing.Point(15, 88);
            this.buttonSearchPort.Name = "buttonSearchPort";
            this.buttonSearchPort.Size = new System.Drawing.Size(90, 35);
            this.buttonSearchPort.TabIndex = 4;
            this.buttonSearchPort.Text = "切换模式";
            this.buttonSearchPort.UseVisualStyleBackColor = true;
            this.buttonSearchPort.Click += new System.EventHandler(this.buttonSearchPort_Click);
            // 
            // buttonOpenPort
            // 
            this.buttonOpenPort.BackColor = System.Drawing.SystemColors.Control;
            this.buttonOpenPort.Location = new System.Drawing.Point(124, 88);
            this.buttonOpenPort.Name = "buttonOpenPort";
            this.buttonOpenPort.Size = new System.Drawing.Size(82, 35);
            this.buttonOpenPort.TabIndex = 5;
            this.buttonOpenPort.Text = "开启";
            this.buttonOpenPort.UseVisualStyleBackColor = false;
            this.buttonOpenPort.Click += new System.EventHandler(this.buttonOpenPort_Click);
            // 
            // buttonClosePort
            // 
            this.buttonClosePort.Location = new System.Drawing.Point(222, 88);
            this.buttonClosePort.Name = "buttonClosePort";
            this.buttonClosePort.Size = new System.Drawing.Size(84, 35);
            this.buttonClosePort.TabIndex = 6;
            this.buttonClosePort.Text = "关闭";
            this.buttonClosePort.UseVisualStyleBackColor = true;
            this.buttonClosePort.Click += new System.EventHandler(this.buttonClosePort_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.Transparent;
            this.label3.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.label3.Location = new System.Drawing.Point(242, 37);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(53, 12);
            this.label3.TabIndex = 7;
            this.label3.Text = "通信状态";
            // 
            // labelComSatus
            // 
            this.labelComSatus.AutoSize = true;
            this.labelComSatus.BackColor = System.Drawing.Color.Transparent;
            this.labelComSatus.ForeColor = System.Drawing.SystemColors.ButtonFace;
            this.labelComSatus.Location = new System.Drawing.Point(242, 65);
            this.labelComSatus.Name = "labelComSatus";
            this.labelComSatus.Size = new System.Drawing.Size(53, 12);
            this.labelComSatus.TabIndex = 8;
            this.labelComSatus.Text = "通信状态";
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
            this.label4.TabIndex = 11;
            this.label4.Text = "Communication Manager";
            // 
            // axMSComm1
            // 
            this.axMSComm1.Enabled = true;
            this.axMSComm1.Location = new System.Drawing.Point(352, 110);
            this.axMSComm1.Name = "axMSComm1";
            this.axMSComm1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axMSComm1.OcxState")));
            this.axMSComm1.Size = new System.Drawing.Size(38, 38);
            this.axMSComm1.TabIndex = 10;
            // 
            // panelComm
            // 
            this.panelComm.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.panelComm.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelComm.Location = new System.Drawing.Point(0, 174);
            this.panelComm.Name = "panelComm";
            this.panelComm.Size = new System.Drawing.Size(416, 184);
            this.panelComm.TabIndex = 12;
            // 
            // ComManager
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.Controls.Add(this.panelComm);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.axMSComm1);
            this.Controls.Add(this.labelComSatus);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.buttonClosePort);
            this.Controls.Add(this.buttonOpenPort);
            this.Controls.Add(this.buttonSearchPort);
            this.Controls.Add(this.comboBoxPortList);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.ComMethodList);
            this.Name = "ComManager";
            this.Size = new System.Drawing.Size(416, 358);
            ((System.ComponentModel.ISupportInitialize)(this.axMSComm1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        #region 属性
        public int SelectPortIndex;

        public ICommMethod CurrentCommMethod;
        public NodeListClass thisNodeListClass;//节点集合对象
        public List<string> AvailableCommList
        {
            get { 
                List<string>Result=new List<string>();
                System.Reflection.Assembly localAssembly = System.Reflection.Assembly.LoadFrom(Application.StartupPath+"\\CommMethod.dll");

                foreach (Type CommMethodApplication in localAssembly.GetTypes())
                {
                    if (CommMethodApplication.GetInterface("ICommMethod") != null && !CommMethodApplication.IsAbstract&&CommMethodApplication.Name!="UartMethod")//获取实现ICommMethod的类
                    {
                        object instanceCommMethodApplication = Activator.CreateInstance(CommMethodApplication);
                        ICommMethod commMethodInstance = instanceCommMethodApplication as ICommMethod;
                        if (commMethodInstance != null)
                        {
                            Result.Add(commMethodInstance.GetType().FullName);
                        }
                    }
                }

                return Result; }
        }//通信方法列表
        #endregion



    }
}
