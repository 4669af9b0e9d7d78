<%@ Page Language="C#" Inherits="SmallHouse.AQGL" %>
<html>
<head><meta charset="utf-8"><title>访客登记</title></head>
<body>
<form id="theForm" runat="server">
<asp:Label ID="Label1" runat="server" Text="访客登记"/>
<asp:Label ID="Label2" runat="server" Text="被访者："/>
<asp:DropDownList ID="InList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="InList_SelectedIndexChanged"/>
<asp:Button ID="btn_New" runat="server" Text="新增" OnClick="btn_New_Click"/>
<asp:DataGrid ID="DataGrid1" runat="server" DataKeyField="id" AutoGenerateColumns="false" AllowSorting="true" AllowPaging="true" PageSize="5" PagerStyle-Mode="NumericPages">
<Columns>
<asp:TemplateColumn HeaderText="年" SortExpression="year"><ItemTemplate><%#Eval("year")%></ItemTemplate><EditItemTemplate><asp:TextBox ID="TextBox1" runat="server" Text='<%#Eval("year")%>'/></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="月" SortExpression="month"><ItemTemplate><%#Eval("month")%></ItemTemplate><EditItemTemplate><asp:TextBox ID="TextBox2" runat="server" Text='<%#Eval("month")%>'/></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="日" SortExpression="day"><ItemTemplate><%#Eval("day")%></ItemTemplate><EditItemTemplate><asp:TextBox ID="TextBox3" runat="server" Text='<%#Eval("day")%>'/></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="访客" SortExpression="visitorname"><ItemTemplate><%#Eval("visitorname")%></ItemTemplate><EditItemTemplate><asp:TextBox ID="TextBox4" runat="server" Text='<%#Eval("visitorname")%>'/></EditItemTemplate></asp:TemplateColumn>
<asp:BoundColumn HeaderText="被访者" SortExpression="interviewee" DataField="interviewee" ReadOnly="true"/>
<asp:TemplateColumn HeaderText="来访时间" SortExpression="come_time"><ItemTemplate><%#Eval("come_time")%></ItemTemplate><EditItemTemplate><asp:TextBox ID="TextBox6" runat="server" Text='<%#Eval("come_time")%>'/></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="离开时间" SortExpression="leave_time"><ItemTemplate><%#Eval("leave_time")%></ItemTemplate><EditItemTemplate><asp:TextBox ID="TextBox7" runat="server" Text='<%#Eval("leave_time")%>'/></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn><ItemTemplate><asp:LinkButton ID="btn_Edit" runat="server" CommandName="Edit" Text="编辑"/></ItemTemplate><EditItemTemplate><asp:LinkButton ID="btn_Update" runat="server" CommandName="Update" Text="更新"/> <asp:LinkButton ID="btn_Cancel" runat="server" CommandName="Cancel" Text="取消"/></EditItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn><ItemTemplate><asp:ImageButton ID="Imbtn_del" runat="server" CommandName="Delete" ImageUrl="del.gif" AlternateText="删除"/></ItemTemplate></asp:TemplateColumn>
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
