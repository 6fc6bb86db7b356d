// A stand-in for the Easy.MessageHub library (not served), written from the secure client's callers:
// the shared hub (MessageHub.Instance), Subscribe<T>(Action<T>) and Publish<T>(T).
using System;
using System.Collections.Generic;

namespace Easy.MessageHub
{
    public interface IMessageHub
    {
        Guid Subscribe<T>(Action<T> action);

        void Publish<T>(T message);
    }

    public sealed class MessageHub : IMessageHub
    {
        private readonly object _lock = new object();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public static MessageHub Instance { get; } = new MessageHub();

        public Guid Subscribe<T>(Action<T> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            var subscription = new Subscription(typeof(T), message => action((T)message));
            lock (_lock)
            {
                _subscriptions.Add(subscription);
            }

            return subscription.Token;
        }

        public void Publish<T>(T message)
        {
            Subscription[] subscriptions;
            lock (_lock)
            {
                subscriptions = _subscriptions.ToArray();
            }

            Type messageType = message == null ? typeof(T) : message.GetType();
            foreach (Subscription subscription in subscriptions)
            {
                if (subscription.MessageType.IsAssignableFrom(messageType))
                {
                    subscription.Handler(message);
                }
            }
        }

        private sealed class Subscription
        {
            public Subscription(Type messageType, Action<object> handler)
            {
                Token = Guid.NewGuid();
                MessageType = messageType;
                Handler = handler;
            }

            public Guid Token { get; }

            public Type MessageType { get; }

            public Action<object> Handler { get; }
        }
    }
}
