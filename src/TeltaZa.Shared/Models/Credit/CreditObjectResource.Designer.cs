using System.ComponentModel;
using System.Globalization;
using System.Resources;

namespace TeltaZa.Shared.Models.Credit
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class CreditObjectResource
    {
        private static ResourceManager? resourceMan;

        private static CultureInfo? resourceCulture;

        internal CreditObjectResource()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("TeltaZa.Shared.Models.Credit.CreditObjectResource", typeof(CreditObjectResource).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo? Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string? country_customerType_Required
        {
            get { return ResourceManager.GetString("country_customerType_Required", resourceCulture); }
        }

        internal static string? email_Format
        {
            get { return ResourceManager.GetString("email_Format", resourceCulture); }
        }

        internal static string? generic_Required
        {
            get { return ResourceManager.GetString("generic_Required", resourceCulture); }
        }

        internal static string? phone_Format
        {
            get { return ResourceManager.GetString("phone_Format", resourceCulture); }
        }

        internal static string? zipcode_Format
        {
            get { return ResourceManager.GetString("zipcode_Format", resourceCulture); }
        }
    }
}
