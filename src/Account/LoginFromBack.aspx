<%@ Page Language="C#" CodeFile="LoginFromBack.aspx.cs" Inherits="Account_LoginFromBack" %>
<head runat="server" />
<form runat="server">
<asp:HiddenField ID="hidUrl" runat="server" />
<p>项目：<asp:HyperLink ID="hylProjectName" runat="server" />
分类：<asp:HyperLink ID="hylProjectCategory" runat="server" />
城市：<asp:HyperLink ID="hylProjectAddr" runat="server" />
发起人：<asp:HyperLink ID="hylProjectOwner" runat="server" /></p>
<p>用户名：<asp:TextBox ID="txtDisName" runat="server" /></p>
<p>邮箱：<asp:TextBox ID="txtEmail" runat="server" /></p>
<p>密码：<asp:TextBox ID="txtPwd" runat="server" TextMode="Password" /></p>
<p>确认密码：<asp:TextBox ID="txtConfirmPwd" runat="server" TextMode="Password" /></p>
<p>验证码：<asp:TextBox ID="txtValidCode" runat="server" /><img src="../ValidCode.ashx" alt="验证码" /></p>
<p><asp:Label ID="lblRegMsg" runat="server" Visible="false" /></p>
<asp:Button ID="btnRegist" runat="server" Text="注册" OnClick="btnRegist_Click" />
</form>
