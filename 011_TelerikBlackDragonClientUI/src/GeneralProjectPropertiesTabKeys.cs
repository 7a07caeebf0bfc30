/*
 * Constant string keys for project property sections: analytics, code completion, TypeScript,
 * emulator, Android emulator and logging. Because they are const, their values are compiled into
 * each assembly that references them.
 */
namespace Telerik.BlackDragon.Client.UI
{
    public class GeneralProjectPropertiesTabKeys
    {
        public const string AnalytcsSettingsProjectPropertiesIdentifier = "AnalytcsSettings";

        public const string CodeCompletionProjectPropertiesIdentifier = "CodeCompletionSettings";

        public const string TypeScriptPropertiesIdentifier = "TypeScriptSettings";

        public const string EmulatorPropertiesIdentifier = "EmulatorSettings";

        public const string AndroidEmulatorPropertiesIdentifier = "AndroidEmulatorSettings";

        public const string LoggingPropertiesIdentifier = "Logging";
    }
}
