/*
 * Decodes sensor packets from a set of body-worn and phone nodes into per-node readings.
 * NodeListClass holds one node object per NodeID value. NewDataProcess takes the node ID from byte
 * 0 of each packet and passes the packet to that node's NodePacketProcess, which checks the packet
 * length and, for some node types, the work-mode byte, then scales the raw bytes and counts the
 * packet. NodeWorkMode packs a node's state, picker mode and refresh speed into one byte.
 * SetAllNodeToWorkMode must run before XNodeMEMS-based nodes accept packets and before work-mode
 * bytes or packet rates are read. XMove_Config holds the byte offsets the decoders use.
 */
using System;
using System.Collections.Generic;
using XMoveConfig;

namespace XMoveData
{
    /// <summary>
    /// Work mode packed as one byte: bits 0-3 refresh speed, bits 4-5 picker mode, bits 6-7 basic
    /// state. The defaults pack to 0xA7: Speed132 (7) + PatMode (2 &lt;&lt; 4 = 32) + StaticSleep
    /// (2 &lt;&lt; 6 = 128) = 167.
    /// </summary>
    public class NodeWorkMode
    {
        public BasicState thisBasicState = BasicState.StaticSleep;
        public ReceivePickerMode thisReceivePickerMode = ReceivePickerMode.PatMode;
        public NodeFreshSpeed thisNodeFreshSpeed = NodeFreshSpeed.Speed132;
        public NodeWorkMode()
        {
        }
        public NodeWorkMode(BasicState itemBasicState)
        {
            this.thisBasicState = itemBasicState;
        }
        public NodeWorkMode(BasicState itemBasicState, ReceivePickerMode itemReceivePickerMode, NodeFreshSpeed itemNodeFreshSpeed)
        {
            this.thisBasicState = itemBasicState;
            this.thisNodeFreshSpeed = itemNodeFreshSpeed;
            this.thisReceivePickerMode = itemReceivePickerMode;
        }
        /// <summary>
        /// Inverse of WorkModeToByte; 0xA7 decodes back to Speed132, PatMode and StaticSleep. Low
        /// nibbles 8 to 15 give speed values with no named member.
        /// </summary>
        public NodeWorkMode(Byte item)
        {
            this.thisNodeFreshSpeed = (NodeFreshSpeed)(item & 0x0F);
            this.thisBasicState = (BasicState)((item & 0xC0) >> 6);
            this.thisReceivePickerMode = (ReceivePickerMode)((item & 0x30) >> 4);
        }
        public Byte WorkModeToByte()
        {
            int itemByte = 0;
            itemByte = ((int)thisNodeFreshSpeed) + ((int)thisReceivePickerMode << 4) + ((int)thisBasicState << 6);
            return (Byte)itemByte;
        }
        /// <summary>
        /// Expected packets per second at the current speed, used as the divisor in
        /// GetNodeLosePacketRate: Speed4 means 0.25 per second and Speed132 means 32. A speed with
        /// no case, such as 8 to 15 from the byte constructor, counts as 1.
        /// </summary>
        public float GetRefreshTimePerSecondByWorkMode()
        {
            switch (this.thisNodeFreshSpeed)
            {
                case NodeFreshSpeed.Speed1: return 1f;
                case NodeFreshSpeed.Speed116: return 16f;
                case NodeFreshSpeed.Speed12: return 2f;
                case NodeFreshSpeed.Speed132: return 32f;
                case NodeFreshSpeed.Speed14: return 4f;
                case NodeFreshSpeed.Speed18: return 8f;
                case NodeFreshSpeed.Speed2: return 0.5f;
                case NodeFreshSpeed.Speed4: return 0.25f;
                default: return 1f;
            }
        }
    }
    public class XSystemData
    {
        public double Lag;
        public double Lng;
        public double Height;
        public int SystemID;
        public string UsrName;
        public string UsrPhoneNum;
        public string UsrIP;
        public bool isRunning;
    }
    public class XNode
    {
        public NodeID ID;
        public float PacketLoseRate;
        public bool isRefreshed;
        /// <summary>
        /// Incremented by each accepted packet and cleared by GetNodeLosePacketRate.
        /// </summary>
        public int RefreshTimeCounter = 0;
        /// <summary>
        /// Null until SetAllNodeToWorkMode runs; XNodeMEMS decoding rejects every packet while it
        /// is null.
        /// </summary>
        public NodeWorkMode WorkMode;

        public XNode(NodeID thisID)
        {
            this.ID = thisID;
        }
        /// <summary>
        /// Base version accepts any packet without reading or counting it.
        /// </summary>
        public virtual bool NodePacketProcess(Byte[] Buffer)
        {
            return true;
        }
        /// <summary>
        /// Byte 0 of every packet is the node ID. The cast does no range check, which
        /// NewDataProcess does afterwards, and an empty array throws here.
        /// </summary>
        public static NodeID GetIDByPactet(Byte[] Buffer)
        {
            return (NodeID)(Buffer[0]);
        }
    }
    /// <summary>
    /// Decodes the 16-byte MEMS packet: byte 1 is the work mode, byte 2 carries battery bits, bytes
    /// 4-9 hold three gyro values with the high byte first, and bytes 10-12 and 13-15 give one byte
    /// per acceleration and compass axis.
    /// </summary>
    public class XNodeMEMS : XNode
    {

