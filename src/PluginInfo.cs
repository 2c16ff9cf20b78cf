/*
 * Holds the plugin's identifier, display name and version as compile-time string constants.
 */
namespace HammerMod;

public static class PluginInfo
{
    public const string PLUGIN_GUID = "Hammer2.0";
    public const string PLUGIN_NAME = "Hammer2.0";
    public const string PLUGIN_VERSION = "1.0.0";
}
