/*
 * Holds events whose subscribers are kept weakly. The + operator wraps a delegate and appends it,
 * and the - operator removes an entry equal to a fresh wrapper of the same delegate. Raise calls
 * every entry, then drops those whose target was found collected.
 */
using System;
using System.Collections.Generic;

namespace GuiUtils.Memory
{
    public class WeakTargetEvent
    {
        protected List<WeakAction> _invocationList;

        public WeakTargetEvent()
        {
            _invocationList = new List<WeakAction>();
        }

        public static WeakTargetEvent operator +(WeakTargetEvent ev, Delegate sub)
        {
            ev._invocationList.Add(new WeakAction(sub));
            return ev;
        }

        public static WeakTargetEvent operator -(WeakTargetEvent ev, Delegate sub)
        {
            ev._invocationList.Remove(new WeakAction(sub));
            return ev;
        }

        public void Raise(params object[] args)
        {
            // Iterates over a copy, so handlers may subscribe or unsubscribe during the raise
            // without changing the list being enumerated.
            new List<WeakAction>(_invocationList).ForEach(method => method.Invoke(args));
            _invocationList.RemoveAll(m => m.IsAlive == false);
        }
    }

    public class WeakTargetEvent<T> where T : WeakTargetDelegate, new()
    {
        protected List<T> _invocationList;

        public WeakTargetEvent()
        {
            _invocationList = new List<T>();
        }

        public static WeakTargetEvent<T> operator +(WeakTargetEvent<T> ev, Delegate sub)
        {
            // The parameterless T is created only to call From, which builds the real wrapper.
            ev._invocationList.Add((T) new T().From(sub));
            return ev;
        }

        public static WeakTargetEvent<T> operator -(WeakTargetEvent<T> ev, Delegate sub)
        {
            ev._invocationList.Remove((T) new T().From(sub));
            return ev;
        }

        public void Raise<Targ>(Targ arg)
        {
            // The argument goes through Invoke(params object[]), so it arrives as the single
            // element of the array.
            new List<T>(_invocationList).ForEach(method => method.Invoke(arg));
            _invocationList.RemoveAll(m => m.IsAlive == false);
        }
    }
}
