/*
 * Checks DefaultOrderer, which sorts IOrderable items by the before/after constraints on their
 * identifiers. It also checks AdaptingOrderer, which orders arbitrary values by mapping each one
 * to an IOrderable. Item carries at most one neighbour on each side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.ComponentModel;
using Xunit;

namespace Telerik.BlackDragon.Tests.Client
{
    public class OrdererTests
    {
        private class Item : IOrderable
        {
            public Item(string identifier, string after = null, string before = null)
            {
                this.Identifier = identifier;
                this.ItemsAfter = after == null ? new string[0] : new[] { after };
                this.ItemsBefore = before == null ? new string[0] : new[] { before };
            }

            public string Identifier { get; private set; }

            public IEnumerable<string> ItemsAfter { get; private set; }

            public IEnumerable<string> ItemsBefore { get; private set; }
        }

        private static string Order(params Item[] items)
        {
            return string.Join(",", new DefaultOrderer<Item>().Order(items).Select(item => item.Identifier));
        }

        [Fact]
        public void ItemsFollowTheirConstraintsAndOtherwiseKeepInputOrder()
        {
            // b must follow c, so c moves ahead of b, while a and d keep their input places:
            // a,c,b,d. Likewise, b must precede a and so leads: b,a,c.
            Assert.Equal("a,c,b,d", Order(new Item("a"), new Item("b", after: "c"), new Item("c"), new Item("d")));
            Assert.Equal("b,a,c", Order(new Item("a"), new Item("b", before: "a"), new Item("c")));
        }

        [Fact]
        public void UnknownNeighboursAreIgnoredAndCyclesAreBrokenAtTheEarlierItem()
        {
            // The neighbour "missing" names no item, so a's constraint has no effect.
            Assert.Equal("a,b", Order(new Item("a", after: "missing"), new Item("b")));
            // "a after b" and "b after a" form a cycle. The expected a,b is the input order,
            // meaning a's constraint is the one given up.
            Assert.Equal("a,b", Order(new Item("a", after: "b"), new Item("b", after: "a")));
        }

        [Fact]
        public void RepeatedIdentifiersAreRejected()
        {
            // Two items named a make the orderer throw InvalidOperationException instead of
            // picking one of them.
            Assert.Throws<InvalidOperationException>(() => Order(new Item("a"), new Item("a")));
        }

        [Fact]
        public void AdaptingOrdererOrdersItemsThroughTheirAdaptedForm()
        {
            // "first" maps to an item that must follow "second", so the plain strings come back as
            // second,first.
            var orderer = new AdaptingOrderer<string, Item>(name => new Item(name, after: name == "first" ? "second" : null));

            Assert.Equal(new[] { "second", "first" }, orderer.Order(new[] { "first", "second" }).ToArray());
        }
    }
}
