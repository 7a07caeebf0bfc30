/*
 * Adds data-annotation validation on top of property-change notification. The validate methods
 * resolve a property name, either from an expression or from the caller's member name. They run
 * Validator.TryValidateProperty and store the results per property in a lazily created
 * ErrorContainer, which is given RaiseErrorsChanged as its callback. INotifyDataErrorInfo and
 * IDataErrorInfo both read from that one container.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    public abstract class ViewModelBase : NotificationObject, INotifyDataErrorInfo, IDataErrorInfo
    {
        private ErrorContainer<ValidationResult> errorsContainer;
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                var errorStrings = this.ErrorsContainer.GetErrors(columnName).Select(r => r.ErrorMessage);
                // Joins every message for the column with Environment.NewLine; two results with
                // messages A and B give A, a newline, then B.
                return string.Join(Environment.NewLine, errorStrings);
            }
        }

        string IDataErrorInfo.Error
        {
            // Object-level errors are read through the indexer with an empty property name.
            get { return ((IDataErrorInfo)this)[string.Empty]; }
        }

        public virtual bool HasErrors
        {
            get { return this.ErrorsContainer.HasErrors; }
        }

        protected ErrorContainer<ValidationResult> ErrorsContainer
        {
            // Created on first access, so a view model that never validates allocates no
            // container.
            get { return errorsContainer ?? (errorsContainer = new ErrorContainer<ValidationResult>(this.RaiseErrorsChanged)); }
        }

        public virtual IEnumerable GetErrors(string propertyName)
        {
            return this.ErrorsContainer.GetErrors(propertyName);
        }

        protected void ValidateAndRaisePropertyChanged<T>(Expression<Func<T>> propertyExpression, T value)
        {
            string propertyName = PropertySupport.ExtractPropertyName(propertyExpression);
            this.ValidatePropertyCore(propertyName, value);
            // Validation runs first so that error state is already updated when PropertyChanged
            // listeners react.
            this.RaisePropertyChanged(propertyName);
        }

        protected void ValidateAndRaisePropertyChanged(object value, [CallerMemberName] string propertyName = null)
        {
            this.ValidatePropertyCore(propertyName, value);
            this.RaisePropertyChanged(propertyName);
        }

        protected void ValidateProperty<T>(Expression<Func<T>> propertyExpression, T value)
        {
            string propertyName = PropertySupport.ExtractPropertyName(propertyExpression);
            this.ValidatePropertyCore(propertyName, value);
        }

        protected void ValidateProperty(object value, [CallerMemberName] string propertyName = null)
        {
            this.ValidatePropertyCore(propertyName, value);
        }

        private void ValidatePropertyCore(string propertyName, object value)
        {
            // MemberName makes TryValidateProperty look up the validation attributes of that
            // property on this instance.
            this.ValidateProperty(new ValidationContext(this) { MemberName = propertyName }, value);
        }

        protected virtual void ValidateProperty(ValidationContext validationContext, object value)
        {
            Common.Argument.MustNotBeNull(validationContext, "validationContext");
            
            var validationResults = new System.Collections.Generic.List<ValidationResult>();
            // Results are collected rather than thrown, and the list, empty when the value passes,
            // is stored under the member name.
            Validator.TryValidateProperty(value, validationContext, validationResults);
            this.ErrorsContainer.SetErrors(validationContext.MemberName, validationResults);
        }

        protected void RaiseErrorsChanged(string propertyName)
        {
            this.OnErrorsChanged(new DataErrorsChangedEventArgs(propertyName));
            // Also raising PropertyChanged makes bindings that rely on IDataErrorInfo query the
            // indexer again.
            this.RaisePropertyChanged(propertyName);
        }

        protected virtual void OnErrorsChanged(DataErrorsChangedEventArgs e)
        {
            // Copying the handler to a local stops a subscriber that unsubscribes between the null
            // check and the call from causing a null invocation.
            var handler = this.ErrorsChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
