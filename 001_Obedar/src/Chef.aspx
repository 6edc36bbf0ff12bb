<%@ Page Title="Kuchyňa" Language="C#" MasterPageFile="~/LocalMaster.Master" AutoEventWireup="true" CodeBehind="Chef.aspx.cs" Inherits="Obedar.Chef" %>
<%@ Register Src="~/Controls/OrdersControl.ascx" TagPrefix="uc" TagName="OrdersControl" %>
<%@ Register Src="~/Controls/StatisticsControl.ascx" TagPrefix="uc" TagName="StatisticsControl" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Kuchyňa</h2>
    <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1">
        <ProgressTemplate>Načítava sa...</ProgressTemplate>
    </asp:UpdateProgress>
    <h3>Dnešné objednávky</h3>
    <uc:StatisticsControl ID="StatisticsControl" runat="server" OnInit="StatisticsControl_Init" />
    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <p>
                Karta: <asp:TextBox ID="InputReader" runat="server" AutoPostBack="true" OnTextChanged="InputReader_TextChanged" autocomplete="off" />
                <asp:Label ID="LoginProblemInfoLabel" runat="server" />
            </p>
            <asp:PlaceHolder ID="LoggedInPlaceHolder" runat="server" Visible="false">
                <p>Zamestnanec: <asp:Label ID="NameLabel" runat="server" /> <asp:LinkButton ID="LogoutUser" runat="server" Text="Odhlásiť" OnClick="LogoutUser_Click" /></p>
            </asp:PlaceHolder>
            <asp:PlaceHolder ID="NotLoggedInPlaceHolder" runat="server">
                <p><asp:Label ID="NotLoggedInLabel" runat="server" Text="Priložte kartu k čítačke." /></p>
            </asp:PlaceHolder>
            <uc:OrdersControl ID="OrdersControl" runat="server" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
