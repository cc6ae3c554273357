<%@ Page Language="C#" %>
<%@ Import Namespace="com.aspnet" %>
<html>
<body>
    <p>You are <%= User.Identity.IsAuthenticated ? HttpUtility.HtmlEncode(User.Identity.Name) : "not signed in" %>. <a href="Login.aspx">Sign in</a></p>
    <h2>Online</h2>
    <ul>
<% foreach (string name in OnlineUserManager.Current.GetOnlineUsers()) { %>
        <li class="online"><%= HttpUtility.HtmlEncode(name) %></li>
<% } %>
    </ul>
    <h2>Checked in</h2>
    <ul>
<% var names = (System.Collections.Generic.List<string>)Application["CheckedIn"];
   lock (names) { foreach (string name in names) { %>
        <li class="checkin"><%= HttpUtility.HtmlEncode(name) %></li>
<% } } %>
    </ul>
</body>
</html>
