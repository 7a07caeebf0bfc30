/*
 * Decides from a metadata dictionary whether something is supported, and raises ConditionChanged
 * when that answer may change.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.ComponentModel
{
    public interface IInteractionPredicate
    {
        event EventHandler ConditionChanged;

        bool IsSupported(IDictionary<string, object> metadata);
    }
}