        public float GyroX;                                                                                 //<!---------------MEMS数据------
        public float GyroY;
        public float GyroZ;
        public float ComX;
        public float ComY;
        public float ComZ;
        public float AccX;
        public float AccY;
        public float AccZ;

        public float RealX;
        public float RealY;
        public float RealZ;
        /// <summary>
        /// Battery bits 6-7 of byte 2 shifted right by 3, so it takes 0, 8, 16 or 24; 0xC0 gives
        /// 24.
        /// </summary>
        public int CellVolunm;

        public XNodeMEMS(NodeID thisID)
            : base(thisID)
        {
        }

        /// <summary>
        /// a is the signed high byte and b the unsigned low byte of a 16-bit value. a=0x01, b=0x10
        /// gives 272 * 0.061 = 16.592. With b=0x90 it gives 0x0190 = 400.
        /// </summary>
        public static float GyroDataTransform(Byte a, Byte b)
        {
            int m = (sbyte)a << 8;
            m += b;
            return 0.061f * m;
        }
        /// <summary>
        /// One-byte form: D1 becomes the high byte over a zero low byte, so D1 = 0x01 gives 256 *
        /// 0.00092 = 0.23552.
        /// </summary>
        public static float CompassDataTransform(Byte D1)
        {
            return CompassDataTransform(D1, 0);
        }
        /// <summary>
        /// D1 is the high byte; the UInt16 to Int16 cast makes the 16 bits signed, so 0xFF38 gives
        /// -200 * 0.00092 = -0.184.
        /// </summary>
        public static float CompassDataTransform(Byte D1, Byte D2)
        {
            UInt16 temp1 = (UInt16)(D1 << 8);
            temp1 += D2;
            Int16 xCom = (Int16)temp1;
            return (xCom * 0.00092f);
        }
        /// <summary>
        /// Decodes a two's-complement value whose sign bit is bit Mode+1 of D1, with Mode+1
        /// magnitude bits in D1 below it and eight more in D2. The result is divided by 25.6, 51.2,
        /// 102.4 or 204.8 for Mode 0 to 3. A Mode outside 0 to 3 throws on the P1 lookup.
        /// </summary>
        public static float AccDataTransform(Byte D1, Byte D2, int Mode)
        {
            Byte[] P1 = new Byte[] { 0x01, 0x03, 0x07, 0x0F };
            Byte[] P2 = new Byte[] { 0x01, 0x02, 0x04, 0x08 };
            Byte Mask = (Byte)(0x01 << (Mode + 1));
            UInt32 UtempAcc = 0;
            // Sign bit clear, so the value is positive: Mode 0 with D1 = 0x01 and D2 = 0x00 gives
            // 256 / 25.6 = 10.
            if (((D1 & Mask) != Mask))
            {
                D1 &= P1[Mode];
                UtempAcc = (UInt32)(D1 << 8);
                UtempAcc += D2;
                return (float)UtempAcc / (float)(25.6 * P2[Mode]);
            }
            {
                D1 = (Byte)~D1;
                D2 = (Byte)~D2;
                D1 &= P1[Mode];
                UtempAcc = (UInt32)(D1 << 8);
                UtempAcc += (UInt32)(D2 + 1);
                return -(float)UtempAcc / (float)(25.6 * P2[Mode]);
            }
        }
        /// <summary>
        /// Treats one byte as the high part of a Mode 1 value over a zero low byte. Bits 0-1 carry
        /// the magnitude, bit 2 is the sign and higher bits are dropped, so 0x01 gives 5 and 0x04
        /// gives -20.
        /// </summary>
        public static float AccDataTransform(Byte D1)
        {
            return AccDataTransform(D1, 0, 1);
        }
        /// <summary>
        /// Rejects any packet that is not exactly 16 bytes long, and rejects all packets until
        /// WorkMode is set and equals byte 1. Byte 3 is not read.
        /// </summary>
        public override bool NodePacketProcess(byte[] buffer)
        {
            //!<-----------如果不是标准MEMS数据大小，则不处理
            if (buffer.Length != 16)
                return false;
            //!<-----------如果模式不匹配，则不处理
            if (WorkMode == null || WorkMode.WorkModeToByte() != buffer[XMove_Config.XMEMS_WORKMODE_DF])
            {
                return false;
            }
            //!<--------------记录当前状态---------
            CellVolunm = (buffer[XMove_Config.XMEMS_CELLVOLUNM_DF] & 0xC0) >> 3;
            //<!----MEMS数据处理部分---
            GyroX = XNodeMEMS.GyroDataTransform(buffer[XMove_Config.XMEMS_GYRO_DF], buffer[XMove_Config.XMEMS_GYRO_DF + 1]);
            GyroY = XNodeMEMS.GyroDataTransform(buffer[XMove_Config.XMEMS_GYRO_DF + 2], buffer[XMove_Config.XMEMS_GYRO_DF + 3]);
            GyroZ = XNodeMEMS.GyroDataTransform(buffer[XMove_Config.XMEMS_GYRO_DF + 4], buffer[XMove_Config.XMEMS_GYRO_DF + 5]);

            // Each acceleration and compass axis gets a single byte through the one-byte Mode 1
            // decode, so readings move in steps of 5.
            AccX = XNodeMEMS.AccDataTransform(buffer[XMove_Config.XMEMS_ACC_DF]);
            AccY = XNodeMEMS.AccDataTransform(buffer[XMove_Config.XMEMS_ACC_DF + 1]);
            AccZ = XNodeMEMS.AccDataTransform(buffer[XMove_Config.XMEMS_ACC_DF + 2]);

            ComX = XNodeMEMS.AccDataTransform(buffer[XMove_Config.XMEMS_COM_DF]);
            ComY = XNodeMEMS.AccDataTransform(buffer[XMove_Config.XMEMS_COM_DF + 1]);
            ComZ = XNodeMEMS.AccDataTransform(buffer[XMove_Config.XMEMS_COM_DF + 2]);

            // isRefreshed is set and the packet counted only after a packet has been decoded in
            // full. Rejected packets leave the earlier readings, the flag and the count unchanged.
            isRefreshed = true;
            RefreshTimeCounter++;
            return true;
        }
    }
    /// <summary>
    /// Decodes a 32-byte packet holding raw action, key and mode bytes at 1 to 4, gyro at bytes
    /// 9-14 and acceleration at bytes 21-26. Unlike XNodeMEMS it does not check WorkMode or call
    /// the base decoder.
    /// </summary>
    public class XNodeHandOriginal : XNodeMEMS
    {
        /*主要用于接收Net模块接口的数据报文*/                                      //<!---------WirelessReceiveServer接口数据定义-------
        public const int WirelessPactetLength = 32;
        public float PressureValue = 0;
        public int mWorkMode = 0;
        public int ChildWorkMode = 0;
        public int mAction = 0;
        public int mKey = 0;
        public XNodeHandOriginal(NodeID thisID)
            : base(thisID)
        {
        }
        public override bool NodePacketProcess(byte[] buffer)
        {
            //!<-----------如果不是标准数据报文大小，则不处理
            if (buffer.Length != WirelessPactetLength)
                return false;

            // These four bytes are stored raw, without decoding.
            mAction = buffer[XMove_Config.XMEMSOriginal_ACTION_DF];
            mKey = buffer[XMove_Config.XMEMSOriginal_KEY_DF];
            mWorkMode = buffer[XMove_Config.XMEMSOriginal_WORKMODE_DF];
            ChildWorkMode = buffer[XMove_Config.XMEMSOriginal_CHILDWORKMODE_DF];

            //<!----MEMS数据处理部分---
            GyroX = XNodeMEMS.GyroDataTransform(buffer[XMove_Config.XMEMSOriginal_GYRO_DF], buffer[XMove_Config.XMEMSOriginal_GYRO_DF + 1]);
            GyroY = XNodeMEMS.GyroDataTransform(buffer[XMove_Config.XMEMSOriginal_GYRO_DF + 2], buffer[XMove_Config.XMEMSOriginal_GYRO_DF + 3]);
            GyroZ = XNodeMEMS.GyroDataTransform(buffer[XMove_Config.XMEMSOriginal_GYRO_DF + 4], buffer[XMove_Config.XMEMSOriginal_GYRO_DF + 5]);

            // Each axis passes the odd byte as the high byte and the even byte as the low byte, so
            // the pair is read low byte first, unlike the gyro pairs. Mode 0 keeps one magnitude
            // bit from the high byte, with the sign at bit 1, and scales by 25.6.
            AccX = XNodeMEMS.AccDataTransform(buffer[XMove_Config.XMEMSOriginal_ACC_DF + 1], buffer[XMove_Config.XMEMSOriginal_ACC_DF], 0);
            AccY = XNodeMEMS.AccDataTransform(buffer[XMove_Config.XMEMSOriginal_ACC_DF + 3], buffer[XMove_Config.XMEMSOriginal_ACC_DF + 2], 0);
            AccZ = XNodeMEMS.AccDataTransform(buffer[XMove_Config.XMEMSOriginal_ACC_DF + 5], buffer[XMove_Config.XMEMSOriginal_ACC_DF + 4], 0);

            // Compass axes use fixed bytes 13 to 15 through the one-byte Mode 1 decode.
            ComX = XNodeMEMS.AccDataTransform(buffer[13]);
            ComY = XNodeMEMS.AccDataTransform(buffer[14]);
            ComZ = XNodeMEMS.AccDataTransform(buffer[15]);
            isRefreshed = true;
            RefreshTimeCounter++;
            return true;
        }

    }
    /// <summary>
    /// Adds nothing to XNodeMEMS; it fills every list slot without a dedicated node type, including
    /// index 6.
    /// </summary>
    public class XNodeMini : XNodeMEMS
    {
        public XNodeMini(NodeID thisID)
            : base(thisID)
        {

        }
    }
    /// <summary>
    /// Decodes phone packets whose byte 2 gives the packet type. Only sensor packets (type 1) carry
    /// readings, stored as 32-bit floats at fixed offsets and read in machine byte order.
    /// </summary>
    public class XNodePhone : XNode
    {
        public double Lag;
        public double Lng;

