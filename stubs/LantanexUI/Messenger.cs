// Stand-in for the LantanexUI library: Messenger, a message bus keyed by message type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace LantanexUI
{
    /// <summary>
    /// Delivers a sent message to the handlers registered for its exact type. A handler registered
    /// with a recipient lives as long as that recipient and can be reached alone by sending to it.
    /// </summary>
    public class Messenger
    {
        public static Messenger Default { get; } = new Messenger();

        private sealed class Registration
        {
            public WeakReference Recipient;   // null for a registration without recipient
            public Delegate Handler;          // handler of a registration without recipient
            public object Key;                // key of the handler kept beside a recipient
        }

        private readonly object _lock = new object();
        private readonly Dictionary<Type, List<Registration>> _registrations = new Dictionary<Type, List<Registration>>();
        // Keeps each recipient's handlers alive exactly as long as the recipient.
        private readonly ConditionalWeakTable<object, Dictionary<object, Delegate>> _recipientHandlers = new ConditionalWeakTable<object, Dictionary<object, Delegate>>();

        /// <summary>
        /// Registers a handler for every message of type TMessage; it gets the handler's owner as recipient.
        /// </summary>
        public void Register<TMessage>(Action<object, TMessage> handler)
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            lock (_lock)
            {
                GetList(typeof(TMessage)).Add(new Registration { Handler = handler });
            }
        }

        /// <summary>
        /// Registers a handler for messages of type TMessage on behalf of the recipient.
        /// </summary>
        public void Register<TRecipient, TMessage>(TRecipient recipient, Action<TRecipient, TMessage> handler) where TRecipient : class
        {
            if (recipient == null) throw new ArgumentNullException(nameof(recipient));
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            lock (_lock)
            {
                var key = new object();
                Action<object, TMessage> call = (r, m) => handler((TRecipient)r, m);
                _recipientHandlers.GetOrCreateValue(recipient)[key] = call;
                GetList(typeof(TMessage)).Add(new Registration { Recipient = new WeakReference(recipient), Key = key });
            }
        }

        /// <summary>
        /// Sends the message to every handler registered for its type.
        /// </summary>
        public void Send<TMessage>(TMessage message)
        {
            SendCore(message, null, false);
        }

        /// <summary>
        /// Sends the message only to the handlers registered with this recipient.
        /// </summary>
        public void Send<TMessage>(TMessage message, object recipient)
        {
            if (recipient == null) throw new ArgumentNullException(nameof(recipient));
            SendCore(message, recipient, true);
        }

        private List<Registration> GetList(Type type)
        {
            if (!_registrations.TryGetValue(type, out var list))
            {
                list = new List<Registration>();
                _registrations[type] = list;
            }
            return list;
        }

        private void SendCore<TMessage>(TMessage message, object onlyRecipient, bool targeted)
        {
            var calls = new List<Action>();
            lock (_lock)
            {
                if (!_registrations.TryGetValue(typeof(TMessage), out var list))
                    return;
                list.RemoveAll(r => r.Recipient != null && !r.Recipient.IsAlive);
                foreach (var r in list.ToList())
                {
                    if (r.Recipient == null)
                    {
                        if (targeted) continue;
                        var handler = (Action<object, TMessage>)r.Handler;
                        calls.Add(() => handler(handler.Target, message));
                    }
                    else
                    {
                        var recipient = r.Recipient.Target;
                        if (recipient == null) continue;
                        if (targeted && !ReferenceEquals(recipient, onlyRecipient)) continue;
                        if (!_recipientHandlers.TryGetValue(recipient, out var handlers) || !handlers.TryGetValue(r.Key, out var d))
                            continue;
                        var call = (Action<object, TMessage>)d;
                        calls.Add(() => call(recipient, message));
                    }
                }
            }
            foreach (var call in calls)
            {
                call();
            }
        }
    }
}
