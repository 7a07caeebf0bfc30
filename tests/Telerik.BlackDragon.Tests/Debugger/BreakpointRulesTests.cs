/*
 * Tests how a breakpoint binding decides, hit by hit, whether to stop, from its breakpoint's
 * BreakOn and IsEnabled. It also checks that counting conditions reject a count of zero. Two
 * minimal property-bag classes implement the breakpoint interfaces for ProcessHit to work on. A
 * helper turns a run of hits into a short string, so each case fits in one assertion.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.DebuggerEngine;
using Xunit;

namespace Telerik.BlackDragon.Tests.Debugger
{
    /// <summary>
    /// When a breakpoint hit stops the program: the hit count conditions the debugger sets.
    /// </summary>
    public class BreakpointRulesTests
    {
        /// <summary>
        /// Only BreakOn and IsEnabled are set by the tests; BindAsync completes at once.
        /// </summary>
        private class Breakpoint : IBreakpoint
        {
            public object Data { get; set; }

            public string FileName { get; set; }

            public SourceSpan Location { get; set; }

            public string Condition { get; set; }

            public BreakOn BreakOn { get; set; }

            public bool IsEnabled { get; set; }

            public Task BindAsync()
            {
                return Task.FromResult(0);
            }
        }

        /// <summary>
        /// Binding whose ProcessHit is exercised; HitCount is the counter the expected strings end
        /// with.
        /// </summary>
        private class Binding : IBreakpointBinding
        {
            public object Data { get; set; }

            public IBreakpoint Breakpoint { get; set; }

            public string Id { get; set; }

            public int HitCount { get; set; }

            public Task UpdateAsync()
            {
                return Task.FromResult(0);
            }

            public Task RemoveAsync()
            {
                return Task.FromResult(0);
            }
        }

        /// <summary>
        /// Calls ProcessHit once per hit and writes x for a hit that stops and . for one that does
        /// not, then appends HitCount. For example, Equal 3 over six hits gives ..x...6, stopping
        /// only on the third.
        /// </summary>
        private static string Stops(BreakOn breakOn, bool isEnabled, int hits)
        {
            // A new binding per call starts HitCount at zero, so no case inherits counts from
            // another.
            var binding = new Binding { Breakpoint = new Breakpoint { BreakOn = breakOn, IsEnabled = isEnabled } };
            var stops = string.Empty;
            for (var hit = 0; hit < hits; hit++)
            {
                stops += binding.ProcessHit() ? "x" : ".";
            }

            return stops + binding.HitCount;
        }

        [Fact]
        public void HitCountConditionsDecideWhichHitsStop()
        {
            Assert.Equal("xxxx4", Stops(new BreakOn(BreakOnKind.Always, 0), true, 4));
            Assert.Equal("..x...6", Stops(new BreakOn(BreakOnKind.Equal, 3), true, 6));
            // GreaterThanOrEqual 2 stops from the second hit on; Mod 3 stops on hits 3 and 6,
            // where the count is a multiple of 3.
            Assert.Equal(".xxx4", Stops(new BreakOn(BreakOnKind.GreaterThanOrEqual, 2), true, 4));
            Assert.Equal("..x..x6", Stops(new BreakOn(BreakOnKind.Mod, 3), true, 6));

            // A disabled breakpoint neither stops nor counts.
            Assert.Equal("...0", Stops(new BreakOn(BreakOnKind.Always, 0), false, 3));
        }

        [Fact]
        public void CountingConditionsNeedACountOfOneOrMore()
        {
            // Mod and Equal both reject a count of zero with ArgumentException at construction,
            // before any hit is processed.
            Assert.Throws<ArgumentException>(() => new BreakOn(BreakOnKind.Mod, 0));
            Assert.Throws<ArgumentException>(() => new BreakOn(BreakOnKind.Equal, 0));
        }
    }
}
