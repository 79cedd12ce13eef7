/*
 * Wraps Action and Action<T> callbacks so that they hold their target only weakly. Each call
 * rebuilds a delegate for the live target through the base class and invokes it. From lets a
 * default instance act as a factory for the generic event.
 */
using System;

namespace GuiUtils.Memory
{
    public class WeakAction : WeakTargetDelegate
    {
        public WeakAction() : base()
        {
        }

        public WeakAction(Delegate del) : base(del)
        {
        }

        protected override void _Invoke(params object[] args)
        {
            // The cast gives null when the stored delegate type is not Action, and then the call
            // is skipped silently.
            var del = ProvideDelegate() as Action;
            del?.Invoke();
        }

        public override WeakTargetDelegate From(Delegate del)
        {
            return new WeakAction(del);
        }
    }

    public class WeakAction<T> : WeakTargetDelegate<T>
    {
        public WeakAction() : base()
        {
        }

        public WeakAction(Delegate del) : base(del)
        {
        }

        public override void Invoke(T arg)
        {
            // The argument is boxed into a one-element array, and _Invoke reads it back from index
            // 0.
            base.Invoke(new object[] { arg });
        }

        protected override void _Invoke(params object[] args)
        {
            var del = ProvideDelegate() as Action<T>;
            del?.Invoke((T) args[0]);
        }

        public override WeakTargetDelegate From(Delegate del)
        {
            return new WeakAction<T>(del);
        }
    }
}
