/*
 * Keeps an in-memory table of visitors keyed by name, shared through application state under
 * ApplicationKey. CheckIn adds new visitors or updates the count and last-visit time of existing
 * ones. A thread-pool timer periodically drops entries idle longer than the configured timeout,
 * and GetOnlineUsers returns a snapshot of names. All three lock on the dictionary because
 * requests and the timer callback run on different threads.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;

namespace com.aspnet
{
    public class OnlineUserManager
    {
        public static string ApplicationKey = "ApplicationKey";
        private Dictionary<string, OnlineUserItem> dict;
        private Timer timer;

        /// <summary>
        /// Read once, when the type is first used, and shared by every instance.
        /// </summary>
        private static OnlineUserConfigSection section = HttpContext.Current.GetSection("OnlineUser") as OnlineUserConfigSection;

        public static OnlineUserManager Current
        {
            // Returns null if nothing is stored under ApplicationKey.
            get { return HttpContext.Current.Application[ApplicationKey] as OnlineUserManager; }
        }

        private void TimerCallback(object state)
        {
            lock (dict)
            {
                // 复制当前的账号信息，然后遍历，过期的删除它
                string[] keys = new string[dict.Keys.Count];
                // Keys are copied first because removing entries while enumerating the
                // dictionary's own key collection throws InvalidOperationException.
                dict.Keys.CopyTo(keys, 0);
                DateTime now = DateTime.Now;
                // Timeout is in seconds, so with 10 an entry last seen more than 10 seconds ago is
                // removed at this tick.
                TimeSpan timeSpan = new TimeSpan(0, 0, section.Timeout);
                foreach (string key in keys)
                {
                    if ((now - dict[key].LastVisitTime) > timeSpan)
                    {
                        dict.Remove(key);
                    }
                }
            }
        }

        public static bool Enabled
        {
            get { return section.Enabled; }
        }

        public OnlineUserManager()
        {
            // 创建计时器，定期去检查所有会话的状态
            dict = new Dictionary<string, OnlineUserItem>();
            // First check runs after DueTime ms (default 60000), then every Period ms; the field
            // keeps the timer referenced.
            timer = new Timer(new TimerCallback(TimerCallback), null, section.DueTime, section.Period);
        }

        /// <summary>
        /// 返回true，表这个账号在系统中没有登录，第一次登录
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool CheckIn(OnlineUserItem item)
        {
            bool b = true;

            lock (dict)
            {
                // Matching is by Name only, so items with the same Name share one entry whatever
                // their Id.
                if (dict.ContainsKey(item.Name))
                {
                    OnlineUserItem exists = dict[item.Name];
                    // The stored entry is updated and the passed item is discarded.
                    exists.Count++;
                    exists.LastVisitTime = item.LastVisitTime;
                    b = false;
                }
                else
                {
                    dict.Add(item.Name, item);
                }
            }
            return b;
        }

        public string[] GetOnlineUsers()
        {
            lock (dict)
            {
                string[] users = new string[dict.Count];
                int i = 0;
                foreach (OnlineUserItem item in dict.Values)
                {
                    // Names come out in dictionary order, which is not guaranteed to be insertion
                    // order.
                    users[i++] = item.Name;
                }
                return users;
            }
        }
    }
}
