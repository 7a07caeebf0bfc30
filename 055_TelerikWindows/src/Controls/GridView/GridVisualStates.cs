/*
 * Moves a control into the first visual state, from an ordered list of names, that the
 * VisualStateManager accepts.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    internal static class GridVisualStates
    {
        public static bool GoToState(System.Windows.Controls.Control control, bool useTransitions, params string[] stateNames)
        {
            if (stateNames != null && control != null)
            {
                foreach (string s in stateNames)
                {
                    try
                    {
                        // Names are tried in order, so later ones act as fallbacks. A null control
                        // or list, no accepted name, or an exception on any attempt all give
                        // false.
                        if (VisualStateManager.GoToState(control, s, useTransitions))
                        {
                            return true;
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
            return false;
        }
    }
}
