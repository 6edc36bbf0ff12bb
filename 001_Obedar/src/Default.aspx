<%@ Page Title="Obedar" Language="C#" MasterPageFile="~/LocalMaster.Master" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="Obedar.Default" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:PlaceHolder ID="NotLoggedInPlaceHolder" runat="server">
        <asp:Login ID="Login1" runat="server" OnAuthenticate="Login1_Authenticate" DestinationPageUrl="~/Default.aspx"
            TitleText="Prihlásenie" UserNameLabelText="Meno:" PasswordLabelText="Heslo:" LoginButtonText="Prihlásiť"
            DisplayRememberMe="false" FailureText="Nesprávne meno alebo heslo."
            UserNameRequiredErrorMessage="Zadajte meno." PasswordRequiredErrorMessage="Zadajte heslo." />
        <p><a href="LocalOrders.aspx">Objednávky s kartou</a> | <a href="Chef.aspx">Kuchyňa</a></p>
    </asp:PlaceHolder>
    <asp:PlaceHolder ID="AdministratorPlaceHolder" runat="server" Visible="false">
        <ul>
            <li><a href="Meals.aspx">Jedlá</a></li>
            <li><a href="Menus.aspx">Jedálne lístky</a></li>
            <li><a href="Statistics.aspx">Štatistiky</a></li>
        </ul>
    </asp:PlaceHolder>
    <asp:PlaceHolder ID="UserPlaceHolder" runat="server" Visible="false">
        <ul>
            <li><a href="Orders.aspx">Objednávky</a></li>
            <li><a href="History.aspx">História objednávok</a></li>
        </ul>
    </asp:PlaceHolder>
</asp:Content>
