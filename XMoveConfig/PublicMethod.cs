/*
 * Converts numbers to and from byte arrays and starts external programs. The integer encoders
 * write the lowest byte first, the float and double encoders copy memory order, and the decoders
 * read values back through BitConverter at an offset. The launchers start a process, release the
 * handle without waiting for it, and show any start error in a message box.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace XMoveConfig
{
    public class PublicMethod
    {
        /// <summary>
        /// Masks and shifts each byte out, lowest first: 0x12345678 gives {0x78, 0x56, 0x34, 0x12},
        /// and -1 gives four 0xFF bytes.
        /// </summary>
        public static byte[] IntToByte(int i)
        {
            byte[] array = new byte[4];
            array[0] = (byte)(0xFF & i);
            array[1] = (byte)((0xFF00 & i) >> 8);
            array[2] = (byte)((0xFF0000 & i) >> 16);
            array[3] = (byte)((0xFF000000 & i) >> 24);
            return array;
        }


        /// <summary>
        /// Same layout in two bytes: 0x1234 gives {0x34, 0x12}.
        /// </summary>
        public static byte[] ShortToByte(ushort i)
        {
            byte[] array = new byte[2];
            array[0] = (byte)(0xFF & i);
            array[1] = (byte)((0xFF00 & i) >> 8);
            return array;
        }
        /// <summary>
        /// Copies the float's four bytes in memory order, so the result follows the machine's
        /// endianness, which is the order ByteToFloat expects when reading them back. Needs unsafe
        /// code enabled in the project.
        /// </summary>
        public static unsafe byte[] FloatToByte(float data)
        {

            byte* pfloat = (byte*)(&data);
            byte[] bytes = new byte[4];
            for (int i = 0; i < sizeof(float); i++)
                bytes[i] = *pfloat++;
            return bytes;
        }
        public unsafe static byte[] DoubleTobyte(double value)
        {
            byte* pDouble = (byte*)(&value);
            byte[] bytes = new byte[sizeof(double)]; //定义一个双精度浮点数组大小为 8
            //通过循环给定义的数组赋值
            for (int i = 0; i < sizeof(double); i++)
                bytes[i] = *pDouble++;  //逐字节赋值
            return bytes;
        }


        /// <summary>
        /// Always reads from offset 0, so b needs at least eight bytes.
        /// </summary>
        public static double ByteToDouble(byte[] b)                                         //返回double
        {
            return System.BitConverter.ToDouble(b, 0);
        }
        public static float ByteToFloat(byte[] b, int offset)
        {
            return System.BitConverter.ToSingle(b, offset);
        }
        /// <summary>
        /// Reads a signed 16-bit value and widens it to double.
        /// </summary>
        public static double ByteToShort(byte[] b, int offset)                             //返回double
        {
            return System.BitConverter.ToInt16(b, offset);
        }
        public static double ByteToInt(byte[] b, int offset)                               //返回double
        {
            return System.BitConverter.ToInt32(b, offset);
        }
        /// <summary>
        /// Returns true once Start succeeds; Dispose frees only this Process object and leaves the
        /// started program running. A failure such as a missing file shows the exception and
        /// returns false.
        /// </summary>
        public static bool ProgramRun(string mDirectory, string mPro)
        {
            Process RunPGR = new Process();
            RunPGR.StartInfo.FileName = mPro;
            RunPGR.StartInfo.WorkingDirectory = mDirectory;

            try
            {
                RunPGR.Start();
                RunPGR.Dispose();
                return true;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("运行程序出错！" + ex.ToString(), "出错信息", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return false;
        }
        public static void LargeProgramRun(string mDirectory, string mPro)
        {
            Process RunPGR = new Process();
            RunPGR.StartInfo.FileName = mPro;
            RunPGR.StartInfo.WorkingDirectory = mDirectory;

            try
            {
                RunPGR.Start();
                RunPGR.Dispose();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("运行程序出错！" + ex.ToString(), "出错信息", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Process.Start can return null when it starts no new process, hence the check before
        /// Dispose.
        /// </summary>
        public static void ProgramRun(string mPro)
        {
            try
            {
                Process myProcess = Process.Start(mPro);
                if (myProcess != null) myProcess.Dispose();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show("运行程序出错！" + ex.ToString(), "出错信息", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
