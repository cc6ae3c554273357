<%@ Page Language="C#" %>
<%@ Register Assembly="008_comdemo" Namespace="com.demo" TagPrefix="demo" %>
<script runat="server">
    void Page_Load(object sender, EventArgs e)
    {
        // The setting is a field, so it is set in code on every request.
        Upload.UploadProgressSetting = new UploadProgress(true, 1000, 500, "showProgress");
    }

    void Upload_Click(object sender, EventArgs e)
    {
        UploadProgress setting = Upload.UploadProgressSetting;
        Result.Text = string.Format("Click arrived. Enabled: {0}, DueTime: {1}, Period: {2}, Callback: {3}",
            setting.Enabled, setting.DueTime, setting.Period, setting.Callback);
    }
</script>
<html>
<body>
    <form id="form1" runat="server">
        <demo:MyUpLoadButton ID="Upload" runat="server" Text="Upload" OnClick="Upload_Click" />
        <p><asp:Label ID="Result" runat="server" /></p>
    </form>
</body>
</html>