        public float GyroX { get; set; }
        public float GyroY { get; set; }
        public float GyroZ { get; set; }
        public float ComX;
        public float ComY;
        public float ComZ;
        public float AccX { get; set; }
        public float AccY { get; set; }
        public float AccZ { get; set; }

        public int thisWorkMode;
        public Byte MouseEvent;
        public Byte KeyEvent;
        public float RealMouseX;
        public float RealMouseY;
        public float LastMouseX;
        public float LastMouseY;
        public XNodePhone(NodeID thisID)
            : base(thisID)
        {

        }
        public override bool NodePacketProcess(byte[] Buffer)
        {
            // Only bytes 1 and 2 are needed to accept a packet, so any packet of three or more
            // bytes counts as a refresh, whatever its type.
            if (Buffer == null || Buffer.Length <= XMove_Config.XPHONE_WORKMODE_DF || Buffer.Length <= XMove_Config.XPHONE_PACKETTYPE_DF)
                return false;
            isRefreshed = true;
            RefreshTimeCounter++;
            this.thisWorkMode = Buffer[XMove_Config.XPHONE_WORKMODE_DF];
            int thisDataType = Buffer[XMove_Config.XPHONE_PACKETTYPE_DF];
            switch (thisDataType)
            {
                case XMove_Config.XPHONE_PACKETTYPE_SENSORINFO:
                    {
                        // A sensor packet needs at least 50 bytes. The key byte at 49 is the last
                        // one read, after gyro, acceleration and compass floats at 4-39 and mouse
                        // floats at 41-48. A shorter packet is still counted and returns true, but
                        // it changes no readings.
                        if (Buffer.Length <= XMove_Config.XPHONE_KEY_DF
                            || Buffer.Length < XMove_Config.XPHONE_ACC_DF + 12
                            || Buffer.Length < XMove_Config.XPHONE_COM_DF + 12
                            || Buffer.Length < XMove_Config.XPHONE_GYRO_DF + 12)
                            break;
                        // The previous mouse position is saved before the new one overwrites it,
                        // so both are available after the call.
                        LastMouseX = RealMouseX;
                        LastMouseY = RealMouseY;
                        AccX = XMoveConfig.PublicMethod.ByteToFloat(Buffer, XMove_Config.XPHONE_ACC_DF);                                      //acc
                        AccY = XMoveConfig.PublicMethod.ByteToFloat(Buffer, XMove_Config.XPHONE_ACC_DF + 4);
                        AccZ = XMoveConfig.PublicMethod.ByteToFloat(Buffer, XMove_Config.XPHONE_ACC_DF + 8);
                        ComX = XMoveConfig.PublicMethod.ByteToFloat(Buffer, XMove_Config.XPHONE_COM_DF);                                      //Compass
                        ComY = XMoveConfig.PublicMethod.ByteToFloat(Buffer, XMove_Config.XPHONE_COM_DF + 4);
                        ComZ = XMoveConfig.PublicMethod.ByteToFloat(Buffer, XMove_Config.XPHONE_COM_DF + 8);
                        GyroX = XMoveConfig.PublicMethod.ByteToFloat(Buffer, XMove_Config.XPHONE_GYRO_DF);                                      //Gryo
                        GyroY = XMoveConfig.PublicMethod.ByteToFloat(Buffer, XMove_Config.XPHONE_GYRO_DF + 4);
                        GyroZ = XMoveConfig.PublicMethod.ByteToFloat(Buffer, XMove_Config.XPHONE_GYRO_DF + 8);
                        MouseEvent = Buffer[XMove_Config.XPHONE_MOUSE_DF];
                        RealMouseX = XMoveConfig.PublicMethod.ByteToFloat(Buffer, XMove_Config.XPHONE_MOUSE_DF + 1);
                        RealMouseY = XMoveConfig.PublicMethod.ByteToFloat(Buffer, XMove_Config.XPHONE_MOUSE_DF + 5);
                        KeyEvent = Buffer[XMove_Config.XPHONE_KEY_DF];
                    }
                    break;
                // Other packet types, such as user-info and position, only update the work mode
                // and the counter.
                default:
                    break;
            }


            return true;
        }

    }
    /// <summary>
    /// Adds six-key decoding from byte 2 on top of the MEMS packet; byte 2 also carries the battery
    /// bits 6-7 that XNodeMEMS reads.
    /// </summary>
    public class XNodeHand : XNodeMEMS
    {

