<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ResultDialog.ascx.cs" Inherits="Obedar.Controls.ResultDialog" %>
<div>
    <h3><%# Title %></h3>
    <p><%# Message %></p>
    <p><%# Message2 %></p>
</div>
