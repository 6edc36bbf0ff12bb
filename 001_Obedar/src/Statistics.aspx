<%@ Page Title="Štatistiky" Language="C#" MasterPageFile="~/LocalMaster.Master" AutoEventWireup="true" CodeBehind="Statistics.aspx.cs" Inherits="Obedar.Statistics" %>
<%@ Register Src="~/Controls/StatisticsControl.ascx" TagPrefix="uc" TagName="StatisticsControl" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Štatistiky</h2>
    <uc:StatisticsControl ID="StatisticsControl" runat="server" />
</asp:Content>
