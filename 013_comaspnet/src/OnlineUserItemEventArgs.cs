/*
 * Carries one OnlineUserItem to UserCheckIn handlers when a visitor is first recorded.
 */
using System;

namespace com.aspnet
{
    public class OnlineUserItemEventArgs : EventArgs
    {
        private OnlineUserItem _item;
        public OnlineUserItem Item
        {
            get { return _item; }
            set { _item = value; }
        }
    }
}
