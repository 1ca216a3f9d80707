// Stand-in for Mvb.Core's binder: runs the actions added for a property or a collection when it changes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using Mvb.Core.Args;
using Mvb.Core.Base;

namespace Mvb.Core.Components
{
    /// <summary>
    /// The constructor subscribes to the bindable's PropertyChanged, and each change runs a copy of
    /// the actions stored under that property name. When the name is a watched collection, the
    /// Updated handler first moves from the old collection to the property's new value. Names come
    /// from the member in the lambda's body, with any conversion to object unwrapped.
    /// </summary>
    public class MvBinder
    {
        private readonly MvbBindable _bindable;
        private readonly Dictionary<string, List<Action>> _actions = new Dictionary<string, List<Action>>();
        private readonly Dictionary<string, IMvbCollection> _collections = new Dictionary<string, IMvbCollection>();
        private readonly Dictionary<string, List<Action<MvbCollectionUpdateArgs>>> _collectionActions = new Dictionary<string, List<Action<MvbCollectionUpdateArgs>>>();
        private readonly Dictionary<string, Action<MvbCollectionUpdateArgs>> _handlers = new Dictionary<string, Action<MvbCollectionUpdateArgs>>();

        public MvBinder(MvbBindable bindable)
        {
            _bindable = bindable;
            _bindable.PropertyChanged += OnPropertyChanged;
        }

        public void AddAction<TBinder>(object owner, Expression<Func<TBinder, object>> property, Action action)
        {
            lock (_actions)
            {
                ActionsFor(_actions, NameOf(property)).Add(action);
            }
        }

        public void AddActionForCollection<TBinder>(object owner, Expression<Func<TBinder, object>> collection, Action<MvbCollectionUpdateArgs> action)
        {
            var name = NameOf(collection);
            lock (_actions)
            {
                ActionsFor(_collectionActions, name).Add(action);
                if (!_collections.ContainsKey(name))
                    Listen(name);
            }
        }

        public void Run<TBinder>(Expression<Func<TBinder, object>> property)
        {
            RunActions(NameOf(property));
        }

        public void SetMvbBindableInstance<TBinder>(Expression<Func<TBinder, object>> property, Func<MvbBindable> instance)
        {
            _bindable.GetType().GetProperty(NameOf(property)).SetValue(_bindable, instance());
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            lock (_actions)
            {
                if (_collections.ContainsKey(e.PropertyName))
                    Listen(e.PropertyName);
            }
            RunActions(e.PropertyName);
        }

        private void Listen(string name)
        {
            if (_collections.TryGetValue(name, out var old) && old != null)
                old.Updated -= _handlers[name];
            var member = _bindable.GetType().GetMember(name)[0];
            var value = member is PropertyInfo property ? property.GetValue(_bindable) : ((FieldInfo)member).GetValue(_bindable);
            var collection = value as IMvbCollection;
            _collections[name] = collection;
            if (collection == null)
                return;
            _handlers[name] = args => RunCollectionActions(name, args);
            collection.Updated += _handlers[name];
        }

        private void RunActions(string name)
        {
            List<Action> actions;
            lock (_actions)
            {
                actions = _actions.TryGetValue(name, out var list) ? new List<Action>(list) : new List<Action>();
            }
            foreach (var action in actions)
                action();
        }

        private void RunCollectionActions(string name, MvbCollectionUpdateArgs args)
        {
            List<Action<MvbCollectionUpdateArgs>> actions;
            lock (_actions)
            {
                actions = new List<Action<MvbCollectionUpdateArgs>>(_collectionActions[name]);
            }
            foreach (var action in actions)
                action(args);
        }

        private static List<T> ActionsFor<T>(Dictionary<string, List<T>> actions, string name)
        {
            if (!actions.TryGetValue(name, out var list))
                actions[name] = list = new List<T>();
            return list;
        }

        private static string NameOf(LambdaExpression expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
