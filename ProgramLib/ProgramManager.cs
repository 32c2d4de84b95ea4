using System;
using System.Collections.Generic;
using System.Windows.Forms;
using XMoveData;

namespace ProgramLib
{
    public partial class ProgramManager : UserControl
    {
        public ProgramManager()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a fresh instance of the selected program, gives it the node list, sets the main
        /// timer's interval and shows the program's panel.
        /// </summary>
        private void buttonLoadProgram_Click(object sender, EventArgs e)
        {
            if (ProgramList.SelectedIndex < 0)
                return;

            //程序生成
            CurrentProgram = (IProgram)Activator.CreateInstance(AvailableProgramList[ProgramList.SelectedIndex]);
            CurrentProgram.thisNodeListClass = thisNodeListClass;
            mainTimer.Interval = XMove_Config.MainProcessTimerInteval;

            panelProgram.Controls.Clear();
            Control panelInstance = CurrentProgram as Control;
            if (panelInstance != null)
            {
                panelProgram.Controls.Add(panelInstance);
            }
            labelProgramStatus.Text = "程序已加载";
        }

        /// <summary>
        /// Lists every program of this assembly, in the same order as AvailableProgramList.
        /// </summary>
        public void ReflectCreatePart()
        {
            labelProgramStatus.Text = "程序未加载";

            foreach (Type ProgramType in typeof(ProgramManager).Assembly.GetTypes())
            {
                if (typeof(IProgram).IsAssignableFrom(ProgramType) && !ProgramType.IsAbstract && !ProgramType.IsInterface)//获取实现IProgram的类
                {
                    AvailableProgramList.Add(ProgramType);
                    ProgramList.Items.Add(((IProgram)Activator.CreateInstance(ProgramType)).PublicName);
                }
            }
        }

        #region 属性
        public IProgram CurrentProgram;
        public NodeListClass thisNodeListClass;//节点集合对象
        public Timer mainTimer;
        public List<Type> AvailableProgramList = new List<Type>();//程序列表
        #endregion
    }
}
