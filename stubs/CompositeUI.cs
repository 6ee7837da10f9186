// Stand-in for the Composite UI Application Block (Microsoft.Practices.CompositeUI): only the
// members that this component calls.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.CompositeUI
{
    /// <summary>
    /// A unit of the application that holds services and child work items.
    /// </summary>
    public class WorkItem
    {
        private ServiceCollection services = new ServiceCollection();

        /// <summary>
        /// The work item that this one was added under, or null for the root.
        /// </summary>
        public WorkItem Parent { get; private set; }

        /// <summary>
        /// The services that this work item offers.
        /// </summary>
        public ServiceCollection Services
        {
            get
            {
                return services;
            }
        }
    }

    /// <summary>
    /// Services by the type they are registered as.
    /// </summary>
    public class ServiceCollection
    {
        private Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>
        /// Registers the service as TService. Throws ArgumentException if one is already there.
        /// </summary>
        public void Add<TService>(TService service)
        {
            services.Add(typeof(TService), service);
        }

        /// <summary>
        /// Removes the service registered as TService, if any.
        /// </summary>
        public void Remove<TService>()
        {
            services.Remove(typeof(TService));
        }

        /// <summary>
        /// Returns the service registered as TService, or null.
        /// </summary>
        public TService Get<TService>()
        {
            object service;
            services.TryGetValue(typeof(TService), out service);
            return (TService)service;
        }
    }
}

namespace Microsoft.Practices.CompositeUI.EventBroker
{
    /// <summary>
    /// The thread that a subscriber asks to be called on.
    /// </summary>
    public enum ThreadOption
    {
        UserInterface
    }

    /// <summary>
    /// Marks a method that is called when its topic is fired.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class EventSubscriptionAttribute : Attribute
    {
        private string topic;

        public EventSubscriptionAttribute(string topic)
        {
            this.topic = topic;
        }

        /// <summary>
        /// The thread to call the method on.
        /// </summary>
        public ThreadOption Thread { get; set; }
    }
}

namespace Microsoft.Practices.CompositeUI.Utility
{
    /// <summary>
    /// Event arguments that carry one value.
    /// </summary>
    public class DataEventArgs<TData> : EventArgs
    {
        private TData data;

        public DataEventArgs(TData data)
        {
            this.data = data;
        }

        /// <summary>
        /// The value carried.
        /// </summary>
        public TData Data
        {
            get
            {
                return data;
            }
        }
    }
}
