// Stand-in for Mvb.Core's binder actions: actions added by their owners, run on Invoke.
using System;
using System.Collections.Generic;

namespace Mvb.Core.Components.BinderActions
{
    public class MvbActions
    {
        private readonly List<Action> _actions = new List<Action>();

        public void AddAction(object owner, Action action)
        {
            lock (_actions)
            {
                _actions.Add(action);
            }
        }

        public void Invoke()
        {
            List<Action> actions;
            lock (_actions)
            {
                actions = new List<Action>(_actions);
            }
            foreach (var action in actions)
                action();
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
