<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="MealsCompact.ascx.cs" Inherits="Obedar.Controls.MealsCompact" %>
<asp:ObjectDataSource ID="MealsObjectDataSource" runat="server" TypeName="Obedar.Managers.MealManager" SelectMethod="GetMeals" OnSelecting="MealsObjectDataSource_Selecting">
    <SelectParameters>
        <asp:Parameter Name="sortExpression" Type="String" DefaultValue="" />
        <asp:ControlParameter Name="nameSearchString" Type="String" ControlID="SearchTextBox" PropertyName="Text" />
    </SelectParameters>
</asp:ObjectDataSource>
<p>
    <asp:TextBox ID="SearchTextBox" runat="server" />
    <asp:Button ID="SearchButton" runat="server" Text="Hľadať" />
</p>
<asp:ListView ID="MealsListView" runat="server" DataSourceID="MealsObjectDataSource">
    <LayoutTemplate>
        <asp:Panel ID="Panel1" runat="server" OnInit="Panel1_Init">
            <table>
                <tr><th></th><th>Názov</th><th>Typ</th><th>Popis</th><th>Cena</th></tr>
                <asp:PlaceHolder ID="itemPlaceholder" runat="server" />
            </table>
            <asp:Button ID="AddMealsButton" runat="server" Text="Pridať do jedálneho lístka" OnClick="AddMeals_Click" />
        </asp:Panel>
    </LayoutTemplate>
    <ItemTemplate>
        <tr><td><asp:CheckBox ID="MealCheckBox" runat="server" Text='<%# Eval("MealId") %>' /></td>
            <td><%# Eval("Name") %></td>
            <td><%# ((Obedar.Model.Meal)Container.DataItem).GetMealTypeString() %></td>
            <td><%# Eval("Description") %></td>
            <td><%# Eval("Price", "{0:0.00}") %></td>
        </tr>
    </ItemTemplate>
    <EmptyDataTemplate><p>Žiadne jedlá.</p></EmptyDataTemplate>
</asp:ListView>
