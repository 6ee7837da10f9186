using System;
using System.Collections.Generic;
using Welbetor.IA.iPCS.Platform.View.Graphic.DataLink.DataLinkSourceProvider.Common;
using Welbetor.IA.iPCS.Platform.View.Graphic.DataLink.DataLinkSourceProvider;
using System.Text.RegularExpressions;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.GenericName.GenericNameEvaluator
{
    public class GenericNameDataAdapter : IGenericNameDataAdapter
    {
        private IDataProvider dataProvider;
        /// <summary>
        /// This is shared by caller threads and the provider's change event, so every access locks
        /// on this dictionary.
        /// </summary>
        private Dictionary<string, string> currentDataItemValues = new Dictionary<string, string>();
        /*
         * Constructor
         */
        public GenericNameDataAdapter(IDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
            // The handler is removed in DisposeProvider. Without that, the provider's event would
            // keep this adapter reachable.
            dataProvider.DataItemChanged += new EventHandler<DataItemChangedEventArgs>(dataProvider_DataItemChanged);
        }

        /// <summary>
        /// Destructor 
        /// </summary>
        ~GenericNameDataAdapter()
        {
            // This runs only when DisposeProvider never succeeded, because a successful dispose
            // suppresses finalization.
            DisposeProvider();
        }

        #region IGenericNameDataAdapter Members

        IDictionary<string, string> IGenericNameDataAdapter.GetDataAndSubscribe(IList<string> dataItems)
        {
            // This throws ObjectDisposedException once DisposeProvider has cleared the provider.
            ValidateObjectState();

            if ((dataItems == null) || (dataItems.Count == 0))
            {
                // A null or empty list gives null, not an empty dictionary.
                return null;
            }

            int dataItemsCount = dataItems.Count;

            Dictionary<string, string> result = new Dictionary<string, string>(dataItemsCount);

            // This holds each bare item once, so "@CurrentData(A)" and "A" lead to a single read
            // of A.
            List<object> dataItemsWithoutFunction = new List<object>(dataItemsCount);
            Dictionary<object, DataItemValue> valuesFromSource = new Dictionary<object, DataItemValue>();

            // This is a Map of Input data item -> Result Item
            Dictionary<string, DataItemInfo> dataItemDictionary = new Dictionary<string, DataItemInfo>(dataItemsCount);
            List<object> dataItemsToSubscribe = new List<object>(dataItemsCount);

            // Prepare for subscription
            PrepareForSubscription(dataItems, dataItemsWithoutFunction, dataItemsToSubscribe, dataItemDictionary);

            // A read or subscribe failure is only logged. Any entries already filled stay in the
            // result, and no exception reaches the caller.
            try
            {
                // Get the data
                if (dataItemsWithoutFunction.Count > 0)
                {
                    // When the list is empty, valuesFromSource stays the empty dictionary, and
                    // every result is null.
                    valuesFromSource = dataProvider.GetData(dataItemsWithoutFunction, PROVIDER_DATA_TYPE.CURRENT_DATA);
                }

                // Update values and Cache current data values
                UpdateDataValues(dataItems, result, valuesFromSource, dataItemDictionary);

                // Do the subscription
                if (dataItemsToSubscribe.Count > 0)
                {
                    // The provider is activated before subscribing, so subscribed items get
                    // updates even if a visibility change had turned it off.
                    dataProvider.IsActive = true;
                    dataProvider.SubscribeData(dataItemsToSubscribe, PROVIDER_DATA_TYPE.CURRENT_DATA);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Warn("DataReaderForGN:GetData - Exception Getting data from provider", ex);
            }

            return result;
        }

        /// <summary>
        /// This never calls the provider, so cached values can still be read while the provider is
        /// disconnected or after disposal. Items that were never cached map to null.
        /// </summary>
        IDictionary<string, string> IGenericNameDataAdapter.GetLastKnownData(IList<string> dataItems)
        {
            if ((dataItems == null) || (dataItems.Count == 0))
            {
                return null;
            }

            Dictionary<string, string> result = new Dictionary<string, string>(dataItems.Count);
            PopulateWithCurrentDataValues(dataItems, result);

            return result;
        }

        /// <summary>
        /// The cache is cleared first, so no stale value survives even if unsubscribing then fails.
        /// </summary>
        void IGenericNameDataAdapter.ResetSubscription()
        {
            ValidateObjectState();

            lock (currentDataItemValues)
            {
                currentDataItemValues.Clear();
            }

            try
            {
                dataProvider.UnsubcribeAll(PROVIDER_DATA_TYPE.CURRENT_DATA);
            }
            catch (Exception exp)
            {
                Logger.Instance.Warn("GenericNameDataAdapter:Reset - " + exp.ToString());
            }
        }

        #endregion IGenericNameDataAdapter Members

        /// <summary>
        /// This function segregates Current data to return , subscribe and init data to subscribe.
        /// Sets the maps of dataItem
        /// </summary>
        private static void PrepareForSubscription(IList<string> dataItems, List<object> dataItemsWithoutFunction, List<object> dataItemsToSubscribe, Dictionary<string, DataItemInfo> dataItemDictionary)
        {
            // Each input string is mapped to its bare item. Both lists are de-duplicated by bare
            // item, keeping first-seen order. Only @CurrentData items are subscribed.
            bool isCurrentData = false;
            foreach (string dataItem in dataItems)
            {
                isCurrentData = false;
                // Get Data item string without Functions
                string itemWithoutFunction = GetItemFromFunction(dataItem, out isCurrentData);

                // Add values in two lists . with function to segregate 
                if (!dataItemsWithoutFunction.Contains(itemWithoutFunction))
                {
                    dataItemsWithoutFunction.Add(itemWithoutFunction);
                }
                if (isCurrentData && !dataItemsToSubscribe.Contains(itemWithoutFunction))
                {
                    dataItemsToSubscribe.Add(itemWithoutFunction);
                }
                // Cache dataItem and isCurrentData and its presence of function
                DataItemInfo dataItemInfo = new DataItemInfo();
                dataItemInfo.dataItem = itemWithoutFunction;
                dataItemInfo.isCurrentData = isCurrentData;
                // The indexer is used so that repeated input strings overwrite the entry instead
                // of throwing.
                dataItemDictionary[dataItem] = dataItemInfo;
            }
        }

        /// <summary>
        /// Populates the result only with current data values. This function is more useful when 
        /// the cache should be retrieved even though the data provider is disconnected temporarily.
        /// </summary>
        private void PopulateWithCurrentDataValues(IList<string> dataItems, Dictionary<string, string> result)
        {
            bool isCurrentData = false;
            string value = null;
            string itemWithoutFunction;

            lock (currentDataItemValues)
            {
                foreach (string dataItem in dataItems)
                {
                    isCurrentData = false;
                    value = null;

                    itemWithoutFunction = GetItemFromFunction(dataItem, out isCurrentData);
                    if (currentDataItemValues.TryGetValue(itemWithoutFunction, out value))
                    {
                        // Results are keyed by the original string, including its function
                        // wrapper. The cache is keyed by the bare item.
                        result[dataItem] = value;
                    }
                    else
                    {
                        result[dataItem] = null;
                    }
                }
            }
        }

        private void UpdateDataValues(IList<string> dataItems, Dictionary<string, string> result, Dictionary<object, DataItemValue> valuesFromSource, Dictionary<string, DataItemInfo> dataItemDictionary)
        {
            DataItemInfo dataItemInfo;
            string dataItemWithoutFunction;
            DataItemValue value;
            string strValue;
            lock (currentDataItemValues)
            {
                // Get the values
                foreach (string dataItem in dataItems)
                {
                    // PrepareForSubscription added every input string, so this lookup cannot miss.
                    dataItemInfo = dataItemDictionary[dataItem];
                    dataItemWithoutFunction = dataItemInfo.dataItem;

                    // Get value from source
                    value = null;
                    strValue = null;
                    // The lookup passes a string into an object-keyed dictionary. It matches only
                    // if the provider's keys compare equal to these strings.
                    if ((valuesFromSource.TryGetValue(dataItemWithoutFunction, out value))
                        && (value != null)
                        && (value.DataValue != null))
                    {
                        strValue = value.DataValue.ToString();
                    }
                    result[dataItem] = strValue;

                    // if current data then cache it
                    if (dataItemInfo.isCurrentData)
                    {
                        currentDataItemValues[dataItemWithoutFunction] = strValue;
                    }
                }
            }
        }

        private void dataProvider_DataItemChanged(object sender, DataItemChangedEventArgs e)
        {
            // Update save current values
            lock (currentDataItemValues)
            {
                foreach (KeyValuePair<object, DataItemValue> keyValuePair in e.DataItemValues)
                {
                    // Null pushed values are skipped, so the cache keeps the last non-null value.
                    // This differs from UpdateDataValues.
                    if ((keyValuePair.Value != null) && (keyValuePair.Value.DataValue != null))
                    {
                        // Keys are turned into strings to match the bare item names used for
                        // lookups.
                        currentDataItemValues[keyValuePair.Key.ToString()] = keyValuePair.Value.DataValue.ToString();
                    }
                }
            }

        }

        /// <summary>
        /// This returns the item in function. If the function does not exit it gives back the dataItem itself, isCurrentData will specifiy if the current data is
        /// asked.
        /// This supports
        /// @InitialData( Item )
        /// @CurrentData( Item )
        /// </summary>
        /// <param name="item"></param>
        /// <param name="isCurrentData">By default false. If @CurrentData function is present
        /// then it will be true.</param>
        /// <returns>Returns the actual Item with in the Function</returns>
        private static string GetItemFromFunction(string item, out bool isCurrentData)
        {
            string result = item.Trim();
            // Lazy matching stops at the first ')', so "@CurrentData(A)" gives "A".
            string initialDataFunctionRegx = @"(@InitialData\()(.*?)(\))";
            string currentDataFunctionRegx = @"(@CurrentData\()(.*?)(\))";

            isCurrentData = false;

            // Matching runs on the untrimmed input, and the function may appear anywhere in the
            // string. @InitialData is tried first.
            Match match = Regex.Match(item, initialDataFunctionRegx);
            if (match.Success)
            {
                result = match.Groups[2].Value.Trim();
            }
            else
            {
                match = Regex.Match(item, currentDataFunctionRegx);
                if (match.Success)
                {
                    result = match.Groups[2].Value.Trim();
                    isCurrentData = true;
                }
            }

            // Without a function, the trimmed input is returned and isCurrentData stays false.
            return result;
        }

        private void ValidateObjectState()
        {
            // If dataProvider is null then it is disposed.
            if (dataProvider == null)
            {
                throw new ObjectDisposedException(ToString());
            }
        }

        /// <summary>
        ///  IsActive
        /// </summary>
        internal bool IsActive
        {
            set { dataProvider.IsActive = value; }
        }

        /// <summary>
        /// Rate
        /// </summary>
        internal uint RefreshRate
        {
            set { dataProvider.RefreshRate = value; }
        }

        /// <summary>
        /// This can be called more than once, because later calls return early. If Dispose throws,
        /// the provider reference is kept and finalization is not suppressed.
        /// </summary>
        internal void DisposeProvider()
        {
            if (dataProvider == null)
            {
                return;
            }
            try
            {
                dataProvider.DataItemChanged -= new EventHandler<DataItemChangedEventArgs>(dataProvider_DataItemChanged);
                dataProvider.Dispose();
                this.dataProvider = null;
                GC.SuppressFinalize(this);
            }
            catch (Exception expn)
            {
                Logger.Instance.Warn("Error in disposing Data provider" + expn.ToString());
            }
        }

        /// <summary>
        /// DataItemInfo Structure will store the data value and whether it is current data or not.
        /// This is mainly used for writing back the values to result and also saving the current values.
        /// </summary>
        private struct DataItemInfo
        {
            public string dataItem;
            public bool isCurrentData;
        }
    }
}
