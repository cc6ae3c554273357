<%@ Page Language="C#" %>
<%@ Register Assembly="010_demo" Namespace="demo" TagPrefix="demo" %>
<script runat="server">
    void Enter_Click(object sender, EventArgs e)
    {
        Navigator.Enter(Folder.Text);
    }

    void Prev_Click(object sender, EventArgs e)
    {
        Move(Navigator.Prev);
    }

    void Next_Click(object sender, EventArgs e)
    {
        Move(Navigator.Next);
    }

    // With no history left in that direction the control throws; its message is shown instead.
    void Move(Func<string> step)
    {
        try
        {
            step();
        }
        catch (InvalidOperationException ex)
        {
            Message.Text = ex.Message;
        }
    }

    void Page_PreRender(object sender, EventArgs e)
    {
        CurrentPath.Text = Navigator.Path;
    }
</script>
<html>
<body>
    <form id="form1" runat="server">
        <demo:FolderNavigator ID="Navigator" runat="server" />
        <asp:TextBox ID="Folder" runat="server" />
        <asp:Button ID="EnterButton" runat="server" Text="Enter" OnClick="Enter_Click" />
        <asp:Button ID="PrevButton" runat="server" Text="Prev" OnClick="Prev_Click" />
        <asp:Button ID="NextButton" runat="server" Text="Next" OnClick="Next_Click" />
        <p>Path: <asp:Label ID="CurrentPath" runat="server" /></p>
        <p><asp:Label ID="Message" runat="server" EnableViewState="false" /></p>
    </form>
</body>
</html>
