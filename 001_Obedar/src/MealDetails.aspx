<%@ Page Title="Jedlo" Language="C#" MasterPageFile="~/LocalMaster.Master" AutoEventWireup="true" CodeBehind="MealDetails.aspx.cs" Inherits="Obedar.MealDetails" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Jedlo</h2>
    <asp:ValidationSummary ID="ValidationSummary1" runat="server" ShowModelStateErrors="true" />
    <asp:FormView ID="fvDataBinding" runat="server" RenderOuterTable="false" DataKeyNames="MealId" ItemType="Obedar.Model.Meal" DefaultMode="Edit"
        SelectMethod="SelectMeal" InsertMethod="SaveMeal" UpdateMethod="UpdateMeal" OnItemCreated="fvDataBinding_ItemCreated">
        <EditItemTemplate>
            <p>Názov: <asp:TextBox ID="NameTextBox" runat="server" Text='<%# Bind("Name") %>' /></p>
            <p>Popis: <asp:TextBox ID="DescriptionTextBox" runat="server" TextMode="MultiLine" Text='<%# Bind("Description") %>' /></p>
            <p>Cena: <asp:TextBox ID="PriceTextBox" runat="server" Text='<%# Bind("Price", "{0:0.00}") %>' /></p>
            <asp:Button ID="UpdateButton" runat="server" CommandName="Update" Text="Uložiť" />
        </EditItemTemplate>
        <InsertItemTemplate>
            <p>Typ: <asp:DropDownList ID="TypeDropDownList" runat="server" OnInit="TypeDropDownList_Init" OnDataBinding="TypeDropDownList_DataBinding" /></p>
            <p>Názov: <asp:TextBox ID="NameTextBox" runat="server" Text='<%# Bind("Name") %>' /></p>
            <p>Popis: <asp:TextBox ID="DescriptionTextBox" runat="server" TextMode="MultiLine" Text='<%# Bind("Description") %>' /></p>
            <p>Cena: <asp:TextBox ID="PriceTextBox" runat="server" Text='<%# Bind("Price", "{0:0.00}") %>' /></p>
            <asp:Button ID="InsertButton" runat="server" CommandName="Insert" Text="Vytvoriť" />
        </InsertItemTemplate>
    </asp:FormView>
    <p><a href="Meals.aspx">Späť na jedlá</a></p>
</asp:Content>
