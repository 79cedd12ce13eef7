/*
 * Stores a delegate as its method, its delegate type and a weak reference to its target, so a
 * subscriber can be collected while it is still subscribed. Invoke checks the target first and
 * marks the instance dead once the target is gone. ProvideDelegate recreates a bound delegate for
 * each subclass's _Invoke. Equality compares these three parts, and list removal in the event
 * classes relies on that.
 */
using System;
using System.Reflection;

namespace GuiUtils.Memory
{
    public abstract class WeakTargetDelegate
    {
        private MethodInfo _method = null;
        private Type _methodType = null;

        private WeakReference _weakTarget;
        public bool IsAlive { get; private set; }

        public WeakTargetDelegate()
        {
        }

        protected WeakTargetDelegate(Delegate del)
        {
            _method = del.Method;
            _methodType = del.GetType();
            // Only the target is held weakly; the method and the delegate type are kept strongly
            // so that the delegate can be rebuilt later.
            _weakTarget = new WeakReference(del.Target);
            IsAlive = true;
        }

        public void Invoke(params object[] args)
        {
            if (_weakTarget.Target == null)
            {
                // IsAlive becomes false only here, on the first call after the target has been
                // collected, and the event classes prune their entries on this flag.
                IsAlive = false;
                return;
            }

            try
            {
                _Invoke(args);
            }
            catch
            {
                // Catch due to nullptr potential
                // Swallow, can't do anything else.
            }
        }

        protected abstract void _Invoke(params object[] args);
        public abstract WeakTargetDelegate From(Delegate del);

        public override bool Equals(object obj)
        {
            if (!base.Equals(obj))
            {
                var weakAction = obj as WeakTargetDelegate;

                if (weakAction != null)
                {
                    return _method == weakAction._method &&
                           _methodType == weakAction._methodType &&
                           _weakTarget.Target == weakAction._weakTarget.Target;
                }
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return _method.GetHashCode() ^ _methodType.GetHashCode() ^ _weakTarget.GetHashCode();
        }

        protected Delegate ProvideDelegate()
        {
            var target = _weakTarget.Target;

            if (target == null)
                return null;

            // A new delegate is created on every call, bound to the recovered target.
            return Delegate.CreateDelegate(_methodType, target, _method);
        }
    }

    public abstract class WeakTargetDelegate<T> : WeakTargetDelegate
    {
        public WeakTargetDelegate()
        {
        }

        public WeakTargetDelegate(Delegate del) : base(del)
        {
        }

        public abstract void Invoke(T arg);
    }
}