        public KeyBoardState thisKeyBoardState;
        public KeyBoardState lastKeyBoardState;                                               //<!----按键数据-----
        public List<KeyBoardChanged> thisKeyChanged = new List<KeyBoardChanged>();
        public XNodeHand(NodeID thisID)
            : base(thisID)
        {

        }
        /// <summary>
        /// Each key reads true when its bit is clear. Bits 0x20 down to 0x01 are up, down, left,
        /// right, enter and cancel, so 0x3F gives all false and 0x1F gives only KEYUP true.
        /// </summary>
        public static KeyBoardState ByteToKeyBoradState(Byte ByteKeyState)
        {
            KeyBoardState thisKeyState = new KeyBoardState();
            thisKeyState.KEYUP = ((ByteKeyState & 0x20) != 0x20);
            thisKeyState.KEYDOWN = ((ByteKeyState & 0x10) != 0x10);
            thisKeyState.KEYLEFT = ((ByteKeyState & 0x08) != 0x08);
            thisKeyState.KEYRIGHT = ((ByteKeyState & 0x04) != 0x04);
            thisKeyState.KEYENTER = ((ByteKeyState & 0x02) != 0x02);
            thisKeyState.KEYCANCEL = ((ByteKeyState & 0x01) != 0x01);
            return thisKeyState;
        }
        /// <summary>
        /// Sets the bit of each true field, using the same bit positions as ByteToKeyBoradState; UP
        /// and ENTER true give 0x20 + 0x02 = 0x22.
        /// </summary>
        public static Byte KeyBoradStateToByte(KeyBoardState thisKeyBoardState)
        {
            Byte thisKeyState = 0;
            if (thisKeyBoardState.KEYCANCEL)
            {
                thisKeyState++;
            }
            if (thisKeyBoardState.KEYENTER)
            {
                thisKeyState += 0x02;
            }
            if (thisKeyBoardState.KEYRIGHT)
            {
                thisKeyState += 0x04;
            }
            if (thisKeyBoardState.KEYLEFT)
            {
                thisKeyState += 0x08;
            }
            if (thisKeyBoardState.KEYDOWN)
            {
                thisKeyState += 0x10;
            }
            if (thisKeyBoardState.KEYUP)
            {
                thisKeyState += 0x20;
            }
            return thisKeyState;
        }
        /// <summary>
        /// Compares each key and adds at most one event per key: _DOWN when the key became true,
        /// _UP when it became false, nothing when unchanged. Events follow the order up, down,
        /// left, right, enter, cancel. With KEYUP and KEYENTER newly true the list is [KEYUP_DOWN,
        /// KEYENTER_DOWN]; with no change it is empty.
        /// </summary>
        public static List<KeyBoardChanged> CheckKeyBoardChanged(KeyBoardState thisKeyBoardState, KeyBoardState LastKeyBoardState)
        {
            List<KeyBoardChanged> changes = new List<KeyBoardChanged>();
            if (thisKeyBoardState.KEYUP == true && LastKeyBoardState.KEYUP == false)
            {
                changes.Add(KeyBoardChanged.KEYUP_DOWN);
            }
            else if (thisKeyBoardState.KEYUP == false && LastKeyBoardState.KEYUP == true)
            {
                changes.Add(KeyBoardChanged.KEYUP_UP);
            }
            if (thisKeyBoardState.KEYDOWN == true && LastKeyBoardState.KEYDOWN == false)
            {
                changes.Add(KeyBoardChanged.KEYDOWN_DOWN);
            }
            else if (thisKeyBoardState.KEYDOWN == false && LastKeyBoardState.KEYDOWN == true)
            {
                changes.Add(KeyBoardChanged.KEYDOWN_UP);
            }
            if (thisKeyBoardState.KEYLEFT == true && LastKeyBoardState.KEYLEFT == false)
            {
                changes.Add(KeyBoardChanged.KEYLEFT_DOWN);
            }
            else if (thisKeyBoardState.KEYLEFT == false && LastKeyBoardState.KEYLEFT == true)
            {
                changes.Add(KeyBoardChanged.KEYLEFT_UP);
            }
            if (thisKeyBoardState.KEYRIGHT == true && LastKeyBoardState.KEYRIGHT == false)
            {
                changes.Add(KeyBoardChanged.KEYRIGHT_DOWN);
            }
            else if (thisKeyBoardState.KEYRIGHT == false && LastKeyBoardState.KEYRIGHT == true)
            {
                changes.Add(KeyBoardChanged.KEYRIGHT_UP);
            }
            if (thisKeyBoardState.KEYENTER == true && LastKeyBoardState.KEYENTER == false)
            {
                changes.Add(KeyBoardChanged.KEYENTER_DOWN);
            }
            else if (thisKeyBoardState.KEYENTER == false && LastKeyBoardState.KEYENTER == true)
            {
                changes.Add(KeyBoardChanged.KEYENTER_UP);
            }
            if (thisKeyBoardState.KEYCANCEL == true && LastKeyBoardState.KEYCANCEL == false)
            {
                changes.Add(KeyBoardChanged.KEYCANCEL_DOWN);
            }
            else if (thisKeyBoardState.KEYCANCEL == false && LastKeyBoardState.KEYCANCEL == true)
            {
                changes.Add(KeyBoardChanged.KEYCANCEL_UP);
            }

            return changes;
        }
        /// <summary>
        /// Key state is updated before the base checks, so a packet that the MEMS decoder then
        /// rejects still changes thisKeyBoardState, thisKeyChanged and lastKeyBoardState.
        /// lastKeyBoardState starts all false, so on the first packet every key reading true
        /// reports _DOWN.
        /// </summary>
        public override bool NodePacketProcess(Byte[] Buffer)
        {
            if (Buffer == null || Buffer.Length <= XMove_Config.XMEMS_KEYBOARD_DF)
                return false;
            thisKeyBoardState = ByteToKeyBoradState(Buffer[XMove_Config.XMEMS_KEYBOARD_DF]);
            thisKeyChanged = CheckKeyBoardChanged(thisKeyBoardState, this.lastKeyBoardState);
            // Saving after the comparison makes the next packet's changes relative to this one.
            lastKeyBoardState = thisKeyBoardState;
            return base.NodePacketProcess(Buffer);
        }
    }

