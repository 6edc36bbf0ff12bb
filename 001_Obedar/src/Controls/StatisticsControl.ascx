<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="StatisticsControl.ascx.cs" Inherits="Obedar.Controls.StatisticsControl" %>
<p>
    Od: <asp:TextBox ID="DatePickerFrom" runat="server" placeholder="d.M.yyyy" />
    Do: <asp:TextBox ID="DatePickerTo" runat="server" placeholder="d.M.yyyy" />
</p>
<asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanelStatistics">
    <ProgressTemplate>Načítava sa...</ProgressTemplate>
</asp:UpdateProgress>
<asp:UpdatePanel ID="UpdatePanelStatistics" runat="server">
    <ContentTemplate>
        <p>
            <asp:LinkButton ID="UpdateStatisticsData" runat="server" Text="Zobraziť" OnInit="UpdateStatisticsData_Init" OnClick="UpdateStatisticsData_Click" />
            <asp:LinkButton ID="BackButton" runat="server" Text="Späť" OnInit="BackButton_Init" OnClick="BackButton_Click" />
        </p>
        <asp:ListView ID="StatisticsListView" runat="server">
            <LayoutTemplate>
                <table>
                    <tr><th>Zamestnanec</th><th>Počet objednávok</th><th>Cena spolu</th></tr>
                    <asp:PlaceHolder ID="itemPlaceholder" runat="server" />
                </table>
            </LayoutTemplate>
            <ItemTemplate>
                <tr>
                    <td><asp:LinkButton ID="SelectedUserButton" runat="server" Text='<%# GetUserName((int)Eval("UserId")) %>' CommandArgument='<%# Eval("UserId") %>' OnCommand="SelectedUser_Command" /></td>
                    <td><%# Eval("NumberOfOrders") %></td>
                    <td><%# Eval("FinalPrice", "{0:0.00}") %></td>
                </tr>
            </ItemTemplate>
        </asp:ListView>
        <asp:ListView ID="OrdersListView" runat="server">
            <LayoutTemplate>
                <table>
                    <tr><th>Dátum</th><th>Jedlo</th><th>Cena</th><th>Stav</th></tr>
                    <asp:PlaceHolder ID="itemPlaceholder" runat="server" />
                </table>
            </LayoutTemplate>
            <ItemTemplate>
                <tr>
                    <td><%# Eval("MenuItem.DailyMenu.Date", "{0:d.M.yyyy}") %></td>
                    <td><%# Eval("MenuItem.Meal.Name") %></td>
                    <td><%# Eval("MenuItem.Meal.Price", "{0:0.00}") %></td>
                    <td><%# Obedar.Model.Order.GetStateDescription((int)Eval("State")) %></td>
                </tr>
            </ItemTemplate>
        </asp:ListView>
    </ContentTemplate>
</asp:UpdatePanel>
