/*
 * Attached properties that add a single trigger action, behavior or trigger to an element through
 * a plain property setter, for instance from a Style. Each change handler clones the new value and
 * adds the clone to the matching collection, so every element gets its own instance instead of
 * sharing the one defined in the style. The handlers only add items; a later value is added
 * alongside the earlier ones rather than replacing them.
 */
using System.Windows;
using System.Windows.Interactivity;
using TriggerAction = System.Windows.Interactivity.TriggerAction;
using TriggerBase = System.Windows.Interactivity.TriggerBase;

namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    /// Helpers for using the System.Windows.Interactvity API.
    /// </summary>
    public static class InteractionEx
    {
        public static readonly DependencyProperty ActionProperty =
            DependencyProperty.RegisterAttached(
                "Action",
                typeof(TriggerAction),
                typeof(InteractionEx),
                new PropertyMetadata(OnActionChanged));

        /// <summary>
        /// Takes effect only when the target is a TriggerBase that is not frozen; the clone is
        /// added to that trigger's Actions.
        /// </summary>
        private static void OnActionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var triggerBase = d as TriggerBase;
            var triggerAction = (TriggerAction)e.NewValue;

            if (triggerBase != null && !triggerBase.IsFrozen)
            {
                TriggerAction clone = (TriggerAction)triggerAction.Clone();
                triggerBase.Actions.Add(clone);
            }
        }

        public static TriggerAction GetAction(DependencyObject obj)
        {
            return (TriggerAction)obj.GetValue(ActionProperty);
        }

        public static void SetAction(DependencyObject obj, TriggerAction value)
        {
            obj.SetValue(ActionProperty, value);
        }

        public static readonly DependencyProperty BehaviorProperty =
            DependencyProperty.RegisterAttached(
                "Behavior",
                typeof(Behavior),
                typeof(InteractionEx),
                new PropertyMetadata(OnBehaviorChanged));


        private static void OnBehaviorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behaviors = Interaction.GetBehaviors(d);
            // A null new value, such as when the property is cleared, is ignored, and frozen
            // collections are left unchanged.
            if (e.NewValue is Behavior behavior && !behaviors.IsFrozen)
            {
                behaviors.Add((Behavior)behavior.Clone());
            }
        }

        public static Behavior GetBehavior(DependencyObject obj)
        {
            return (Behavior)obj.GetValue(BehaviorProperty);
        }

        public static void SetBehavior(DependencyObject obj, Behavior value)
        {
            obj.SetValue(BehaviorProperty, value);
        }

        public static readonly DependencyProperty TriggerProperty =
            DependencyProperty.RegisterAttached(
                "Trigger",
                typeof(TriggerBase),
                typeof(InteractionEx),
                new PropertyMetadata(OnTriggerChanged));


        private static void OnTriggerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var triggers = Interaction.GetTriggers(d);
            // As with behaviors, null values and frozen collections are skipped, and the clone
            // goes into the element's Interaction triggers.
            if (e.NewValue is TriggerBase trigger && !triggers.IsFrozen)
            {
                TriggerBase clone = (TriggerBase)trigger.Clone();
                triggers.Add(clone);
            }
        }

        public static TriggerBase GetTrigger(DependencyObject obj)
        {
            return (TriggerBase)obj.GetValue(TriggerProperty);
        }

        public static void SetTrigger(DependencyObject obj, TriggerBase value)
        {
            obj.SetValue(TriggerProperty, value);
        }
    }     
}
