// Stand-in for the Composite UI Application Block (Microsoft.Practices.CompositeUI): only the
// members that this component and its example call. Topics fire on the calling thread.
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace Microsoft.Practices.CompositeUI
{
    /// <summary>
    /// A unit of the application that holds services and child work items.
    /// </summary>
    public class WorkItem
    {
        private ServiceCollection services = new ServiceCollection();
        private WorkItemCollection workItems;

        public WorkItem()
        {
            workItems = new WorkItemCollection(this);
        }

        /// <summary>
        /// The work item that this one was added under, or null for the root.
        /// </summary>
        public WorkItem Parent { get; internal set; }

        /// <summary>
        /// The work items added under this one.
        /// </summary>
        public WorkItemCollection WorkItems
        {
            get
            {
                return workItems;
            }
        }

        /// <summary>
        /// The topics that this work item and those under it subscribe to.
        /// </summary>
        public EventTopicCollection EventTopics
        {
            get
            {
                return new EventTopicCollection(this);
            }
        }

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
    /// Adds work items under their parent.
    /// </summary>
    public class WorkItemCollection
    {
        private WorkItem parent;
        private List<WorkItem> children = new List<WorkItem>();

        internal WorkItemCollection(WorkItem parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Creates a work item of type TWorkItem under the parent.
        /// </summary>
        public TWorkItem AddNew<TWorkItem>() where TWorkItem : WorkItem, new()
        {
            TWorkItem workItem = new TWorkItem();
            workItem.Parent = parent;
            children.Add(workItem);
            return workItem;
        }

        internal IList<WorkItem> Children
        {
            get
            {
                return children;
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
        /// The topic that the method is called for.
        /// </summary>
        public string Topic
        {
            get
            {
                return topic;
            }
        }

        /// <summary>
        /// The thread to call the method on.
        /// </summary>
        public ThreadOption Thread { get; set; }
    }

    /// <summary>
    /// The topics of a work item, by name.
    /// </summary>
    public class EventTopicCollection
    {
        private WorkItem workItem;

        internal EventTopicCollection(WorkItem workItem)
        {
            this.workItem = workItem;
        }

        public EventTopic this[string topic]
        {
            get
            {
                return new EventTopic(workItem, topic);
            }
        }
    }

    /// <summary>
    /// A topic that calls its subscribers when it is fired.
    /// </summary>
    public class EventTopic
    {
        private WorkItem workItem;
        private string topic;

        internal EventTopic(WorkItem workItem, string topic)
        {
            this.workItem = workItem;
            this.topic = topic;
        }

        /// <summary>
        /// Calls each method subscribed to the topic, of the work item and of those under it,
        /// with (sender, e) on the calling thread.
        /// </summary>
        public void Fire(object sender, EventArgs e)
        {
            Fire(workItem, sender, e);
        }

        private void Fire(WorkItem subscriber, object sender, EventArgs e)
        {
            foreach (MethodInfo method in subscriber.GetType().GetMethods())
            {
                foreach (EventSubscriptionAttribute subscription in method.GetCustomAttributes(typeof(EventSubscriptionAttribute), true))
                {
                    if (subscription.Topic == topic)
                    {
                        method.Invoke(subscriber, new object[] { sender, e });
                    }
                }
            }
            foreach (WorkItem child in subscriber.WorkItems.Children)
            {
                Fire(child, sender, e);
            }
        }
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
