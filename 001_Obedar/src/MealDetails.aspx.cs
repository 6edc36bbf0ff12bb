/*
 * Backs a FormView page that shows, edits or inserts a single meal. SelectMeal and UpdateMeal are
 * model-binding methods that each open their own short-lived context. SaveMeal creates a MainMeal
 * or Soup according to the type drop-down and stores it through the Obedar manager aggregate. That
 * drop-down is captured in its Init handler, so SaveMeal relies on the handler having run in the
 * same request. Without a query string the form opens in insert mode.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Obedar.Model;
using System.Web.ModelBinding;
using System.ComponentModel.DataAnnotations;
using Obedar.Managers;


namespace Obedar
{
    public partial class MealDetails : System.Web.UI.Page
    {

        public DropDownList TypeDropDownList { get; set; }
        /// <summary>
        /// The id comes from the query string. The context is disposed before returning, so the
        /// meal comes back detached, or null when no meal has that id.
        /// </summary>
        public Meal SelectMeal([QueryString]int id)
        {
            Meal result;
            using (var context = new ObedarContext())
            {
                result = context.Meals.Find(id);
            }
            return result;
        }
        public void UpdateMeal(int MealId)
        {
            using (var context = new ObedarContext())
            {
                var item = context.Meals.Find(MealId);

                if (item == null)
                {
                    // The item wasn't found
                    ModelState.AddModelError("", String.Format("Jedlo s id {0} nebolo nájdené",
                                                               MealId));
                    return;
                }

                // Copies the posted form values onto the tracked entity. Changes are saved only
                // when validation passed; otherwise the errors stay in ModelState for the page to
                // show.
                TryUpdateModel(item);
                if (ModelState.IsValid)
                {
                    // Save changes
                    context.SaveChanges();
                }
            }
        }
        public void SaveMeal()
        {
            Meal newMeal = null;
            // These texts must match the items added in TypeDropDownList_Init.
            if (TypeDropDownList.SelectedValue == "Hlavné jedlo")
            {
                newMeal = new MainMeal();
            }
            if (TypeDropDownList.SelectedValue == "Polievka")
            {
                newMeal = new Soup();
            }
            // New meals are marked active before the posted values are bound.
            newMeal.State = (int)MealState.Active;
            this.TryUpdateModel<Meal>(newMeal);
            
            
            if (ModelState.IsValid)
            {
                using (var ctx = new Obedar.Managers.Obedar())
                {
                    ctx.MealManager.Create(newMeal);
                    ctx.SaveChanges();
                    
                }
                // The redirect happens only after a successful save; an invalid model re-renders
                // the form with its errors.
                Response.Redirect("~/Meals.aspx");
            }
        }

        public string GetStateDescription(int state)
        {
            // Any integer casts to the enum, so values outside the named states fall through to
            // "Neznámy".
            MealState mealState = (MealState) state;
            switch (mealState)
            {
                case MealState.Active:
                    return "Aktívny";
                case MealState.Deleted:
                    return "Zmazaný";
            }
            return "Neznámy";
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.Page.ClientQueryString))
            {
                fvDataBinding.ChangeMode(FormViewMode.Insert);
            }

        }



        protected void fvDataBinding_ItemCreated(object sender, EventArgs e)
        {
            
        }



        protected void TypeDropDownList_Init(object sender, EventArgs e)
        {
            // Items are added on every Init, so the list is rebuilt on each request.
            TypeDropDownList = sender as DropDownList;
            TypeDropDownList.Items.Add("Hlavné jedlo");
            TypeDropDownList.Items.Add("Polievka");
        }

        protected void TypeDropDownList_DataBinding(object sender, EventArgs e)
        {
            
        }

         
    }

}