    /*
     * 数据 
     */
    public class NodeListClass
    {
        /// <summary>
        /// Each list index equals its NodeID value, because the constructor adds one node per value
        /// from 0 to RightLegNode. NewDataProcess relies on this.
        /// </summary>
        public List<XNode> NodeList = new List<XNode>();

        public NodeID SelectedID = NodeID.PhoneNode;                                                       //!<----当前控制的设备ID

        /// <summary>
        /// Index 6 has no named NodeID and becomes an XNodeMini, so the XNodeNum named nodes take
        /// indexes 0 to 13.
        /// </summary>
        public NodeListClass()
        {
            // Loops over 0 to 13 and builds 14 nodes: 0 is the phone, 1 is XNodeHandOriginal, 2 is
            // XNodeHand and the rest are XNodeMini.
            for (int i = 0; i <= (int)NodeID.RightLegNode; i++)
            {
                NodeID thisID = (NodeID)i;
                switch (thisID)
                {
                    case NodeID.LeftHandNode:
                        NodeList.Add(new XNodeHandOriginal(thisID));
                        break;
                    case NodeID.RightHandNode:
                        NodeList.Add(new XNodeHand(thisID));
                        break;
                    case NodeID.PhoneNode:
                        NodeList.Add(new XNodePhone(thisID));
                        break;
                    default:
                        NodeList.Add(new XNodeMini(thisID));
                        break;
                }
            }
        }
        /// <summary>
        /// Linear search on ID; returns null for any value outside 0 to 13.
        /// </summary>
        public XNode FindNodeByID(NodeID ID)
        {
            foreach (XNode xitem in NodeList)
            {
                if (xitem.ID == ID)
                {
                    return xitem;
                }
            }

            return null;
        }

