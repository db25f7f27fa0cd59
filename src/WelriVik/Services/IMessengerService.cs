using System;

namespace WelriVik
{
    /// <summary>
    /// Publish/subscribe messaging between view models and services
    /// </summary>
    public interface IMessengerService
    {
        void Subscribe<TMessage>(Action<TMessage> action);
        void Unsubscribe<TMessage>(Action<TMessage> action);
        void Send<TMessage>(TMessage message);
    }
}
