/*
 * Identifies a group of format definitions and the groups it must be ordered before or after, kept
 * as comma-separated strings that are split on demand. Equality and hashing use only the
 * identifier, so two groups with the same identifier but different ordering lists count as one,
 * for instance as dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Markers
{
    public class FormatDefinitionGroup : IOrderable, IIdentifiable
    {
        private readonly string identifier;
        private readonly string before;
        private readonly string after;

        public FormatDefinitionGroup(string identifier, string before, string after)
        {
            this.after = after;
            this.before = before;
            this.identifier = identifier;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = (hash * 23) + (this.identifier != null ? this.identifier.GetHashCode() : 0);
                return hash;
            }
        }

        public bool Equals(FormatDefinitionGroup value)
        {
            if (ReferenceEquals(null, value))
            {
                return false;
            }

            if (ReferenceEquals(this, value))
            {
                return true;
            }

            return Equals(this.identifier, value.identifier);
        }

        public override bool Equals(object obj)
        {
            var other = obj as FormatDefinitionGroup;
            if (other == null)
            {
                return false;
            }

            return this.Equals(other);
        }

        public string Identifier
        {
            get
            {
                return this.identifier;
            }
        }

        public IEnumerable<string> ItemsAfter
        {
            get
            {
                return SplitAndTrim(this.after);
            }
        }

        public IEnumerable<string> ItemsBefore
        {
            get
            {
                return SplitAndTrim(this.before);
            }
        }

        /// <summary>
        /// Splits on commas, drops empty pieces, then trims each one, returning a fresh array on
        /// every call; null or empty input gives an empty array. For example "a, b,,c" yields a, b
        /// and c. "a, ,b" yields a, an empty string and b, because trimming runs after empty pieces
        /// are removed.
        /// </summary>
        private static IEnumerable<string> SplitAndTrim(string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return new string[0];
            }

            return
                input.Split(new[] { ",", }, StringSplitOptions.RemoveEmptyEntries)
                     .Select(currentItem => currentItem.Trim())
                     .ToArray();
        }
    }
}
