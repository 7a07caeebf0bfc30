namespace Telerik.BlackDragon.Common.Filtering
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Common.IO;

    /// <summary>
    /// Leaves out the files that ignore patterns name, read as in an .abignore file: one pattern a line, '#' starts a
    /// comment, '!' takes a file back in, and the last pattern that matches a file decides. A pattern without a
    /// slash matches a file or folder name at any depth; one with a slash matches the path from the root, where '*'
    /// stands for any characters but '/', '?' for one of them and "**" for any number of folders. Whatever is in an
    /// ignored folder is ignored.
    /// </summary>
    public abstract class AbIgnoreFileFilterBase : IFilesFilter
    {
        private IList<KeyValuePair<Regex, bool>> rules = new List<KeyValuePair<Regex, bool>>();

        protected AbIgnoreFileFilterBase(IFileContentsProvider fileContentsProvider, FileSystemReference rootReference)
        {
            this.FileContentsProvider = fileContentsProvider;
            this.RootReference = rootReference;
        }

        protected IFileContentsProvider FileContentsProvider { get; private set; }

        protected FileSystemReference RootReference { get; private set; }

        /// <summary>
        /// Reads the patterns; until then every file passes.
        /// </summary>
        public async Task InitlializeAsync()
        {
            var patterns = await this.GetFilterPatternsAsync();
            this.rules = patterns.Where(pattern => !string.IsNullOrWhiteSpace(pattern)).Select(CreateRule).ToList();
        }

        public IEnumerable<FileSystemReference> Apply(IEnumerable<FileSystemReference> files)
        {
            return files.Where(this.IsMatch);
        }

        public bool IsMatch(FileSystemReference file)
        {
            var relativePath = file.CreateRelativePath(this.RootReference).Replace('\\', '/');
            var ignored = false;
            foreach (var rule in this.rules)
            {
                if (rule.Key.IsMatch(relativePath))
                {
                    ignored = !rule.Value;
                }
            }

            return !ignored;
        }

        protected abstract Task<IEnumerable<string>> GetFilterPatternsAsync();

        /// <summary>
        /// The patterns of an ignore file; a missing stream has none.
        /// </summary>
        protected static IEnumerable<string> GetFilterPatternsCore(Stream stream)
        {
            if (stream == null)
            {
                yield break;
            }

            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length > 0 && !line.StartsWith("#"))
                    {
                        yield return line;
                    }
                }
            }
        }

        /// <summary>
        /// The rule's value is true for a pattern that takes files back in.
        /// </summary>
        private static KeyValuePair<Regex, bool> CreateRule(string pattern)
        {
            pattern = pattern.Trim();
            var include = pattern.StartsWith("!");
            pattern = pattern.TrimStart('!').Replace('\\', '/').TrimEnd('/');
            var anchored = pattern.Contains("/");
            pattern = pattern.TrimStart('/');

            var regex = new StringBuilder(anchored ? "^" : "(^|/)");
            for (var i = 0; i < pattern.Length; i++)
            {
                var c = pattern[i];
                if (c == '*' && i + 1 < pattern.Length && pattern[i + 1] == '*')
                {
                    // "**/" is any number of folders, a final "**" anything at all.
                    var followedBySlash = i + 2 < pattern.Length && pattern[i + 2] == '/';
                    regex.Append(followedBySlash ? "(.*/)?" : ".*");
                    i += followedBySlash ? 2 : 1;
                }
                else if (c == '*')
                {
                    regex.Append("[^/]*");
                }
                else if (c == '?')
                {
                    regex.Append("[^/]");
                }
                else
                {
                    regex.Append(Regex.Escape(c.ToString()));
                }
            }

            regex.Append("(/|$)");
            return new KeyValuePair<Regex, bool>(new Regex(regex.ToString(), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant), include);
        }
    }
}