        /// <summary>
        /// Null or empty packets and IDs outside the list are dropped without notice, and the
        /// node's accept or reject result is discarded. A packet starting with 2 goes to the
        /// XNodeHand.
        /// </summary>
        public void NewDataProcess(Byte[] Buffer)
        {
            if (Buffer == null || Buffer.Length == 0)
                return;
            NodeID NodePosition = XNode.GetIDByPactet(Buffer);
            if ((int)NodePosition < 0 || (int)NodePosition >= NodeList.Count)
                return;
            NodeList[(int)NodePosition].NodePacketProcess(Buffer);
        }

        /// <summary>
        /// Every node gets the same NodeWorkMode instance, so a later change to thisMode's fields
        /// shows in all nodes.
        /// </summary>
        public void SetAllNodeToWorkMode(NodeWorkMode thisMode)
        {
            foreach (XNode item in NodeList)
            {
                item.WorkMode = thisMode;
            }
        }
        /// <summary>
        /// One work-mode byte per node from 0 to XNodeNum-1, in ID order. Every node must already
        /// have a WorkMode, or this throws.
        /// </summary>
        public byte[] GetBackControlMethod()                           //!<-----------获取数据包返回的协议
        {
            byte[] b = new Byte[XMove_Config.XNodeNum];
            for (int i = 0; i < XMove_Config.XNodeNum; i++)
            {
                // Index 13 (RightLegNode) is past XNodeNum and is not included. With the default
                // mode, every byte is 0xA7.
                b[i] = NodeList[i].WorkMode.WorkModeToByte();
            }
            return b;
        }
        /// <summary>
        /// Divides each node's packet count since the last call by its expected packets per second,
        /// then clears the count; 16 packets at Speed132 (32 per second) give 0.5. Every node,
        /// including index 13, needs a WorkMode or this throws.
        /// </summary>
        public void GetNodeLosePacketRate()
        {
            foreach (XNode item in NodeList)
            {
                item.PacketLoseRate = item.RefreshTimeCounter / item.WorkMode.GetRefreshTimePerSecondByWorkMode();      //<!-----计算丢包率
                item.RefreshTimeCounter = 0;
            }
        }
    }
    /// <summary>
    /// Values run 0 to 5 and then 7 to 13; 6 has no name because LeftForarmNode is set to 7.
    /// </summary>
    public enum NodeID
    {
        PhoneNode,          //!<-------顶层节点-----
        LeftHandNode,
        RightHandNode,
        HeadNode,

