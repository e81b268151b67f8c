// Stands in for the Ixtador.Wpf.Model library: the event aggregator the program publishes its
// operation events through, and the property-name helper.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Ixtador.Wpf.Model
{
    public interface ISubscriber<T>
    {
        void OnEvent(T e);
    }

    public interface IEventAggregator
    {
        void Publish<T>(T e);

        void Subscribe(object subscriber);
    }

    /// <summary>
    /// Delivers each published event, on the publishing thread, to every subscriber that
    /// implements ISubscriber for the event's type.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly List<object> subscribers = new List<object>();

        public void Publish<T>(T e)
        {
            object[] current;
            lock (subscribers)
            {
                current = subscribers.ToArray();
            }
            foreach (var subscriber in current)
            {
                (subscriber as ISubscriber<T>)?.OnEvent(e);
            }
        }

        public void Subscribe(object subscriber)
        {
            lock (subscribers)
            {
                if (!subscribers.Contains(subscriber))
                {
                    subscribers.Add(subscriber);
                }
            }
        }
    }

    public static class PropertyName
    {
        /// <summary>
        /// The name of the property the expression reads, as in x => x.Name.
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T, object>> expression)
        {
            var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
            return ((MemberExpression)body).Member.Name;
        }
    }
}
