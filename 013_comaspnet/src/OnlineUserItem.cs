/*
 * Holds one online user's entry as plain get/set pairs over private fields with no checks, so
 * Count starts at 0, LastVisitTime at DateTime.MinValue and both strings at null until set.
 */
using System;

namespace com.aspnet
{
    /// <summary>
    /// 一个在线用户的登录项
    /// </summary>
    public class OnlineUserItem
    {
        private string _id;
        private string _name;
        private DateTime _lastVisitTime;
        private int _count;
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public DateTime LastVisitTime
        {
            get { return _lastVisitTime; }
            set { _lastVisitTime = value; }
        }
        public int Count
        {
            get { return _count; }
            set { _count = value; }
        }
    }
}
