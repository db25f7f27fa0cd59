/*
 * A process-wide publish/subscribe hub keyed by the message's compile-time type. All state is
 * static, so every instance shares the same subscriber lists and rate counters. Subscribe stores a
 * handler in its type's list, and Unsubscribe removes it. Send first applies a per-type rate
 * window under the global lock, then copies the type's list and posts each handler to the Avalonia
 * UI thread. Handlers therefore run later on the UI thread, not inside Send.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Avalonia.Threading;

namespace WelriVik.Services;

// Simple messenger implementation
public class MessengerService : IMessengerService
{
    /// <summary>
    /// Entries are stored as object and cast back to Action&lt;TMessage&gt; on delivery. Each list
    /// is locked on itself whenever it is read or changed.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, List<object>> _subscribers = new();
    private static readonly object _lock = new();
    private static int _messageCount = 0;
    private static readonly ConcurrentDictionary<Type, DateTime> _lastMessageTime = new();
    /// <summary>
    /// Counts the sends in the current window for each type. Once the count exceeds
    /// MAX_MESSAGES_PER_SECOND, further sends of that type are dropped.
    /// </summary>
    private static readonly ConcurrentDictionary<Type, int> _messageRateLimiter = new();
    private const int MAX_MESSAGES_PER_SECOND = 10; // Reasonable rate limit

    // Debug mode - set to true to enable detailed logging (disabled for performance)
    private static readonly bool EnableDebugLogging = false;

    public void Subscribe<TMessage>(Action<TMessage> action)
    {
        // The global lock serializes subscriptions against each other and against Send's rate
        // check. Unsubscribe and the delivery copy lock only the list, which is why the inner list
        // lock is also taken.
        lock (_lock)
        {
            var type = typeof(TMessage);
            var list = _subscribers.GetOrAdd(type, _ => new List<object>());

            lock (list)
            {
                // Avoid adding the same action multiple times
                bool alreadySubscribed = false;
                foreach (var existingAction in list)
                {
                    // A handler counts as a duplicate when it has the same target object and the
                    // same method name. Overloads with one name on one object are therefore
                    // treated as the same handler.
                    if (existingAction is Action<TMessage> typedAction &&
                        typedAction.Target == action.Target &&
                        typedAction.Method.Name == action.Method.Name)
                    {
                        alreadySubscribed = true;
                        break;
                    }
                }

                if (!alreadySubscribed)
                {
                    list.Add(action);
                    if (EnableDebugLogging)
                    {
                        Console.WriteLine($"Subscribed to {type.Name} - Now have {list.Count} subscribers");
                    }
                }
            }
        }
    }

    public void Unsubscribe<TMessage>(Action<TMessage> action)
    {
        var type = typeof(TMessage);
        // A type that never had a subscriber is ignored. Remove uses delegate equality and drops
        // only the first match.
        if (_subscribers.TryGetValue(type, out var list))
        {
            lock (list)
            {
                list.Remove(action);
                if (EnableDebugLogging)
                {
                    Console.WriteLine($"Unsubscribed from {type.Name} - Now have {list.Count} subscribers");
                }
            }
        }
    }

    public void Send<TMessage>(TMessage message)
    {
        var messageType = typeof(TMessage);
        var now = DateTime.UtcNow;

        // Rate limiting to prevent infinite loops
        _messageRateLimiter.GetOrAdd(messageType, 1);
        // This stores the time only on a type's first send; later calls return the stored window
        // start. The window start changes again only at a reset.
        var lastTime = _lastMessageTime.GetOrAdd(messageType, now);

        lock (_lock)
        {
            // Reset counter every second
            if ((now - lastTime).TotalSeconds > 1)
            {
                _messageRateLimiter[messageType] = 1;
                // The window starts again here, not at every send, so a steady stream is counted
                // per second.
                _lastMessageTime[messageType] = now;
            }
            else
            {
                // Worked example: a first send seeds the count at 1 and then raises it to 2, so
                // the first window delivers 9 sends. After a reset the count starts at 1, so 10
                // sends pass and the 11th is dropped. Dropped sends continue until more than a
                // second has passed since the window start.
                _messageRateLimiter[messageType]++;
                if (_messageRateLimiter[messageType] > MAX_MESSAGES_PER_SECOND)
                {
                    // Only log the first time rate limit is exceeded
                    if (_messageRateLimiter[messageType] == MAX_MESSAGES_PER_SECOND + 1 && EnableDebugLogging)
                    {
                        Console.WriteLine($"RATE LIMIT EXCEEDED for {messageType.Name}! Message delivery paused to prevent infinite loop.");
                    }
                    return; // Block sending to prevent infinite loop
                }
            }

            // Only sends that pass the rate limit are counted.
            var messageCount = Interlocked.Increment(ref _messageCount);
            if (messageCount % 100 == 0 && EnableDebugLogging)
            {
                Console.WriteLine($"Sending message #{messageCount}: {messageType.Name}");
            }
        }

        List<object>? subscribersCopy = null;

        if (_subscribers.TryGetValue(messageType, out var list))
        {
            // Create a copy of the subscribers list to avoid concurrent modification
            lock (list)
            {
                // The copy fixes which subscribers receive this message, so handlers that
                // subscribe or unsubscribe meanwhile do not disturb the loop.
                subscribersCopy = new List<object>(list);
            }

            if (subscribersCopy != null)
            {
                foreach (var subscriber in subscribersCopy)
                {
                    if (subscriber is Action<TMessage> action)
                    {
                        // This catches only failures from Post itself. The handler runs later on
                        // the UI thread, outside this try.
                        try
                        {
                            // Use Dispatcher.UIThread.Post instead of InvokeAsync for better responsiveness
                            Dispatcher.UIThread.Post(() =>
                            {
                                action(message);
                            });
                        }
                        catch (Exception ex)
                        {
                            if (EnableDebugLogging)
                            {
                                Console.WriteLine($"Error delivering message to subscriber: {ex.Message}");
                            }
                        }
                    }
                }
            }
        }
        else
        {
            if (_messageCount < 100 && EnableDebugLogging) // Only log for first 100 messages
            {
                Console.WriteLine($"No subscribers for message type: {messageType.Name}");
            }
        }
    }

    /// <summary>
    /// Each count is read under its list's lock. With logging off, the method only walks the lists.
    /// </summary>
    public void LogSubscriptions()
    {
        if (EnableDebugLogging)
        {
            Console.WriteLine("Current message subscriptions:");
        }
        foreach (var type in _subscribers)
        {
            int count;
            lock (type.Value)
            {
                count = type.Value.Count;
            }
            if (EnableDebugLogging)
            {
                Console.WriteLine($"- {type.Key.Name}: {count} subscribers");
            }
        }
    }
}
