// Stand-in for NGit's configuration classes (NGit.StoredConfig, NGit.Storage.File.FileBasedConfig): values are held
// in memory and written to the file by the git program ("git config --file").
namespace NGit
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Configuration values by section, subsection and name; changes stay in memory until Save.
    /// </summary>
    public abstract class StoredConfig
    {
        private readonly List<Entry> entries = new List<Entry>();

        /// <summary>
        /// The git config arguments that Save replays, in order.
        /// </summary>
        private readonly List<string[]> changes = new List<string[]>();

        public int GetInt(string section, string name, int defaultValue)
        {
            var value = this.GetString(section, null, name);
            // A value such as "1k" throws FormatException here, whereas NGit, like JGit, accepts
            // the k, m and g suffixes.
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }

        public void SetInt(string section, string subsection, string name, int value)
        {
            this.SetString(section, subsection, name, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetBoolean(string section, string subsection, string name, bool value)
        {
            this.SetString(section, subsection, name, value ? "true" : "false");
        }

        public void SetString(string section, string subsection, string name, string value)
        {
            this.SetStringList(section, subsection, name, new[] { value });
        }

        public void Unset(string section, string subsection, string name)
        {
            this.entries.RemoveAll(e => e.Matches(section, subsection, name));
            this.changes.Add(new[] { "--unset-all", Key(section, subsection, name) });
        }

        public void UnsetSection(string section, string subsection)
        {
            this.entries.RemoveAll(e => e.Matches(section, subsection, null));
            this.changes.Add(new[] { "--remove-section", Key(section, subsection, null) });
        }

        public abstract void Save();

        internal string GetString(string section, string subsection, string name) => this.GetStringList(section, subsection, name).LastOrDefault();

        internal string[] GetStringList(string section, string subsection, string name)
        {
            return this.entries.Where(e => e.Matches(section, subsection, name)).Select(e => e.Value).ToArray();
        }

        internal void SetStringList(string section, string subsection, string name, IEnumerable<string> values)
        {
            this.Unset(section, subsection, name);
            foreach (var value in values)
            {
                this.entries.Add(new Entry(section, subsection, name, value));
                this.changes.Add(new[] { "--add", Key(section, subsection, name), value });
            }
        }

        /// <summary>
        /// "key=value" for each value changed and not saved yet.
        /// </summary>
        internal IEnumerable<string> Overrides()
        {
            var keys = new HashSet<string>(this.changes.Select(c => c[1]), StringComparer.OrdinalIgnoreCase);
            return this.entries.Where(e => keys.Contains(e.Key)).Select(e => e.Key + "=" + e.Value).ToArray();
        }

        /// <summary>
        /// Reads the output of "git config --list -z": "key\nvalue" records.
        /// </summary>
        protected void Load(IEnumerable<string> records)
        {
            this.entries.Clear();
            foreach (var record in records)
            {
                var key = record.Split('\n')[0];
                var first = key.IndexOf('.');
                var last = key.LastIndexOf('.');
                var subsection = last > first ? key.Substring(first + 1, last - first - 1) : null;
                this.entries.Add(new Entry(key.Substring(0, first), subsection, key.Substring(last + 1), record.Length > key.Length ? record.Substring(key.Length + 1) : "true"));
            }
        }

        /// <summary>
        /// Hands the pending changes to the writer and forgets them.
        /// </summary>
        protected void Flush(Action<string[]> write)
        {
            foreach (var change in this.changes)
            {
                write(change);
            }

            this.changes.Clear();
        }

        private static string Key(string section, string subsection, string name)
        {
            return section + (subsection == null ? string.Empty : "." + subsection) + (name == null ? string.Empty : "." + name);
        }

        /// <summary>
        /// Sections and names compare without case, subsections with case, as git does.
        /// </summary>
        private sealed class Entry
        {
            public Entry(string section, string subsection, string name, string value)
            {
                this.Section = section;
                this.Subsection = subsection;
                this.Name = name;
                this.Value = value;
            }

            public string Section { get; }

            public string Subsection { get; }

            public string Name { get; }

            public string Value { get; }

            public string Key => StoredConfig.Key(this.Section, this.Subsection, this.Name);

            public bool Matches(string section, string subsection, string name)
            {
                return string.Equals(this.Section, section, StringComparison.OrdinalIgnoreCase)
                    && this.Subsection == subsection
                    && (name == null || string.Equals(this.Name, name, StringComparison.OrdinalIgnoreCase));
            }
        }
    }
}

namespace NGit.Storage.File
{
    using System.IO;
    using System.Linq;

    /// <summary>
    /// The configuration file of a repository.
    /// </summary>
    public class FileBasedConfig : StoredConfig
    {
        private readonly string path;

        public FileBasedConfig(string path)
        {
            this.path = path;
            // The file is read here, in the constructor, whereas NGit's FileBasedConfig reads it
            // only when Load is called. If git exits with an error, the configuration starts
            // empty.
            var result = GitProgram.Run(Path.GetDirectoryName(path), new[] { "config", "--file", path, "--list", "-z" });
            this.Load(result.ExitCode == 0 ? result.Fields : new string[0]);
        }

        /// <summary>
        /// Replays the changes with git config; unsetting what is not there is no error.
        /// </summary>
        public override void Save()
        {
            // Only the recorded changes are replayed onto the file, so other lines that changed on
            // disk since loading survive. NGit instead rewrites the whole file from memory.
            this.Flush(change =>
            {
                var result = GitProgram.Run(Path.GetDirectoryName(this.path), new[] { "config", "--file", this.path }.Concat(change).ToArray());
                if (!change[0].StartsWith("--unset") && change[0] != "--remove-section")
                {
                    GitProgram.Check(result);
                }
            });
        }
    }
}
