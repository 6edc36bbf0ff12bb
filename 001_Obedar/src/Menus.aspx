<%@ Page Title="Jedálne lístky" Language="C#" MasterPageFile="~/LocalMaster.Master" AutoEventWireup="true" CodeBehind="Menus.aspx.cs" Inherits="Obedar.Menus" %>
<%@ Register Src="~/Controls/ResultDialog.ascx" TagPrefix="uc" TagName="ResultDialog" %>
<%@ Register Src="~/Controls/MenuItemsControl.ascx" TagPrefix="uc" TagName="MenuItemsControl" %>
<%@ Register Src="~/Controls/MealsCompact.ascx" TagPrefix="uc" TagName="MealsCompact" %>
<asp:Content ContentPlaceHolderID="head" runat="server">
    <webopt:BundleReference ID="BundleReference1" runat="server" Visible="false" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Jedálne lístky</h2>
    <uc:ResultDialog ID="ResultDialog" runat="server" />
    <asp:Calendar ID="Calendar1" runat="server" OnInit="Calendar1_Init" OnSelectionChanged="Calendar1_SelectionChanged" OnDayRender="Calendar1_DayRender" />
    <h3>Jedálny lístok</h3>
    <uc:MenuItemsControl ID="MenuItems1" runat="server" />
    <h3>Jedlá na pridanie</h3>
    <uc:MealsCompact ID="MealsCompact1" runat="server" />
</asp:Content>
