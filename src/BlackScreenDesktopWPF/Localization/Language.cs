namespace BlackScreenDesktopWPF.Localization
{
    /// <summary>
    /// A language the application offers: the name shown to the user and its culture name.
    /// </summary>
    public class Language
    {
        public Language(string name, string cultureName)
        {
            Name = name;
            CultureName = cultureName;
        }

        public string Name { get; }

        public string CultureName { get; }
    }
}