        LeftArmNode,
        RightArmNode,

        LeftForarmNode = 7,
        RightFoarmNode,

        WaistNode,

        LeftThighNdoe,      //<!-------左膝盖节点--
        RightThighNode,     //<!-------右膝盖节点--

        LeftLegNode,        //<!-------左脚边节点--
        RightLegNode,       //<!-------右脚边节点--


    }

    /// <summary>
    /// Four values, so it fits bits 6-7 of the work-mode byte.
    /// </summary>
    public enum BasicState : int
    {
        PowerOff,
        StandBy,
        StaticSleep,
        AlwaysWork
    }
    /// <summary>
    /// Each key has a DOWN and UP pair, numbered 1 to 12 with odd values for down.
    /// CheckKeyBoardChanged never produces KEYNULL.
    /// </summary>
    public enum KeyBoardChanged : int
    {
        KEYUP_UP = 2,
        KEYUP_DOWN = 1,
        KEYDOWN_UP = 4,
        KEYDOWN_DOWN = 3,
        KEYLEFT_UP = 6,
        KEYLEFT_DOWN = 5,
        KEYRIGHT_UP = 8,
        KEYRIGHT_DOWN = 7,
        KEYENTER_DOWN = 9,
        KEYENTER_UP = 10,
        KEYCANCEL_UP = 12,
        KEYCANCEL_DOWN = 11,
        KEYNULL = 0
    }
    /// <summary>
    /// Values 0 to 7 in the low nibble of the work-mode byte; GetRefreshTimePerSecondByWorkMode
    /// maps them to 0.25, 0.5, 1, 2, 4, 8, 16 and 32 packets per second.
    /// </summary>
    public enum NodeFreshSpeed
    {
        Speed4,
        Speed2,
        Speed1,
        Speed12,
        Speed14,
        Speed18,
        Speed116,
        Speed132,
    }
    /// <summary>
    /// Four values, so it fits bits 4-5 of the work-mode byte.
    /// </summary>
    public enum ReceivePickerMode
    {
        FastMode0,
        FastMode1,
        PatMode,
        Always
    }
    /// <summary>
    /// Each field is true when the matching bit of the key byte is clear; the default struct has
    /// all six false.
    /// </summary>
    public struct KeyBoardState
    {
        public bool KEYUP;
        public bool KEYDOWN;
        public bool KEYLEFT;
        public bool KEYRIGHT;
        public bool KEYENTER;
        public bool KEYCANCEL;
    }
    /// <summary>
    /// Packet offsets (_DF) and protocol values. The XPHONE offsets are static fields rather than
    /// const, so they cannot serve as case labels; the packet-type values are const and can.
    /// </summary>
    public class XMove_Config
    {
        //<!----------定时器定时时间-----//
        public const int TimerMaxCounter = 200;
        public const int MainProcessTimerInteval = 10;
        public const int TimeBeforeBeignProcess = 0;
        //!<------------PC节点数----//
        public const int XNodeNum = 13;
        //<!-----------WirelessReceiveServer接口数据定义-------
        public const int WirelessPactetLength = 16;
        //<!----------UART通信协议头尾定义---//
        public const Byte UartPacketHead = 35;//'#'
        public const Byte UartPacketBack = 36;// '$' 通信协议尾部
        //<!----------SVM识别样本大小-----//
        public const int SVMBuffVolume = 200;
        //<!----------鼠标的按下和弹起状态----////
        public const int VKKeyDown = 1;
        public const int VKKeyUp = 0;
        //<!----MEMS解包数据定义------
        public const int XMEMS_ID_DF = 0;

        /// <summary>
        /// XMEMS_CELLVOLUNM_DF and XMEMS_KEYBOARD_DF both name byte 2: battery in bits 6-7, keys in
        /// bits 0-5.
        /// </summary>
        public const int XMEMS_WORKMODE_DF = 1;
        public const int XMEMS_CELLVOLUNM_DF = 2;  /*!<----电量数据位定义*/
        public const int XMEMS_KEYBOARD_DF = 2;    /*!<----开关报文数据位定义*/

