<%@ Page Title="Objednávky s kartou" Language="C#" MasterPageFile="~/LocalMaster.Master" AutoEventWireup="true" CodeBehind="LocalOrders.aspx.cs" Inherits="Obedar.LocalOrders" %>
<%@ Register Src="~/Controls/MenuItemsControl.ascx" TagPrefix="uc" TagName="MenuItemsControl" %>
<%@ Register Src="~/Controls/OrdersControl.ascx" TagPrefix="uc" TagName="OrdersControl" %>
<asp:Content ContentPlaceHolderID="head" runat="server">
    <webopt:BundleReference ID="BundleReference1" runat="server" Visible="false" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Objednávky s kartou</h2>
    <asp:UpdateProgress ID="UpdateProgress1" runat="server">
        <ProgressTemplate>Načítava sa...</ProgressTemplate>
    </asp:UpdateProgress>
    <p>
        <asp:Label ID="Label1" runat="server" AssociatedControlID="InputReader" Text="Karta:" />
        <asp:TextBox ID="InputReader" runat="server" AutoPostBack="true" OnTextChanged="InputReader_TextChanged" autocomplete="off" />
        <asp:Label ID="LoginProblemInfoLabel" runat="server" />
    </p>
    <asp:PlaceHolder ID="LoggedInPlaceHolder" runat="server" Visible="false">
        <p>Prihlásený: <asp:Label ID="NameLabel" runat="server" /> <asp:LinkButton ID="LogoutUser" runat="server" Text="Odhlásiť" OnClick="LogoutUser_Click" /></p>
    </asp:PlaceHolder>
    <asp:PlaceHolder ID="NotLoggedInPlaceHolder" runat="server">
        <p><asp:Label ID="NotLoggedInLabel" runat="server" Text="Priložte kartu k čítačke." /></p>
    </asp:PlaceHolder>
    <asp:Calendar ID="Calendar1" runat="server" OnInit="Calendar1_Init" OnSelectionChanged="Calendar1_SelectionChanged" OnDayRender="Calendar1_DayRender" />
    <h3>Objednávky</h3>
    <uc:OrdersControl ID="OrdersControl" runat="server" />
    <h3>Jedálny lístok</h3>
    <uc:MenuItemsControl ID="MenuItemsControl" runat="server" />
</asp:Content>
