// Stand-in for the BundleReference control of Microsoft.AspNet.Web.Optimization.WebForms, which
// no package registry here serves: it renders a stylesheet link to its Path.
using System.Web;
using System.Web.UI;

namespace Microsoft.AspNet.Web.Optimization.WebForms
{
    public class BundleReference : Control
    {
        public string Path { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<link href=\"" + HttpUtility.HtmlAttributeEncode(ResolveUrl(Path ?? "~/")) + "\" rel=\"stylesheet\" />");
        }
    }
}
