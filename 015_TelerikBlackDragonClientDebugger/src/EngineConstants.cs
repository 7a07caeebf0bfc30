/*
 * Holds the debug engine's shared identifiers. These are GUIDs for the engine, the script,
 * JavaScript and TypeScript languages, and the locals and arguments filters that
 * AD7StackFrame.EnumProperties compares against. It also holds language names, file extensions and
 * a default evaluation timeout. The Guid and TimeSpan members are static writable fields, set once
 * when the type initializes, mostly by parsing the string constants below.
 */
using System;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public class EngineConstants
    {
        /// <summary>
        /// EngineIdentifier is EngineClassId wrapped in braces, a form the Guid constructor
        /// accepts.
        /// </summary>
        public static Guid EngineIdentifierGuid = new Guid(EngineIdentifier);
        public static Guid ScriptDebugLanguagegGuid = new Guid(ScriptDebugLanguageString);
        public static Guid JavaScriptLanguageGuid = new Guid(JavaScriptLanguageString);
        public static Guid TypeScriptLanguageGuid = new Guid(TypeScriptLanguageString);

        /// <summary>
        /// These filter GUIDs are matched by equality in EnumProperties to choose between locals,
        /// arguments, or E_NOTIMPL.
        /// </summary>
        public static Guid GuidFilterLocals = new Guid("b200f725-e725-4c53-b36a-1ec27aef12ef");
        public static Guid GuidFilterArgs = new Guid("804bccea-0475-4ae7-8a46-1862688ab863");
        public static Guid GuidFilterLocalsPlusArgs = new Guid("e74721bb-10c0-40f5-807f-920d37f95419");
        public static Guid GuidFilterAllLocalsPlusArgs = new Guid("939729a8-4cb0-4647-9831-7ff465240d5f");
        public static Guid GuidFilterAllLocals = new Guid("196db21f-5f22-45a9-b5a3-32cddb30db06");

        public const string EngineName = "AppBuilderDebuggingEngine";
        /// <summary>
        /// The engine's id is also the COM class id of <see cref="AD7Engine"/>, which the package registers.
        /// </summary>
        public const string EngineClassId = "4CC6DF14-0AB5-4A91-8BB4-EB0BF233D0FE";
        public const string EngineIdentifier = "{" + EngineClassId + "}";

        public const string ScriptDebugLanguageString = "{F7FA31DA-C32A-11D0-B442-00A0244A1DD2}";
        public const string JavaScriptLanguageString = "{3A12D0B6-C26C-11D0-B442-00A0244A1DD2}";
        public const string TypeScriptLanguageString = "{87BDF188-E6E8-4FCF-A82A-9B8506E01847}";

        public const string JavaScriptLanguageName = "JavaScript";
        public const string TypeScriptLanguageName = "TypeScript";

        public const string JavaScriptFileExtension = ".js";
        public const string TypeScriptFileExtension = ".ts";
        /// <summary>
        /// Concatenated at compile time to ".js.map".
        /// </summary>
        public const string SourceMapFileExtension = JavaScriptFileExtension + ".map";

        /// <summary>
        /// One second.
        /// </summary>
        public static TimeSpan DefaultEvalTimeout = TimeSpan.FromMilliseconds(1000);
    }
}
