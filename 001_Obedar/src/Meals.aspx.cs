/*
 * Lists meals in a ListView, re-sorts the list on request, and deactivates or reactivates a meal,
 * showing the outcome in a result dialog. Data is loaded either through the Obedar manager
 * aggregate or through a standalone MealManager. Each handler materializes the list with ToList
 * before its manager is disposed. Changes are saved only when Delete or Restore reports that the
 * meal's state actually changed.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using Obedar.Managers;
using Obedar.Model;


namespace Obedar
{
    public partial class Meals : Page
    {
        #region Protected Events
        protected void Page_Load(object sender, EventArgs e)
        {

            // The data source is set in the list's Init handler. Binding happens only on the first
            // request; on later requests the command handlers do the binding.
            if (!IsPostBack)
            {
                MealsListView.DataBind();

            }
        }
        #endregion
        #region Protected eventhandlers
        protected void MealsListView_Init(object sender, EventArgs e)
        {
            using (var obedar = new Managers.Obedar())
            {

                // The default order is by ascending id.
                MealsListView.DataSource = obedar.MealManager.GetMeals(MealManager.MealSort.IdAsc).ToList();
            }

        }

        protected void Sort_Command(object sender, CommandEventArgs e)
        {
            MealManager.MealSort mSort;

            string arg = e.CommandArgument as string;
            // The command argument must name a MealSort member; an argument that fails to parse
            // leaves the list untouched.
            if (Enum.TryParse(arg, out mSort))
            {
                using (var mealManager = new MealManager())
                {
                    MealsListView.DataSource = mealManager.GetMeals(mSort).ToList();
                    MealsListView.DataBind();
                }

            }

        }






        protected void ManageMealButton_Command(object sender, CommandEventArgs e)
        {
            string command = e.CommandName;
            // The argument carries the meal id as text, which is converted with Convert.ToInt32.
            string mealIdStr = e.CommandArgument as string;

            using (var obedar = new Managers.Obedar())
            {
                var meal = obedar.MealManager.Get(Convert.ToInt32(mealIdStr));
                if (command == "Delete")
                {
                    // Delete returns false when the meal is already inactive. In that case nothing
                    // is saved and only the first message line is set.
                    if (obedar.MealManager.Delete(meal))
                    {
                        obedar.SaveChanges();
                        ResultDialog.Title = "Deaktivácia";
                        ResultDialog.Message = "Obed " + meal.Name + " bol úspešne deaktivovaný.";
                        ResultDialog.Message2 =
                            "Obed nebude možné pridávať do nových jedálnych lístkov.Nebude možné vytvárať objednávky na tento obed.";

                    }
                    else
                    {
                        ResultDialog.Title = "Deaktivácia";
                        ResultDialog.Message = "Obed " + meal.Name + " je už deaktivovaný.";
                    }
                }
                else if (command == "Restore")
                {
                    if (obedar.MealManager.Restore(meal))
                    {
                        obedar.SaveChanges();
                        ResultDialog.Title = "Aktivácia";
                        ResultDialog.Message = "Obed " + meal.Name + " bol úspešne aktivovaný.";
                        ResultDialog.Message2 = "Obed je možné pridávať do nových jedálnych lístkov.";
                    }
                    else
                    {
                        ResultDialog.Title = "Aktivácia";
                        ResultDialog.Message = "Obed " + meal.Name + " je už aktívny.";
                    }
                }
                // After either command the list is rebound in the default GetMeals order, not the
                // last chosen sort. DataBind binds the whole page, including the dialog.
                MealsListView.DataSource = obedar.MealManager.GetMeals().ToList();
                ResultDialog.Visible = true;
                DataBind();
            }
        }


        protected void MealsTablePanel_Init(object sender, EventArgs e)
        {
            (sender as Panel).CssClass = GetTableCssClass();
        }
        #endregion
        #region Private Methods


        private string GetTableCssClass()
        {
            // Returns "TableMeals" when the panel's page is this Meals page, and an empty class
            // otherwise.
            return this.Page is Meals ? "TableMeals" : String.Empty;
        }

        #endregion
    }

}
