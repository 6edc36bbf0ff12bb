// Stand-in for ASP.NET 4.5 Web Forms model binding, which Mono's System.Web lacks: a FormView
// with SelectMethod, InsertMethod, UpdateMethod and ItemType (put in place of asp:FormView by
// Web.config's tagMapping), TryUpdateModel's work, and a ModelStateDictionary whose errors show
// in the page's ValidationSummary.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Obedar.Stubs
{
    public class ModelBindingFormView : FormView
    {
        private bool bindAgain;

        public new string SelectMethod { get; set; }

        public new string InsertMethod { get; set; }

        public new string UpdateMethod { get; set; }

        public new string ItemType { get; set; }

        /// <summary>
        /// The values of the template's two-way Bind() fields posted with the last Insert or Update.
        /// </summary>
        public IOrderedDictionary Values { get; private set; }

        /// <summary>
        /// Binds the object the page's select method returns, its parameters taken by name from the
        /// query string; the insert form needs no object.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            if (!Page.IsPostBack || bindAgain)
            {
                object item = CurrentMode == FormViewMode.Insert ? null
                    : Invoke(SelectMethod, p => Page.Request.QueryString[p.Name]);
                DataSource = item == null ? new object[0] : new[] { item };
                DataBind();
            }
            base.OnPreRender(e);
        }

        /// <summary>
        /// Insert calls the insert method; Update calls the update method with the data key values
        /// as its arguments.
        /// </summary>
        protected override bool OnBubbleEvent(object source, EventArgs e)
        {
            var command = e as CommandEventArgs;
            if (command == null || (command.CommandName != "Insert" && command.CommandName != "Update"))
            {
                return base.OnBubbleEvent(source, e);
            }
            Values = new OrderedDictionary();
            ExtractRowValues(Values, false);
            if (command.CommandName == "Insert")
            {
                Invoke(InsertMethod, p => null);
            }
            else
            {
                Invoke(UpdateMethod, p => DataKey.Values[p.Name]);
                bindAgain = true;
            }
            return true;
        }

        private object Invoke(string name, Func<ParameterInfo, object> argument)
        {
            MethodInfo method = Page.GetType().GetMethod(name);
            object[] arguments = method.GetParameters().Select(p =>
            {
                object value = argument(p);
                return value == null || p.ParameterType.IsInstanceOfType(value) ? value
                    : TypeDescriptor.GetConverter(p.ParameterType).ConvertFrom(null, Thread.CurrentThread.CurrentCulture, value);
            }).ToArray();
            try
            {
                return method.Invoke(Page, arguments);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// Sets the posted values on the model's properties, converted in the page's culture, and
        /// records conversion and data-annotation errors in the model state.
        /// </summary>
        public bool TryUpdateModel(object model, ModelStateDictionary modelState)
        {
            foreach (DictionaryEntry entry in Values)
            {
                PropertyInfo property = model.GetType().GetProperty((string)entry.Key);
                string text = entry.Value as string;
                if (property == null || !property.CanWrite)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(text))
                {
                    if (!property.PropertyType.IsValueType)
                    {
                        property.SetValue(model, null, null);
                    }
                    continue;
                }
                try
                {
                    property.SetValue(model, TypeDescriptor.GetConverter(property.PropertyType)
                        .ConvertFromString(null, Thread.CurrentThread.CurrentCulture, text), null);
                }
                catch (Exception)
                {
                    modelState.AddModelError(property.Name, "Hodnota '" + text + "' nie je platná pre " + property.Name + ".");
                }
            }
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(model, new ValidationContext(model, null, null), results, true);
            foreach (var result in results)
            {
                modelState.AddModelError(result.MemberNames.FirstOrDefault() ?? "", result.ErrorMessage);
            }
            return modelState.IsValid;
        }
    }

    /// <summary>
    /// Model errors; each one is also a failed validator of the page, so ValidationSummary shows it.
    /// </summary>
    public class ModelStateDictionary
    {
        private readonly Page page;
        private int errors;

        public ModelStateDictionary(Page page)
        {
            this.page = page;
        }

        public bool IsValid
        {
            get { return errors == 0; }
        }

        public void AddModelError(string key, string errorMessage)
        {
            errors++;
            page.Validators.Add(new ModelError { ErrorMessage = errorMessage });
        }

        private sealed class ModelError : IValidator
        {
            public string ErrorMessage { get; set; }

            public bool IsValid
            {
                get { return false; }
                set { }
            }

            public void Validate()
            {
            }
        }
    }
}
