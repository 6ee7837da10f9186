// Stand-in for the platform's DataLink component and data source providers. In place of the
// process data server that the real providers read, every provider here reads one in-process
// table of item to value, which InMemoryDataProvider.Write changes the way the plant would.
using System;
using System.Collections.Generic;
using System.Windows;
using Welbetor.IA.iPCS.Platform.View.Graphic.DataLink.DataLinkSourceProvider.Common;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.DataLink
{
    /// <summary>
    /// Element placed on a graphic to pick the data provider that the graphic reads through.
    /// </summary>
    public class DataLinkComponent : FrameworkElement
    {
        /// <summary>
        /// Name of the data provider.
        /// </summary>
        public string DataProvider { get; set; }
    }
}

namespace Welbetor.IA.iPCS.Platform.View.Graphic.DataLink.DataLinkSourceProvider.Common
{
    /// <summary>
    /// The kind of data asked of a provider.
    /// </summary>
    public enum PROVIDER_DATA_TYPE
    {
        CURRENT_DATA
    }

    /// <summary>
    /// A value of a data item.
    /// </summary>
    public class DataItemValue
    {
        private object dataValue;

        public DataItemValue(object dataValue)
        {
            this.dataValue = dataValue;
        }

        /// <summary>
        /// The value, which may be null.
        /// </summary>
        public object DataValue
        {
            get
            {
                return dataValue;
            }
        }
    }

    /// <summary>
    /// Carries the subscribed items whose values changed.
    /// </summary>
    public class DataItemChangedEventArgs : EventArgs
    {
        private Dictionary<object, DataItemValue> dataItemValues;

        public DataItemChangedEventArgs(Dictionary<object, DataItemValue> dataItemValues)
        {
            this.dataItemValues = dataItemValues;
        }

        /// <summary>
        /// Item to its new value.
        /// </summary>
        public Dictionary<object, DataItemValue> DataItemValues
        {
            get
            {
                return dataItemValues;
            }
        }
    }
}

namespace Welbetor.IA.iPCS.Platform.View.Graphic.DataLink.DataLinkSourceProvider
{
    /// <summary>
    /// Reads and subscribes process data items.
    /// </summary>
    public interface IDataProvider : IDisposable
    {
        /// <summary>
        /// Raised with the new values of subscribed items.
        /// </summary>
        event EventHandler<DataItemChangedEventArgs> DataItemChanged;

        /// <summary>
        /// Prepares the provider for the session. Returns false if it cannot be used.
        /// </summary>
        bool Initialize(object sessionInfo, uint refreshRate);

        /// <summary>
        /// Returns a value for each of the items that the source holds.
        /// </summary>
        Dictionary<object, DataItemValue> GetData(IList<object> dataItems, PROVIDER_DATA_TYPE dataType);

        /// <summary>
        /// Subscribes the items for DataItemChanged.
        /// </summary>
        void SubscribeData(IList<object> dataItems, PROVIDER_DATA_TYPE dataType);

        /// <summary>
        /// Drops every subscription.
        /// </summary>
        void UnsubcribeAll(PROVIDER_DATA_TYPE dataType);

        /// <summary>
        /// An inactive provider raises no DataItemChanged.
        /// </summary>
        bool IsActive { set; }

        /// <summary>
        /// Update rate in milliseconds.
        /// </summary>
        uint RefreshRate { set; }
    }

    /// <summary>
    /// Creates data providers by name.
    /// </summary>
    public class DataProviderFactory
    {
        /// <summary>
        /// Creates the provider of the given name; null names the default. Every name gives an
        /// InMemoryDataProvider here.
        /// </summary>
        public IDataProvider Create(string providerName)
        {
            return new InMemoryDataProvider();
        }
    }

    /// <summary>
    /// Provider over the table that all providers in the process share. Values are raised as
    /// they are written, so the refresh rate has no effect here.
    /// </summary>
    public class InMemoryDataProvider : IDataProvider
    {
        private static Dictionary<object, object> values = new Dictionary<object, object>();
        private static List<InMemoryDataProvider> providers = new List<InMemoryDataProvider>();
        private List<object> subscribedItems = new List<object>();
        private bool isActive;

        public InMemoryDataProvider()
        {
            lock (values)
            {
                providers.Add(this);
            }
        }

        public event EventHandler<DataItemChangedEventArgs> DataItemChanged;

        /// <summary>
        /// Sets the item's value and raises DataItemChanged on each active provider that has it
        /// subscribed.
        /// </summary>
        public static void Write(object item, object value)
        {
            lock (values)
            {
                values[item] = value;
                foreach (InMemoryDataProvider provider in providers)
                {
                    EventHandler<DataItemChangedEventArgs> handler = provider.DataItemChanged;
                    if (provider.isActive && provider.subscribedItems.Contains(item) && (handler != null))
                    {
                        Dictionary<object, DataItemValue> changed = new Dictionary<object, DataItemValue>();
                        changed[item] = new DataItemValue(value);
                        handler(provider, new DataItemChangedEventArgs(changed));
                    }
                }
            }
        }

        public bool Initialize(object sessionInfo, uint refreshRate)
        {
            return true;
        }

        public Dictionary<object, DataItemValue> GetData(IList<object> dataItems, PROVIDER_DATA_TYPE dataType)
        {
            Dictionary<object, DataItemValue> result = new Dictionary<object, DataItemValue>();
            lock (values)
            {
                foreach (object item in dataItems)
                {
                    object value;
                    if (values.TryGetValue(item, out value))
                    {
                        result[item] = new DataItemValue(value);
                    }
                }
            }
            return result;
        }

        public void SubscribeData(IList<object> dataItems, PROVIDER_DATA_TYPE dataType)
        {
            lock (values)
            {
                foreach (object item in dataItems)
                {
                    if (!subscribedItems.Contains(item))
                    {
                        subscribedItems.Add(item);
                    }
                }
            }
        }

        public void UnsubcribeAll(PROVIDER_DATA_TYPE dataType)
        {
            lock (values)
            {
                subscribedItems.Clear();
            }
        }

        public bool IsActive
        {
            set
            {
                isActive = value;
            }
        }

        public uint RefreshRate
        {
            set
            {
            }
        }

        /// <summary>
        /// Unhooks the provider from the table, so no later write reaches it.
        /// </summary>
        public void Dispose()
        {
            lock (values)
            {
                providers.Remove(this);
            }
        }
    }
}
