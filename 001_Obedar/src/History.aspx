<%@ Page Title="História objednávok" Language="C#" MasterPageFile="~/LocalMaster.Master" AutoEventWireup="true" CodeBehind="History.aspx.cs" Inherits="Obedar.History" %>
<%@ Register Src="~/Controls/StatisticsControl.ascx" TagPrefix="uc" TagName="StatisticsControl" %>
<asp:Content ContentPlaceHolderID="head" runat="server">
    <webopt:BundleReference ID="BundleReference1" runat="server" Visible="false" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>História objednávok</h2>
    <uc:StatisticsControl ID="StatisticsControl" runat="server" OnInit="StatisticsControl_Init" />
</asp:Content>
