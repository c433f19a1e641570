// Stand-in for the pendant app framework's message reflector and app interfaces
// (DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime TafReflector, TafReflectionMessage,
// TafReflectorEventHandler, IPendingEventHandlerObjects; DRAVEVIO.Robotics.Taf.Base.ITacDialog).
// Apps subscribe handlers to a category; Send (host side: what other apps do, e.g.
// "IO_MOST_COMMON"/"CHANGED" or "XML_FILE_CHANGED") calls that category's handlers, in the order
// they subscribed, on the calling thread. A subscriber that is a disposed control is dropped
// instead of called: a closed app receives no more messages.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime
{
    public delegate void TafReflectorEventHandler(object sender, TafReflectionMessage msg);

    public interface IPendingEventHandlerObjects
    {
        void AddPendingObject(object obj);

        void RemovePendingObject(object obj);
    }

    public class TafReflectionMessage
    {
        private readonly string _category;
        private readonly string _message;

        public TafReflectionMessage(string category, string message)
        {
            _category = category;
            _message = message;
        }

        public string Category
        {
            get { return _category; }
        }

        public string Message
        {
            get { return _message; }
        }
    }

    public static class TafReflector
    {
        private class Subscription
        {
            public object Subscriber;
            public TafReflectorEventHandler Handler;
            public string Category;
        }

        private static readonly List<Subscription> _subscriptions = new List<Subscription>();

        public static void SubscribeCategory(object subscriber, TafReflectorEventHandler handler, string category)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler");
            }
            lock (_subscriptions)
            {
                _subscriptions.Add(new Subscription { Subscriber = subscriber, Handler = handler, Category = category });
            }
        }

        /// <summary>Removes the subscription made with the same subscriber, handler and category.</summary>
        public static void UnsubscribeCategory(object subscriber, TafReflectorEventHandler handler, string category)
        {
            lock (_subscriptions)
            {
                int index = _subscriptions.FindIndex(s => s.Subscriber == subscriber && s.Category == category
                    && Equals(s.Handler, handler));
                if (index >= 0)
                {
                    _subscriptions.RemoveAt(index);
                }
            }
        }

        /// <summary>Host side: delivers message to everything subscribed to category.</summary>
        public static void Send(string category, string message)
        {
            List<TafReflectorEventHandler> handlers = new List<TafReflectorEventHandler>();
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Subscriber is Control && ((Control)s.Subscriber).IsDisposed);
                foreach (Subscription subscription in _subscriptions)
                {
                    if (subscription.Category == category)
                    {
                        handlers.Add(subscription.Handler);
                    }
                }
            }
            TafReflectionMessage msg = new TafReflectionMessage(category, message);
            foreach (TafReflectorEventHandler handler in handlers)
            {
                handler(null, msg);
            }
        }
    }
}

namespace DRAVEVIO.Robotics.Taf.Base
{
    public interface ITacDialog
    {
        void OpenDialog();

        void CloseDialog(out object dialogResultObject);
    }
}
