/*
 * Wraps a delegate either strongly or weakly. In weak mode only the target object is held weakly,
 * while the MethodInfo and delegate type are kept so Target can rebuild an equivalent delegate on
 * each read. Once the target is collected, Target returns null.
 */
using System;
using System.Reflection;

namespace Telerik.BlackDragon.Client.UI.Events
{
    public class DelegateReference : IDelegateReference
    {
        private readonly Delegate @delegate;
        private readonly WeakReference weakReference;
        private readonly MethodInfo method;
        private readonly Type delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (@delegate == null)
            {
                throw new ArgumentNullException("delegate");
            }

            if (keepReferenceAlive)
            {
                this.@delegate = @delegate;
            }
            else
            {
                // The target is held instead of the delegate: a weak reference to the delegate
                // itself could be collected while its target still lives.
                this.weakReference = new WeakReference(@delegate.Target);
                this.method = @delegate.Method;
                this.delegateType = @delegate.GetType();
            }
        }

        public Delegate Target
        {
            get
            {
                return this.@delegate ?? this.TryGetDelegate();
            }
        }

        private Delegate TryGetDelegate()
        {
            // Static methods have no target, so they are rebuilt unconditionally and never report
            // as dead.
            if (this.method.IsStatic)
            {
                return Delegate.CreateDelegate(this.delegateType, null, this.method);
            }

            object target = this.weakReference.Target;

            if (target != null)
            {
                return Delegate.CreateDelegate(this.delegateType, target, this.method);
            }

            return null;
        }
    }
}
