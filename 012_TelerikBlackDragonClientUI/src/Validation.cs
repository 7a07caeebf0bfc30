/*
 * Makes WPF bindings revalidate when an INotifyDataErrorInfo source raises ErrorsChanged. Setting
 * the attached HasAsyncBindingValidation property to true on an element adds a validation rule to
 * each binding found on its properties, once the element is initialized. The rule always reports
 * success; when it runs, it weakly subscribes to the binding's data item. When that item raises
 * ErrorsChanged for a matching property, the rule calls the binding's non-public
 * ValidateOnTargetUpdated through a delegate compiled once in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Common.Helpers;


namespace Telerik.BlackDragon.Client.UI
{
    public static class Validation
    {
        #region  Callbacks

        private static void OnHasAsyncBindingValidationChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var element = d as FrameworkElement;

            // Only a change to true does anything. Setting false removes no rules, and each later
            // change back to true adds another rule to every binding.
            if (element != null && (bool)args.NewValue)
            {
                if (element.IsInitialized)
                {
                    AttachAsyncBindingValidation(element);
                }
                else
                {
                    // Attaching waits for the first Initialized event, and the handler is removed
                    // after it runs once.
                    EventHelper.HandleOnce(
                        (o, e) => AttachAsyncBindingValidation((FrameworkElement)o),
                        handler => element.Initialized += handler,
                        handler => element.Initialized -= handler);
                }
            }
        }

        private static void AttachAsyncBindingValidation(FrameworkElement element)
        {
            // Properties come from the markup writer's view of the element, so a property it does
            // not report gets no rule even if it is bound.
            var bindings = GetAllDependencyProperties(element)
                .Select(dependencyProperty => new { DependencyProperty = dependencyProperty, BindingExpression = BindingOperations.GetBindingExpression(element, dependencyProperty) })
                .Where(a => a.BindingExpression != null)
                .Select(a => a.BindingExpression);

            foreach (var bindingExpression in bindings)
            {
                bindingExpression.ParentBinding.ValidationRules.Add(new NotifyDataErrorInfoValidationRule(bindingExpression));
            }
        }

        #endregion

        #region  Properties

        private static readonly Action<BindingExpression> callValidateOnTargetUpdated;

        public static readonly DependencyProperty HasAsyncBindingValidationProperty = DependencyProperty.RegisterAttached(
            "HasAsyncBindingValidation", typeof(bool), typeof(Validation), new PropertyMetadata(OnHasAsyncBindingValidationChanged));

        public static bool GetHasAsyncBindingValidation(DependencyObject obj)
        {
            return (bool)obj.GetValue(HasAsyncBindingValidationProperty);
        }

        public static void SetHasAsyncBindingValidation(DependencyObject obj, bool value)
        {
            obj.SetValue(HasAsyncBindingValidationProperty, value);
        }

        #endregion

        #region  Other members

        static Validation()
        {
            // The non-public method is looked up once by name. If it is absent, GetMethod returns
            // null and Expression.Call throws, which fails the type's initialization.
            var validateOnTargetUpdatedMethod = typeof(BindingExpression).GetMethod("ValidateOnTargetUpdated", BindingFlags.NonPublic | BindingFlags.Instance);

            var expressionParameter = Expression.Parameter(typeof(BindingExpression));

            var validateOnTargetUpdatedMethodInvokationExpression = Expression.Call(expressionParameter, validateOnTargetUpdatedMethod);

            // Compiling the expression tree gives a direct call instead of a reflection Invoke on
            // each ErrorsChanged event.
            callValidateOnTargetUpdated = Expression.Lambda<Action<BindingExpression>>(validateOnTargetUpdatedMethodInvokationExpression, expressionParameter).Compile();
        }

        #endregion


        /// <summary>
        /// Holds only weak references, so the rule does not keep the binding expression or the data
        /// item alive.
        /// </summary>
        private class NotifyDataErrorInfoValidationRule : ValidationRule, IWeakEventListener
        {
            private readonly WeakReference bindingExpressionReference;
            private WeakReference notifyDataErrorInfoReference;

            internal NotifyDataErrorInfoValidationRule(BindingExpression bindingExpression)
            {
                this.bindingExpressionReference = new WeakReference(bindingExpression);
                // A fresh placeholder that no data item can equal, so the first Validate always
                // subscribes.
                this.notifyDataErrorInfoReference = new WeakReference(new object());
            }

            public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
            {
                if (this.bindingExpressionReference.IsAlive)
                {
                    var bindingExpression = (BindingExpression)this.bindingExpressionReference.Target;

                    // Subscribes again whenever the DataItem differs from the item last subscribed
                    // to, or when that item has been collected.
                    if (!this.notifyDataErrorInfoReference.IsAlive || !ReferenceEquals(bindingExpression.DataItem, this.notifyDataErrorInfoReference.Target))
                    {
                        var notifyDataErrorInfo = bindingExpression.DataItem as INotifyDataErrorInfo;

                        if (notifyDataErrorInfo != null)
                        {
                            this.notifyDataErrorInfoReference = new WeakReference(notifyDataErrorInfo);
                            ErrorsChangedWeakEventManager.Current.AddListener(notifyDataErrorInfo, this);
                        }
                    }
                }

                // Validation never fails here; the rule exists for its subscription side effect.
                return ValidationResult.ValidResult;
            }

            public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
            {
                if (this.bindingExpressionReference.IsAlive)
                {
                    var validationArgs = (DataErrorsChangedEventArgs)e;
                    var bindingExpression = (BindingExpression)this.bindingExpressionReference.Target;

                    // Matches on the binding path's prefix. ErrorsChanged for "Address"
                    // revalidates a binding on "Address.City", and a null or empty property name
                    // matches every path.
                    if (bindingExpression.ParentBinding.Path.Path.StartsWith(validationArgs.PropertyName ?? string.Empty))
                    {
                        callValidateOnTargetUpdated(bindingExpression);
                    }
                }

                // Returning true tells the weak event manager that this listener handled the
                // event.
                return true;
            }
        }

        private class ErrorsChangedWeakEventManager : WeakEventManager
        {
            internal static ErrorsChangedWeakEventManager Current
            {
                get
                {
                    // Reuses the registered manager, or creates and registers one on first use so
                    // that all rules share it.
                    var currentManager = GetCurrentManager(typeof(ErrorsChangedWeakEventManager));

                    var manager = currentManager as ErrorsChangedWeakEventManager;

                    if (manager == null)
                    {
                        manager = new ErrorsChangedWeakEventManager();
                        SetCurrentManager(typeof(ErrorsChangedWeakEventManager), manager);
                    }

                    return manager;
                }
            }

            internal void AddListener(INotifyDataErrorInfo source, IWeakEventListener listener)
            {
                this.ProtectedAddListener(source, listener);
            }

            internal void RemoveListener(INotifyDataErrorInfo source, IWeakEventListener listener)
            {
                this.ProtectedRemoveListener(source, listener);
            }

            /// <summary>
            /// The base class calls this when the first listener for a source is added. It hooks
            /// ErrorsChanged once per source and forwards the event to listeners through
            /// DeliverEvent.
            /// </summary>
            protected override void StartListening(object source)
            {
                ((INotifyDataErrorInfo)source).ErrorsChanged += this.DeliverEvent;
            }

            protected override void StopListening(object source)
            {
                ((INotifyDataErrorInfo)source).ErrorsChanged -= this.DeliverEvent;
            }
        }

        private static IEnumerable<DependencyProperty> GetAllDependencyProperties(DependencyObject obj)
        {
            var markupObject = System.Windows.Markup.Primitives.MarkupWriter.GetMarkupObjectFor(obj);

            return markupObject.Properties
                .Where(markupProperty => markupProperty.DependencyProperty != null)
                .Select(markupProperty => markupProperty.DependencyProperty);
        }
    }
}