        /// <summary>
        /// Gyro takes six bytes (4-9), acceleration three (10-12) and compass three (13-15),
        /// filling the 16-byte packet.
        /// </summary>
        public const int XMEMS_GYRO_DF = 4 ;
        public const int XMEMS_ACC_DF = 10;
        public const int XMEMS_COM_DF = 13;
        //<!----------WirelessReceiveServer接口数据定义-------
        public const int XMEMSOriginal_PacketLength = 32;
        public const int XMEMSOriginal_WORKMODE_DF = 1;
        public const int XMEMSOriginal_ACTION_DF = 2;
        public const int XMEMSOriginal_KEY_DF = 3;
        public const int XMEMSOriginal_CHILDWORKMODE_DF = 4;
        /// <summary>
        /// XNodeHandOriginal reads gyro at 9-14 and acceleration at 21-26 of its 32-byte packet.
        /// </summary>
        public const int XMEMSOriginal_GYRO_DF = 9;
        public const int XMEMSOriginal_ACC_DF = 21;
        public const int XMEMSOriginal_COM_DF = 14;
        public const int XMEMSOriginal_KEYUP_UP = 0x02;/*!<-----UP键抬起*/
        public const int XMEMSOriginal_KEYUP_DOWN = 0x01;/*!<----UP键按下*/

        public const int XMEMSOriginal_KEYDOWN_UP = 0x0C;/*!<-----DOWN键抬起*/
        public const int XMEMSOriginal_KEYDOWN_DOWN = 0x0B;/*!<----DOWN键按下*/

        public const int XMEMSOriginal_KEYLEFT_UP = 0x04;/*!<-----LEFT键抬起*/
        public const int XMEMSOriginal_KEYLEFT_DOWN = 0x03;/*!<----LEFT键按下*/

        public const int XMEMSOriginal_KEYRIGHT_UP = 0x08;/*!<-----RIGHT键抬起*/
        public const int XMEMSOriginal_KEYRIGHT_DOWN = 0x07;/*!<----RIGHT键按下*/

        public const int KEYENTER_DOWN = 5;/*!<----开关键ENTER按下*/
        public const int KEYENTER_UP = 6;/*!<----开关键ENTER抬起*/

        public const int KEYCANCEL_UP = 10;/*!<----开关键CANCEL抬起*/
        public const int KEYCANCEL_DOWN = 9;/*!<----开关键CANCEL按下*/
        //<!----XPHONE子工作模式（XPHONE的子工作模式 目前移动设备支持的只有三种 详见wiki）
        public const int XPHONE_WORKMODE_NULL = 0; //子工作模式不明(根据mode自动调整)
        public const int XPHONE_WORKMODE_TOUCHPAD = 1;
        public const int XPHONE_WORKMODE_HAWX = 2;
        public const int XPHONE_PACKETLENGTH = 128;
        //<!----XPHONE通信协议定义---------
        public const int XPHONE_PACKETTYPE_USRINFO = 0;
        public const int XPHONE_PACKETTYPE_SENSORINFO = 1;
        public const int XPHONE_PACKETTYPE_POSITIONINFO = 2;

        public static int XPHONE_ID_DF = 0;
        public static int XPHONE_WORKMODE_DF = 1;

        public static int XPHONE_GYRO_DF = 4;
        public static int XPHONE_ACC_DF = 16;
        public static int XPHONE_COM_DF = 28;
        public static int XPHONE_POSITION_DF = 0;
        public static int XPHONE_PACKETTYPE_DF = 2;
        /// <summary>
        /// Mouse block: event byte at 40, then X and Y floats at 41 and 45.
        /// </summary>
        public const int XPHONE_MOUSE_DF = 40;

        public static int XPHONE_CELLVOLUMN_DF = 3;
        //<!----XPHONE的数据自带事件---(XPHONE触摸版没有使用什么UI的事件对象因此这里更像是一种消息)
        public const int XPHONE_MOUSEEVENT_DOWN = 1;                                              //!<----鼠标的动作消息按下
        public const int XPHONE_MOUSEEVENT_UP = 2;                                                //!<----鼠标动作消息弹起
        public const int XPHONE_MOUSEEVENT_CLICK = 3;                                             //!<----鼠标动作消息单击
        public const int XPHONE_MOUSEEVENT_MOVE = 4;                                              //!<----鼠标动作消息移动
        public const int XPHONE_MOUSEEVENT_DOUBLECLICK = 5;                                       //!<----鼠标动作消息双击
        public const int XPHONE_MOUSEEVENT_WHEELMOVE = 6;                                         //!<----鼠标动作消息滑轮滑动
        public const int XPHONE_MOUSEEVENT_RIGHTCLICK = 7;                                        //!<----鼠标动作消息右单击
        public const int XPHONE_MOUSEEVENT_SVMSTART = 8;
        public const int XPHONE_MOUSEEVENT_SVMSTOP = 9;
        //<!----XPHONE键定义-------
        public const int XPHONE_KEYDEFINE_NULL = 0;
        public const int XPHONE_KEYDEFINE_KEY1 = 1;
        public const int XPHONE_KEYDEFINE_KEY2 = 2;
        public const int XPHONE_KEYDEFINE_KEY3 = 3;
        public const int XPHONE_KEYDEFINE_KEY4 = 4;
        /// <summary>
        /// Last byte a sensor packet must reach, so sensor packets need 50 bytes.
        /// </summary>
        public const int XPHONE_KEY_DF = 49;
    }
}
