// Stand-in for the Android API members ZenreDor's Utils/Sistema.cs calls. The device's id and
// model come from the ANDROID_ID and ANDROID_MODEL settings (environment), set by the device
// stand-in (stubs/AndroidHost).
namespace Android.Content
{
    public class ContentResolver
    {
    }

    public class Context
    {
        public ContentResolver ContentResolver { get; } = new();
    }
}

namespace Android.App
{
    public static class Application
    {
        public static Android.Content.Context Context { get; } = new();
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                return Environment.GetEnvironmentVariable(name.ToUpperInvariant());
            }
        }
    }
}

namespace Android.OS
{
    public static class Build
    {
        public static string Model => Environment.GetEnvironmentVariable("ANDROID_MODEL");
    }
}
