<%@ Page Title="Jedlá" Language="C#" MasterPageFile="~/LocalMaster.Master" AutoEventWireup="true" CodeBehind="Meals.aspx.cs" Inherits="Obedar.Meals" %>
<%@ Register Src="~/Controls/ResultDialog.ascx" TagPrefix="uc" TagName="ResultDialog" %>
<asp:Content ContentPlaceHolderID="head" runat="server">
    <webopt:BundleReference ID="BundleReference1" runat="server" Visible="false" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Jedlá</h2>
    <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
        <ProgressTemplate>Načítava sa...</ProgressTemplate>
    </asp:UpdateProgress>
    <p><a href="MealDetails.aspx">Nové jedlo</a></p>
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <uc:ResultDialog ID="ResultDialog" runat="server" />
            <asp:ListView ID="MealsListView" runat="server" OnInit="MealsListView_Init">
                <LayoutTemplate>
                    <asp:Panel ID="MealsTablePanel" runat="server" OnInit="MealsTablePanel_Init">
                        <table>
                            <tr>
                                <th>Id <asp:LinkButton runat="server" Text="▲" CommandArgument="IdAsc" OnCommand="Sort_Command" /><asp:LinkButton runat="server" Text="▼" CommandArgument="IdDesc" OnCommand="Sort_Command" /></th>
                                <th>Názov <asp:LinkButton runat="server" Text="▲" CommandArgument="NameAsc" OnCommand="Sort_Command" /><asp:LinkButton runat="server" Text="▼" CommandArgument="NameDesc" OnCommand="Sort_Command" /></th>
                                <th>Typ <asp:LinkButton runat="server" Text="▲" CommandArgument="TypeAsc" OnCommand="Sort_Command" /><asp:LinkButton runat="server" Text="▼" CommandArgument="TypeDesc" OnCommand="Sort_Command" /></th>
                                <th>Popis <asp:LinkButton runat="server" Text="▲" CommandArgument="DescriptionAsc" OnCommand="Sort_Command" /><asp:LinkButton runat="server" Text="▼" CommandArgument="DescriptionDesc" OnCommand="Sort_Command" /></th>
                                <th>Cena <asp:LinkButton runat="server" Text="▲" CommandArgument="PriceAsc" OnCommand="Sort_Command" /><asp:LinkButton runat="server" Text="▼" CommandArgument="PriceDesc" OnCommand="Sort_Command" /></th>
                                <th>Stav <asp:LinkButton runat="server" Text="▲" CommandArgument="StateAsc" OnCommand="Sort_Command" /><asp:LinkButton runat="server" Text="▼" CommandArgument="StateDesc" OnCommand="Sort_Command" /></th>
                                <th></th>
                            </tr>
                            <asp:PlaceHolder ID="itemPlaceholder" runat="server" />
                        </table>
                    </asp:Panel>
                </LayoutTemplate>
                <ItemTemplate>
                    <tr>
                        <td><%# Eval("MealId") %></td>
                        <td><a href='MealDetails.aspx?id=<%# Eval("MealId") %>'><%# Eval("Name") %></a></td>
                        <td><%# ((Obedar.Model.Meal)Container.DataItem).GetMealTypeString() %></td>
                        <td><%# Eval("Description") %></td>
                        <td><%# Eval("Price", "{0:0.00}") %></td>
                        <td><%# (int)Eval("State") == (int)Obedar.Model.MealState.Active ? "Aktívny" : "Deaktivovaný" %></td>
                        <td>
                            <asp:LinkButton runat="server" Text="Deaktivovať" CommandName="Delete" CommandArgument='<%# Eval("MealId") %>' OnCommand="ManageMealButton_Command" Visible='<%# (int)Eval("State") == (int)Obedar.Model.MealState.Active %>' />
                            <asp:LinkButton runat="server" Text="Aktivovať" CommandName="Restore" CommandArgument='<%# Eval("MealId") %>' OnCommand="ManageMealButton_Command" Visible='<%# (int)Eval("State") != (int)Obedar.Model.MealState.Active %>' />
                        </td>
                    </tr>
                </ItemTemplate>
            </asp:ListView>
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
