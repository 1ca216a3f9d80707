// Stand-in for Mvb.Core's binder actions: actions added by their owners, run on Invoke.
using System;
using System.Collections.Generic;

namespace Mvb.Core.Components.BinderActions
{
    /// <summary>
    /// The non-generic MvbActions wraps an MvbActions&lt;object&gt;. Invoke runs a copy of the list
    /// taken under the lock.
    /// </summary>
    public class MvbActions
    {
        private readonly MvbActions<object> _actions = new MvbActions<object>();

        public void AddAction(object owner, Action action)
        {
            _actions.AddAction(owner, value => action());
        }

        public void Invoke()
        {
            _actions.Invoke(null);
        }
    }

    public class MvbActions<T>
    {
        private readonly List<Action<T>> _actions = new List<Action<T>>();

        public void AddAction(object owner, Action<T> action)
        {
            lock (_actions)
            {
                _actions.Add(action);
            }
        }

        public void Invoke(T value)
        {
            List<Action<T>> actions;
            lock (_actions)
            {
                actions = new List<Action<T>>(_actions);
            }
            foreach (var action in actions)
                action(value);
        }
    }
}
