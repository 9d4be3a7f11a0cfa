/*
 * Constant identity strings for the plugin: GUID, name and version.
 */
namespace AnotherClassMod
{
    public static class MyPluginInfo
    {
        public const string PLUGIN_GUID = "AnotherClassMod";
        public const string PLUGIN_NAME = "com.github.talvelia.AnotherClassMod";
        public const string PLUGIN_VERSION = "0.0.2";
    }
}
