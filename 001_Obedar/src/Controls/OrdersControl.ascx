<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="OrdersControl.ascx.cs" Inherits="Obedar.Controls.OrdersControl" %>
<%@ Register Src="~/Controls/ResultDialog.ascx" TagPrefix="uc" TagName="ResultDialog" %>
<script runat="server">
    // The Delete command is ManageOrderButton_Command's; the list must not delete through its data source.
    void OrdersListView_ItemDeleting(object sender, ListViewDeleteEventArgs e) { e.Cancel = true; }
</script>
<uc:ResultDialog ID="ResultDialog" runat="server" />
<asp:ObjectDataSource ID="OrdersObjectDataSource" runat="server" TypeName="Obedar.Managers.OrderManager" OnSelecting="OrdersObjectDataSource_Selecting" />
<%-- Mono's ObjectDataSource never raises Init, so the list's Init runs OrdersObjectDataSource_Init. --%>
<asp:ListView ID="OrdersListView" runat="server" DataSourceID="OrdersObjectDataSource" OnInit="OrdersObjectDataSource_Init" OnItemDeleting="OrdersListView_ItemDeleting">
    <LayoutTemplate>
        <asp:Panel ID="Panel1" runat="server" OnInit="Panel1_Init">
            <table>
                <tr><th>Jedlo</th><th>Cena</th><th>Stav</th><th></th></tr>
                <asp:PlaceHolder ID="itemPlaceholder" runat="server" />
            </table>
        </asp:Panel>
    </LayoutTemplate>
    <ItemTemplate>
        <tr>
            <td><%# Eval("MenuItem.Meal.Name") %></td>
            <td><%# Eval("MenuItem.Meal.Price", "{0:0.00}") %></td>
            <td><%# GetStateDescription((int)Eval("State")) %></td>
            <td>
                <asp:LinkButton ID="DeleteOrderButton" runat="server" Text="Zrušiť" CommandName="Delete" CommandArgument='<%# Eval("OrderId") %>'
                    OnCommand="ManageOrderButton_Command" Visible='<%# DeleteOrderButton_Binding((int)Eval("State")) %>' />
                <asp:LinkButton ID="RestoreOrderButton" runat="server" Text="Obnoviť" CommandName="Restore" CommandArgument='<%# Eval("OrderId") %>'
                    OnCommand="ManageOrderButton_Command" Visible='<%# RestoreOrderButton_Binding((int)Eval("State")) %>' />
                <asp:PlaceHolder ID="ChefActionsPlaceHolder" runat="server" Visible="false" OnInit="ChefActionsPlaceHolder_Init">
                    <asp:LinkButton ID="ProcessOrderButton" runat="server" Text="Vydať" CommandName="Process" CommandArgument='<%# Eval("OrderId") %>'
                        OnCommand="ProcessOrderButton_Command" Visible='<%# ProcessOrderButton_Binding((int)Eval("State")) %>' />
                </asp:PlaceHolder>
            </td>
        </tr>
    </ItemTemplate>
    <EmptyDataTemplate><p>Žiadne objednávky.</p></EmptyDataTemplate>
</asp:ListView>
