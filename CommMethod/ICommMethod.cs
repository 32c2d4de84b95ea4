/*
 * Contract every transport implements so ComManager can list it by reflection. A transport
 * supplies a display name and fills Portlist with port names. It also opens a port by list index,
 * closes it, and sends control packets.
 */
using System.Collections.Generic;
using XMoveData;


namespace CommMethod
{
    public enum CommEventType
    {
        NewDataCome,
        PortError,
        PortOpen,
        PortClose,
        DataError
    }

    public interface ICommMethod
    {
		NodeListClass thisNodeListClass { get; set; }
		string PublicName { get; }

		#region ICommMethod 成员
		bool OpenPort(int index);
		bool CloseCurrentPort();
		bool isOpen();
		void GetPortList();
		List<string> Portlist
		{
			get;
			set;
		}

		void NodeControlMethod();
		#endregion

		bool isConnected();
    }
}
