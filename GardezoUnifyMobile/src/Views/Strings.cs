namespace Gardezo.UnifyMobile.Views
{
    /// <summary>
    /// The texts the XAML shows through x:Static, and T for any key.
    /// </summary>
    public static class Strings
    {
        public static string Edit => T("Edit");
        public static string Duplicate => T("Duplicate");
        public static string Remove => T("Remove");
        public static string Options => T("Options");
        public static string ReportAssetKey => T("ReportAssetKey");
        public static string ReportComment => T("ReportComment");
        public static string ReportLines => T("ReportLines");

        public static string T(string key)
        {
            return Gardezo.UnifyShared.Strings.T(key);
        }
    }
}
