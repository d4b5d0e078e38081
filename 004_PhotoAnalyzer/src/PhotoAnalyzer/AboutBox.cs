using System;
using System.Reflection;
using System.Windows.Forms;

namespace PhotoAnalyzer
{
    /// <summary>
    /// Help > About: product name, version, copyright, company and description of the program,
    /// read from the assembly attributes.
    /// </summary>
    public partial class AboutBox : Form
    {
        public AboutBox()
        {
            InitializeComponent();

            this.Text = "About " + AssemblyProduct;
            this.labelProductName.Text = AssemblyProduct;
            this.labelVersion.Text = "Version " + Constants.BuildVersion;
            this.labelCopyright.Text = AssemblyCopyright;
            this.labelCompanyName.Text = AssemblyCompany;
            this.textBoxDescription.Text = AssemblyDescription;
        }

        /// <summary>
        /// The product name falls back to the application name when the assembly has none.
        /// </summary>
        static string AssemblyProduct
        {
            get
            {
                string product = __GetAttributeValue<AssemblyProductAttribute>(a => a.Product);
                return string.IsNullOrEmpty(product) ? Constants.AppName : product;
            }
        }

        static string AssemblyCopyright
        {
            get
            {
                return __GetAttributeValue<AssemblyCopyrightAttribute>(a => a.Copyright);
            }
        }

        static string AssemblyCompany
        {
            get
            {
                return __GetAttributeValue<AssemblyCompanyAttribute>(a => a.Company);
            }
        }

        static string AssemblyDescription
        {
            get
            {
                return __GetAttributeValue<AssemblyDescriptionAttribute>(a => a.Description);
            }
        }

        /// <summary>
        /// An attribute the assembly does not have gives an empty string.
        /// </summary>
        static string __GetAttributeValue<T>(Func<T, string> value) where T : Attribute
        {
            T attribute = (T)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(T));
            return attribute == null ? string.Empty : value(attribute);
        }
    }
}
