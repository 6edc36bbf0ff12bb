using Obedar.Stubs;

namespace Obedar
{
    /// <summary>
    /// TryUpdateModel and ModelState through the model-binding stand-in (stubs/), since Mono's
    /// System.Web has neither.
    /// </summary>
    public partial class MealDetails
    {
        private ModelStateDictionary modelState;

        public new ModelStateDictionary ModelState
        {
            get { return modelState ?? (modelState = new ModelStateDictionary(this)); }
        }

        public new bool TryUpdateModel<TModel>(TModel model) where TModel : class
        {
            return ((ModelBindingFormView)fvDataBinding).TryUpdateModel(model, ModelState);
        }
    }
}
