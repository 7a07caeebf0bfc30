// Stand-in for the data structures of the code text model (Telerik.Windows.Documents.Code.Core, .CompressedList,
// .IntervalTree) and its helpers (Telerik.Windows.Documents.Code.Utilities): a balanced search tree, a list of value
// ranges and an interval tree.
namespace Telerik.Windows.Documents.Code.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>A balanced (AA) binary search tree ordered by the items' CompareTo; derived classes may walk the nodes.</summary>
    public class AATree<T> : IEnumerable<T>
        where T : IComparable<T>
    {
        protected readonly AATreeNode sentinel;
        protected AATreeNode root;

        public AATree()
        {
            this.sentinel = new AATreeNode(default(T), null);
            this.sentinel.left = this.sentinel;
            this.sentinel.right = this.sentinel;
            this.sentinel.level = 0;
            this.root = this.sentinel;
        }

        public int Count { get; private set; }

        public void Add(T value)
        {
            this.root = this.Insert(this.root, value);
            this.Count++;
        }

        public bool Remove(T value)
        {
            bool removed = false;
            this.root = this.Delete(this.root, value, ref removed);
            if (removed)
            {
                this.Count--;
            }

            return removed;
        }

        public void Clear()
        {
            this.root = this.sentinel;
            this.Count = 0;
        }

        public IEnumerator<T> GetEnumerator()
        {
            Stack<AATreeNode> stack = new Stack<AATreeNode>();
            AATreeNode node = this.root;
            while (stack.Count > 0 || node != this.sentinel)
            {
                if (node != this.sentinel)
                {
                    stack.Push(node);
                    node = node.left;
                }
                else
                {
                    node = stack.Pop();
                    yield return node.value;
                    node = node.right;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private AATreeNode Skew(AATreeNode node)
        {
            if (node.left.level == node.level && node != this.sentinel)
            {
                AATreeNode left = node.left;
                node.left = left.right;
                left.right = node;
                return left;
            }

            return node;
        }

        private AATreeNode Split(AATreeNode node)
        {
            if (node.right.right.level == node.level && node != this.sentinel)
            {
                AATreeNode right = node.right;
                node.right = right.left;
                right.left = node;
                right.level++;
                return right;
            }

            return node;
        }

        private AATreeNode Insert(AATreeNode node, T value)
        {
            if (node == this.sentinel)
            {
                return new AATreeNode(value, this.sentinel);
            }

            if (value.CompareTo(node.value) < 0)
            {
                node.left = this.Insert(node.left, value);
            }
            else
            {
                node.right = this.Insert(node.right, value);
            }

            return this.Split(this.Skew(node));
        }

        private AATreeNode Delete(AATreeNode node, T value, ref bool removed)
        {
            if (node == this.sentinel)
            {
                return node;
            }

            int comparison = value.CompareTo(node.value);
            if (comparison < 0)
            {
                node.left = this.Delete(node.left, value, ref removed);
            }
            else if (comparison > 0)
            {
                node.right = this.Delete(node.right, value, ref removed);
            }
            else
            {
                removed = true;
                if (node.left == this.sentinel)
                {
                    return node.right;
                }

                if (node.right == this.sentinel)
                {
                    return node.left;
                }

                AATreeNode successor = node.right;
                while (successor.left != this.sentinel)
                {
                    successor = successor.left;
                }

                node.value = successor.value;
                bool ignored = false;
                node.right = this.Delete(node.right, successor.value, ref ignored);
            }

            // Rebalances after the removal.
            int expected = Math.Min(node.left.level, node.right.level) + 1;
            if (expected < node.level)
            {
                node.level = expected;
                if (expected < node.right.level)
                {
                    node.right.level = expected;
                }
            }

            node = this.Skew(node);
            node.right = this.Skew(node.right);
            node.right.right = this.Skew(node.right.right);
            node = this.Split(node);
            node.right = this.Split(node.right);
            return node;
        }

        public class AATreeNode
        {
            public T value;
            public AATreeNode left;
            public AATreeNode right;
            internal int level;

            internal AATreeNode(T value, AATreeNode sentinel)
            {
                this.value = value;
                this.left = sentinel;
                this.right = sentinel;
                this.level = 1;
            }
        }
    }
}

namespace Telerik.Windows.Documents.Code.Core.CompressedList
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>A run of equal values over [Start, End].</summary>
    public class Range<TKey, TValue>
    {
        public Range(TKey start, TKey end, TValue value)
        {
            this.Start = start;
            this.End = end;
            this.Value = value;
        }

        public TKey Start { get; private set; }

        public TKey End { get; private set; }

        public TValue Value { get; private set; }
    }

    /// <summary>Values over the indices [first, last], stored as runs of equal values.</summary>
    public class CompressedList<T> : IEnumerable<Range<long, T>>
    {
        private readonly List<Range<long, T>> ranges = new List<Range<long, T>>();

        public CompressedList(long first, long last)
        {
            if (last >= first)
            {
                this.ranges.Add(new Range<long, T>(first, last, default(T)));
            }
        }

        public T GetValue(long index)
        {
            foreach (Range<long, T> range in this.ranges)
            {
                if (range.Start <= index && index <= range.End)
                {
                    return range.Value;
                }
            }

            return default(T);
        }

        public void SetValue(long start, long end, T value)
        {
            if (end < start)
            {
                return;
            }

            List<Range<long, T>> result = new List<Range<long, T>>();
            bool inserted = false;
            foreach (Range<long, T> range in this.ranges)
            {
                if (range.End < start || range.Start > end)
                {
                    if (!inserted && range.Start > end)
                    {
                        Add(result, new Range<long, T>(start, end, value));
                        inserted = true;
                    }

                    Add(result, range);
                    continue;
                }

                if (range.Start < start)
                {
                    Add(result, new Range<long, T>(range.Start, start - 1, range.Value));
                }

                if (!inserted)
                {
                    Add(result, new Range<long, T>(start, end, value));
                    inserted = true;
                }

                if (range.End > end)
                {
                    Add(result, new Range<long, T>(end + 1, range.End, range.Value));
                }
            }

            if (!inserted)
            {
                Add(result, new Range<long, T>(start, end, value));
            }

            this.ranges.Clear();
            this.ranges.AddRange(result);
        }

        public IEnumerator<Range<long, T>> GetEnumerator()
        {
            return this.ranges.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        private static void Add(List<Range<long, T>> list, Range<long, T> range)
        {
            int last = list.Count - 1;
            if (last >= 0 && list[last].End + 1 == range.Start && EqualityComparer<T>.Default.Equals(list[last].Value, range.Value))
            {
                list[last] = new Range<long, T>(list[last].Start, range.End, range.Value);
            }
            else
            {
                list.Add(range);
            }
        }
    }
}

namespace Telerik.Windows.Documents.Code.Core.IntervalTree
{
    using System;
    using System.Collections.Generic;

    /// <summary>Values stored over closed intervals [start, end], found by point or by overlapping interval.</summary>
    public class IntervalTree<TValue, TKey>
        where TKey : IComparable<TKey>
    {
        private readonly List<Tuple<TKey, TKey, TValue>> intervals = new List<Tuple<TKey, TKey, TValue>>();

        public void AddInterval(TKey start, TKey end, TValue value)
        {
            this.intervals.Add(Tuple.Create(start, end, value));
        }

        public IEnumerable<TValue> Get(TKey point)
        {
            return this.Get(point, point);
        }

        public IEnumerable<TValue> Get(TKey start, TKey end)
        {
            foreach (Tuple<TKey, TKey, TValue> interval in this.intervals)
            {
                if (interval.Item1.CompareTo(end) <= 0 && interval.Item2.CompareTo(start) >= 0)
                {
                    yield return interval.Item3;
                }
            }
        }
    }
}

namespace Telerik.Windows.Documents.Code.Utilities
{
    using System;

    public static class Guard
    {
        public static void ThrowExceptionIfNull(object value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        public static void ThrowExceptionIfNullOrEmpty(string value, string parameterName)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("The value must not be null or empty.", parameterName);
            }
        }
    }

    public static class TelerikHelper
    {
        public static int CombineHashCodes(params int[] hashCodes)
        {
            int hash = 17;
            foreach (int code in hashCodes)
            {
                hash = unchecked((hash * 31) + code);
            }

            return hash;
        }
    }
}
