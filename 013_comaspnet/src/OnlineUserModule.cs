/*
 * An HTTP module that, when enabled in configuration, records each request's visitor in the shared
 * OnlineUserManager after authentication and raises UserCheckIn the first time a visitor's name is
 * added. Authenticated users are recorded under their identity name; others get the fixed name
 * "匿名" with their anonymous ID as Id. Because the manager matches on name, all anonymous visitors
 * share a single entry. The manager must already be stored in application state under
 * ApplicationKey.
 */
using System;
using System.Web;

namespace com.aspnet
{
    /// <summary>
    /// 当获取认证信息完成时触发一个事件，事件参数是当前登录用户的名称，和登录时间
    /// </summary>
    public delegate void OnlineUserEventHandler(object sender, OnlineUserItemEventArgs e);

    /// <summary>
    /// OnlineUserModule 在进程中保留所有登录的用户，有新登录的用户就添加，有原登录的用户在此请求的时候保留，而且也会自动根据时间间隔去执行清理动作。如果从会话中离开，那么是在下一次清理时，还是会从线程中删除的。加这个模块需要单独放在一个 Dll 文件中，不知有没有对应的优化方式。
    /// </summary>
    public class OnlineUserModule : IHttpModule
    {
        /// <summary>
        /// 事件参数正常情况下是一个用户的编号，还有一个登录时间，可能需要一个用户的姓名，这个在实现不会。
        /// </summary>
        public event OnlineUserEventHandler UserCheckIn;

        /// <summary>
        /// 触发 UserCheckIn 事件
        /// </summary>
        /// <param name="e"></param>
        protected void OnUserCheckIn(OnlineUserItemEventArgs e)
        {
            // With no subscribers the event is simply skipped.
            if (UserCheckIn != null)
            {
                UserCheckIn(this, e);
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// 初始化，将进入认证过程设置为获取用户状态的入口
        /// </summary>
        /// <param name="application"></param>
        public void Init(HttpApplication application)
        {
            // When disabled, no handler is attached and the module does nothing per request.
            if (OnlineUserManager.Enabled)
            {
                // PostAuthenticateRequest runs after authentication, so context.User is populated
                // by then.
                application.PostAuthenticateRequest += new EventHandler(Application_PostAuthenticateRequest);
            }
        }

        private void Application_PostAuthenticateRequest(object sender, EventArgs e)
        {
            HttpContext context = HttpContext.Current;

            string key = context.User.Identity.IsAuthenticated ? context.User.Identity.Name : context.Request.AnonymousID;

            HttpApplicationState states = context.Application;

            // The as cast yields null if no manager was stored.
            OnlineUserManager manager = states[OnlineUserManager.ApplicationKey] as OnlineUserManager;

            // 创建一个登录项
            OnlineUserItem item = new OnlineUserItem();

            System.Security.Principal.IIdentity identity = context.User.Identity;
            if (identity.IsAuthenticated)
            {
                item.Id = identity.Name;
                item.Name = identity.Name;
            }
            else
            {
                item.Id = context.Request.AnonymousID;
                item.Name = "匿名";
            }
            item.LastVisitTime = DateTime.Now;
            item.Count = 1;

            // 添加这个项目，如果返回真，表示第一次登录的，这里可以触发一个事件，参数是登录时间，使用方法可以实现一些功能记录单点登录
            OnlineUserItemEventArgs args = new OnlineUserItemEventArgs();
            args.Item = item;
            // True only when the name is not yet in the table, so a visitor removed by the timeout
            // cleanup raises the event again on the next request.
            if (manager.CheckIn(item))
            {
                OnUserCheckIn(args);
            }
        }
    }
}
