/*
 * Constant string keys for build result entries. Some differ from their member names: Path maps to
 * "FullPath" and FileName maps to "Filename". Code should use these constants rather than retyping
 * the literals.
 */
namespace Telerik.BlackDragon.Common.Data
{
    public static class BuildResultKeys
    {
        public const string Path = "FullPath";
        public const string Platform = "Platform";
        public const string FileName = "Filename";
        public const string Extension = "Extension";
        public const string Format = "Format";
        public const string Disposition = "Disposition";
        public const string AcceptResults = "AcceptResults";
        public const string Key = "Key";
        public const string Value = "Value";
        public const string Architecture = "Architecture";
    }
}
