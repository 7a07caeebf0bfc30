/*
 * Decides on each hit whether a bound breakpoint should stop, and counts the hit on the binding
 * only while its breakpoint is enabled.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public static class BreakpointBindingExtensions
    {
        public static bool ProcessHit(this IBreakpointBinding binding)
        {
            IBreakpoint breakpoint = binding.Breakpoint;
            if (breakpoint.IsEnabled)
            {
                binding.HitCount++;
                var breakOn = breakpoint.BreakOn;
                // With Count 3, Equal stops only on hit 3, GreaterThanOrEqual stops on hit 3 and
                // every later hit, and Mod stops on hits 3, 6, 9 and so on.
                switch (breakOn.Kind)
                {
                    case BreakOnKind.Always:
                        return true;
                    case BreakOnKind.Equal:
                        return binding.HitCount == breakOn.Count;
                    case BreakOnKind.GreaterThanOrEqual:
                        return binding.HitCount >= breakOn.Count;
                    case BreakOnKind.Mod:
                        return binding.HitCount % breakOn.Count == 0;
                    default:
                        break;
                }
            }

            return false;
        }
    }
}
