// Stand-in for Mvb.Core's bindable base classes: property change notification and messages between binders.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Mvb.Core.Components;

namespace Mvb.Core.Base
{
    /// <summary>
    /// SetProperty raises PropertyChanged only when the default comparer finds the value different.
    /// MvbBase keeps one static subscription list. Send calls, outside the lock, each subscription
    /// whose message, sender type and argument type match exactly and whose source is null or the
    /// sender.
    /// </summary>
    public class MvbBindable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }

    public class MvbBase : MvbBindable
    {
        private static readonly List<Subscription> _subscriptions = new List<Subscription>();

        public MvBinder Binder { get; private set; }

        protected void InitBinder()
        {
            Binder = new MvBinder(this);
        }

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
        {
            AddSubscription<TSender>(message, null, source, (sender, args) => callback((TSender)sender));
        }

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            AddSubscription<TSender>(message, typeof(TArgs), source, (sender, args) => callback((TSender)sender, (TArgs)args));
        }

        public static void Send<TSender>(TSender sender, string message) where TSender : class
        {
            Deliver(typeof(TSender), message, null, sender, null);
        }

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class
        {
            Deliver(typeof(TSender), message, typeof(TArgs), sender, args);
        }

        private static void AddSubscription<TSender>(string message, Type argsType, object source, Action<object, object> callback)
        {
            lock (_subscriptions)
            {
                _subscriptions.Add(new Subscription { Message = message, SenderType = typeof(TSender), ArgsType = argsType, Source = source, Callback = callback });
            }
        }

        private static void Deliver(Type senderType, string message, Type argsType, object sender, object args)
        {
            List<Subscription> targets;
            lock (_subscriptions)
            {
                targets = _subscriptions.Where(s => s.Message == message && s.SenderType == senderType && s.ArgsType == argsType
                                                    && (s.Source == null || s.Source == sender)).ToList();
            }
            foreach (var target in targets)
                target.Callback(sender, args);
        }

        private class Subscription
        {
            public string Message;
            public Type SenderType;
            public Type ArgsType;
            public object Source;
            public Action<object, object> Callback;
        }
    }
}
