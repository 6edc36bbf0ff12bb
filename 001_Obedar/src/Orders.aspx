<%@ Page Title="Objednávky" Language="C#" MasterPageFile="~/LocalMaster.Master" AutoEventWireup="true" CodeBehind="Orders.aspx.cs" Inherits="Obedar.Orders" %>
<%@ Register Src="~/Controls/MenuItemsControl.ascx" TagPrefix="uc" TagName="MenuItemsControl" %>
<%@ Register Src="~/Controls/OrdersControl.ascx" TagPrefix="uc" TagName="OrdersControl" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Objednávky</h2>
    <asp:Calendar ID="Calendar1" runat="server" OnInit="Calendar1_Init" OnSelectionChanged="Calendar1_SelectionChanged" OnDayRender="Calendar1_DayRender" />
    <h3>Jedálny lístok</h3>
    <uc:MenuItemsControl ID="MenuItemsControl" runat="server" />
    <h3>Moje objednávky</h3>
    <uc:OrdersControl ID="OrdersControl" runat="server" />
</asp:Content>
