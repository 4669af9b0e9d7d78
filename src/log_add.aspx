<%@ Page Language="C#" Inherits="SmallHouse.log_add" %>
<html>
<head><meta charset="utf-8"><title>新增访客</title></head>
<body>
<form id="theForm" runat="server">
年<asp:TextBox ID="TextBox1" runat="server"/>
月<asp:TextBox ID="TextBox2" runat="server"/>
日<asp:TextBox ID="TextBox3" runat="server"/><br/>
访客<asp:TextBox ID="TextBox4" runat="server"/>
被访者<asp:TextBox ID="TextBox5" runat="server"/><br/>
来访时间<asp:TextBox ID="TextBox6" runat="server"/>
离开时间<asp:TextBox ID="TextBox7" runat="server"/><br/>
<asp:Button ID="btn_Save" runat="server" Text="保存"/>
</form>
</body>
</html>
