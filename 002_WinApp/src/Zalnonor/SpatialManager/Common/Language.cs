namespace Zalnonor.SpatialManager.Common
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// A language the user interface can be shown in: the neutral one of the program and each one
    /// whose satellite resources lie beside the program.
    /// </summary>
    public class Language
    {
        private const string NeutralCode = "en";

        private readonly CultureInfo culture;

        private Language(CultureInfo culture)
        {
            this.culture = culture;
        }

        public string LanguageCode
        {
            get { return this.culture.TwoLetterISOLanguageName; }
        }

        public string CultureCode
        {
            get { return this.culture.Name; }
        }

        public static Language[] GetUICultures()
        {
            List<Language> list = new List<Language>();
            list.Add(new Language(CultureInfo.GetCultureInfo(NeutralCode)));
            Assembly assembly = Assembly.GetExecutingAssembly();
            string dir = Path.GetDirectoryName(assembly.Location);
            string resources = assembly.GetName().Name + ".resources.dll";
            if (Directory.Exists(dir))
            {
                foreach (string sub in Directory.GetDirectories(dir))
                {
                    if (!File.Exists(Path.Combine(sub, resources)))
                    {
                        continue;
                    }
                    try
                    {
                        CultureInfo culture = CultureInfo.GetCultureInfo(Path.GetFileName(sub));
                        if (culture.TwoLetterISOLanguageName != NeutralCode)
                        {
                            list.Add(new Language(culture));
                        }
                    }
                    catch (CultureNotFoundException)
                    {
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// The language of the given code; an empty code asks for the language of the current UI
        /// culture. Null when the program has no such language.
        /// </summary>
        public static Language GetUICulture(string languageCode)
        {
            if (string.IsNullOrEmpty(languageCode))
            {
                languageCode = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            }
            foreach (Language language in GetUICultures())
            {
                if (string.Equals(language.LanguageCode, languageCode, StringComparison.OrdinalIgnoreCase))
                {
                    return language;
                }
            }
            return null;
        }

        public override string ToString()
        {
            return this.culture.NativeName;
        }
    }
}
