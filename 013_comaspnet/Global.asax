<%@ Application Language="C#" %>
<%@ Import Namespace="com.aspnet" %>
<script runat="server">
    void Application_Start(object sender, EventArgs e)
    {
        Application[OnlineUserManager.ApplicationKey] = new OnlineUserManager();
        Application["CheckedIn"] = new System.Collections.Generic.List<string>();
    }

    // Raised by the module the first time a user is seen, and again after a timeout.
    void OnlineUserModule_UserCheckIn(object sender, OnlineUserItemEventArgs e)
    {
        var names = (System.Collections.Generic.List<string>)Application["CheckedIn"];
        lock (names)
        {
            names.Add(e.Item.Name);
        }
    }
</script>
