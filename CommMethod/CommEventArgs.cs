/*
 * Event arguments holding one CommEventType value in a private field.
 */
using System;
using XMoveData;
using System.Windows.Forms;

namespace CommMethod
{
    public class CommEventArgs : EventArgs
    {
        CommEventType eventType;
    
    
    }
}
