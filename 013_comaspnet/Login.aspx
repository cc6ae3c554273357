<%@ Page Language="C#" %>
<%-- Sign-in stand-in: there is no user store, so it signs in whatever name it is given, without a
     password, so that several named users can be online. --%>
<script runat="server">
    void Page_Load(object sender, EventArgs e)
    {
        string user = Request["user"];
        if (!string.IsNullOrEmpty(user))
        {
            FormsAuthentication.SetAuthCookie(user, false);
            Response.Redirect("Default.aspx");
        }
    }
</script>
<html>
<body>
    <form method="get" action="Login.aspx">
        User name: <input name="user" /> <input type="submit" value="Sign in" />
    </form>
</body>
</html>
