/*
 * Null-safe raise helpers for delegates: each invokes the delegate only when it is non-null, so
 * callers need not test for subscribers. RaiseOnUIThread calls the handler through the application
 * dispatcher. The PropertyChanged overloads take the property name from a string, from an
 * expression via Member.Name, or from the calling method's name.
 */
using System;
using System.ComponentModel;
namespace AtenaStudio.Utils
{
    public static class EventExtensions
    {
        public static void Raise<T>(this EventHandler<T> @event, object sender, T args) where T : EventArgs
        {
            if (@event != null)
            {
                @event(sender, args);
            }
        }
        public static void Raise(this Action @event)
        {
            if (@event != null)
            {
                @event();
            }
        }
        public static void Raise<T>(this Action<T> @event, T arg)
        {
            if (@event != null)
            {
                @event(arg);
            }
        }
        public static void RaiseOnUIThread<T>(this EventHandler<T> @event, object sender, T args) where T : EventArgs
        {
            if (@event != null)
            {
                // Dispatcher.Invoke runs the handler on the UI thread and waits for it to finish
                // before returning.
                System.Windows.Application.Current.Dispatcher.Invoke(@event, new object[]
                {
                    sender,
                    args
                });
            }
        }
        public static void Raise(this PropertyChangedEventHandler handler, object sender, string propertyName)
        {
            if (handler != null)
            {
                handler(sender, new PropertyChangedEventArgs(propertyName));
            }
        }
        public static void Raise(this PropertyChangedEventHandler handler, object sender, System.Linq.Expressions.Expression<Func<object>> property)
        {
            handler.Raise(sender, Member.Name(property));
        }
        public static void Raise(this PropertyChangedEventHandler handler, object sender, System.Reflection.MethodBase currentMethod)
        {
            // Substring(4) strips a four-character accessor prefix, so a call made from set_Width
            // raises "Width".
            handler.Raise(sender, currentMethod.Name.Substring(4));
        }
    }
}
