<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="MenuItemsControl.ascx.cs" Inherits="Obedar.Controls.MenuItemsControl" %>
<%@ Register Src="~/Controls/ResultDialog.ascx" TagPrefix="uc" TagName="ResultDialog" %>
<uc:ResultDialog ID="ResultDialog" runat="server" />
<asp:ObjectDataSource ID="MenuItemsObjectDataSource" runat="server" TypeName="Obedar.Managers.MealManager" OnSelecting="MenuItemsObjectDataSource_Selecting" />
<%-- Mono's ObjectDataSource never raises Init, so the list's Init runs MenuItemsObjectDataSource_Init. --%>
<asp:ListView ID="MenuItemsListView" runat="server" DataSourceID="MenuItemsObjectDataSource" OnInit="MenuItemsObjectDataSource_Init">
    <LayoutTemplate>
        <asp:Panel ID="Panel1" runat="server" OnInit="Panel1_Init">
            <table>
                <tr><th></th><th>Názov</th><th>Typ</th><th>Popis</th><th>Cena</th></tr>
                <asp:PlaceHolder ID="itemPlaceholder" runat="server" />
            </table>
            <asp:Button ID="OrderMenuItemsButton" runat="server" Text="Objednať" Visible="false" OnInit="OrderMenuItemsButton_Init" OnClick="OrderMenuItemsButton_Click" />
            <asp:Button ID="DeleteMenuItemsButton" runat="server" Text="Odstrániť z jedálneho lístka" Visible="false" OnInit="DeleteMenuItemsButton_Init" OnClick="DeleteMenuItemsButton_Click" />
        </asp:Panel>
    </LayoutTemplate>
    <ItemTemplate>
        <tr><td><asp:CheckBox ID="MealCheckBox" runat="server" Text='<%# Eval("MealId") %>' /></td>
            <td><%# Eval("Name") %></td>
            <td><%# ((Obedar.Model.Meal)Container.DataItem).GetMealTypeString() %></td>
            <td><%# Eval("Description") %></td>
            <td><%# Eval("Price", "{0:0.00}") %></td>
        </tr>
    </ItemTemplate>
    <EmptyDataTemplate><p>Žiadne jedlá.</p></EmptyDataTemplate>
</asp:ListView>
