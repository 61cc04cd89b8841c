// Stand-in for the vendor's common library (Zalnonor.Common): assembly attribute readers.
using System;
using System.Reflection;

namespace Zalnonor.Common
{
    /// <summary>
    /// Reads the descriptive attributes of an assembly; an absent attribute gives an empty string.
    /// </summary>
    public static class AssemblyAttributes
    {
        public static string AssemblyTitle(Assembly assembly)
        {
            AssemblyTitleAttribute a = GetAttribute<AssemblyTitleAttribute>(assembly);
            return a != null && a.Title.Length != 0 ? a.Title : assembly.GetName().Name;
        }

        public static string AssemblyProduct(Assembly assembly)
        {
            AssemblyProductAttribute a = GetAttribute<AssemblyProductAttribute>(assembly);
            return a == null ? string.Empty : a.Product;
        }

        public static string AssemblyCopyright(Assembly assembly)
        {
            AssemblyCopyrightAttribute a = GetAttribute<AssemblyCopyrightAttribute>(assembly);
            return a == null ? string.Empty : a.Copyright;
        }

        public static string AssemblyCompany(Assembly assembly)
        {
            AssemblyCompanyAttribute a = GetAttribute<AssemblyCompanyAttribute>(assembly);
            return a == null ? string.Empty : a.Company;
        }

        public static string AssemblyVersion(Assembly assembly)
        {
            return assembly.GetName().Version.ToString();
        }

        private static T GetAttribute<T>(Assembly assembly) where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(assembly, typeof(T));
        }
    }
}
