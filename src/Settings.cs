namespace ZenreDor
{
    /// <summary>
    /// Names of the session preferences the configuration page stores on login.
    /// </summary>
    public static class Settings
    {
        public static string CompanyName => Preferences.Get(nameof(CompanyName), string.Empty);

        public static string WarehouseName => Preferences.Get(nameof(WarehouseName), string.Empty);
    }
}
