namespace SemVer
{
    using SemanticVersioning;

    /// <summary>
    /// npm-style version ranges for the versions of the SemanticVersioning package.
    /// </summary>
    public static class SemanticVersionExtensions
    {
        /// <summary>
        /// True when the version lies in the range, such as "&gt;=3.5.0" or "^1.2"; a range that can't be read throws.
        /// </summary>
        public static bool Satisfies(this Version version, string range)
        {
            return new Range(range, true).IsSatisfied(version);
        }
    }
}
