/*
 * A Windows Forms control that lays out three panels (communication, node list, program) and runs
 * them together. The constructor gives every panel one shared node list. StartProcess enables the
 * main timer, configures node work modes and starts node control; after that, each Maintimer tick
 * advances the current program and a one-second timer polls node packet-loss rates. StopProcess
 * closes the port, disables both timers and closes the program. The isStarted flag limits the
 * start and stop buttons so each acts only from the opposite state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.IO.Ports;
using CommMethod;
using XMoveData;
using ProgramLib;

namespace MainPocessor
{
	public class XMangaer: UserControl{
	public Thread BasicThread;
	ComManager comManager;
	XNodeManager xNodeManager1;
	Button buttonSTART;
	XSystemData SystemData = new XSystemData();
	System.Windows.Forms.Timer Maintimer;
	private System.ComponentModel.IContainer components;
	private Label label1;
	private Label label2;
	ProgramManager programManager1;
	Button buttonSTOP;
	System.Windows.Forms.Timer PacketLosetimer;
	/// <summary>
	/// Becomes true only after StartProcess finds a program, and false again at the end of
	/// StopProcess.
	/// </summary>
	public bool isStarted;
		


		public XMangaer()
		{
			InitializeComponent();
			// The three panels must share one node list object, so this wiring has to follow
			// InitializeComponent, which creates them.
			comManager.thisNodeListClass = xNodeManager1.thisNodeListClass;
			programManager1.thisNodeListClass = xNodeManager1.thisNodeListClass;
			programManager1.mainTimer = Maintimer;
			// ReflectCreatePart runs only after the node list and main timer are assigned above.
			comManager.ReflectCreatePart();
			programManager1.ReflectCreatePart();
			isStarted = false;

		}

		public bool StartProcess()
		{
			// Without a selected program nothing starts and isStarted stays false.
			if(programManager1.CurrentProgram == null) return false;
			// Maintimer is enabled before node setup, but its ticks are handled on this UI thread
			// and cannot fire until this method returns.
			Maintimer.Enabled = true;
			programManager1.CurrentProgram.ConfigNodeWorkMode();
			comManager.CurrentCommMethod.NodeControlMethod();
			PacketLosetimer.Enabled = true;
			isStarted = true;

			return true;

		}

		/// <summary>
		/// This is reached through buttonSTOP only while isStarted is true, which StartProcess sets
		/// only after finding a non-null CurrentProgram.
		/// </summary>
		public bool StopProcess()
		{
			comManager.CurrentCommMethod.CloseCurrentPort();
			PacketLosetimer.Enabled = false;
			Maintimer.Enabled = false;
			programManager1.CurrentProgram.CloseProgram();

			if (BasicThread != null) BasicThread.Abort();

			isStarted = false;

			return true;
		}



		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XMangaer));
			this.buttonSTART = new System.Windows.Forms.Button();
			this.Maintimer = new System.Windows.Forms.Timer(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.PacketLosetimer = new System.Windows.Forms.Timer(this.components);
			this.comManager = new CommMethod.ComManager();
			this.programManager1 = new ProgramLib.ProgramManager();
			this.xNodeManager1 = new XMoveData.XNodeManager();
			this.buttonSTOP = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonSTART
			// 
			this.buttonSTART.Location = new System.Drawing.Point(625, 420);
			this.buttonSTART.Name = "buttonSTART";
			this.buttonSTART.Size = new System.Drawing.Size(86, 37);
			this.buttonSTART.TabIndex = 3;
			this.buttonSTART.Text = "开始！";
			this.buttonSTART.UseVisualStyleBackColor = true;
			this.buttonSTART.Click += new System.EventHandler(this.buttonSTART_Click);
			// 
			// Maintimer
			// 
			this.Maintimer.Tick += new System.EventHandler(this.Maintimer_Tick);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Newtown", 36F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.ForeColor = System.Drawing.Color.White;
			this.label1.Location = new System.Drawing.Point(21, 386);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(224, 57);
			this.label1.TabIndex = 4;
			this.label1.Text = "X-MOVE";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Font = new System.Drawing.Font("Newtown", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
			this.label2.Location = new System.Drawing.Point(16, 443);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(239, 35);
			this.label2.TabIndex = 5;
			this.label2.Text = "Android Edition";
			// 
			// PacketLosetimer
			// 
			this.PacketLosetimer.Interval = 1000;
			this.PacketLosetimer.Tick += new System.EventHandler(this.PacketLosetimer_Tick);
			// 
			// comManager
			// 
			this.comManager.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("comManager.BackgroundImage")));
			this.comManager.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.comManager.Location = new System.Drawing.Point(269, 3);
			this.comManager.Name = "comManager";
			this.comManager.Size = new System.Drawing.Size(338, 358);
			this.comManager.TabIndex = 0;
			// 
			// programManager1
			// 
			this.programManager1.Location = new System.Drawing.Point(613, 0);
			this.programManager1.Name = "programManager1";
			this.programManager1.Size = new System.Drawing.Size(415, 358);
			this.programManager1.TabIndex = 6;
			// 
			// xNodeManager1
			// 
			this.xNodeManager1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("xNodeManager1.BackgroundImage")));
			this.xNodeManager1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.xNodeManager1.Location = new System.Drawing.Point(3, 3);
			this.xNodeManager1.Name = "xNodeManager1";
			this.xNodeManager1.Size = new System.Drawing.Size(260, 355);
			this.xNodeManager1.TabIndex = 1;
			this.xNodeManager1.Load += new System.EventHandler(this.xNodeManager1_Load);
			// 
			// buttonSTOP
			// 
			this.buttonSTOP.Location = new System.Drawing.Point(750, 420);
			this.buttonSTOP.Name = "buttonSTOP";
			this.buttonSTOP.Size = new System.Drawing.Size(86, 37);
			this.buttonSTOP.TabIndex = 7;
			this.buttonSTOP.Text = "结束";
			this.buttonSTOP.UseVisualStyleBackColor = true;
			this.buttonSTOP.Click += new System.EventHandler(this.buttonSTOP_Click);
			// 
			// XMangaer
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(46)))), ((int)(((byte)(46)))), ((int)(((byte)(46)))));
			this.Controls.Add(this.buttonSTOP);
			this.Controls.Add(this.comManager);
			this.Controls.Add(this.programManager1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonSTART);
			this.Controls.Add(this.xNodeManager1);
			this.Name = "XMangaer";
			this.Size = new System.Drawing.Size(1053, 537);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// The combo box is cleared before refilling, so repeated searches replace the port entries
		/// instead of duplicating them.
		/// </summary>
		void buttonSearchPort_Click(object sender, EventArgs e)
		{
			comManager.CurrentCommMethod.GetPortList();
			comManager. comboBoxPortList.Items.Clear();
			comManager.comboBoxPortList.Items.AddRange(comManager.CurrentCommMethod.Portlist.ToArray());
		}


		private void xNodeManager1_Load(object sender, EventArgs e)
		{

		}

		private void buttonSTART_Click(object sender, EventArgs e)
		{
			if(!isStarted) StartProcess();
		}

		private void Maintimer_Tick(object sender, EventArgs e)
		{
			// Each tick runs one step of the current program, at the Maintimer interval set by the
			// program manager or the default.
			programManager1.CurrentProgram.ProgramProcess();
		}

		private void PacketLosetimer_Tick(object sender, EventArgs e)
		{
			// Runs every 1000 ms while started.
			xNodeManager1.thisNodeListClass.GetNodeLosePacketRate();
		}

		private void buttonSTOP_Click(object sender, EventArgs e)
		{
			if(isStarted) StopProcess();
		}


	}
}
