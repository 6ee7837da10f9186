/*
 * Checks GenericNameDataAdapter against in-memory providers: the value returned for each caller
 * string, what later writes do to the cached values, reset, activity, disposal, and empty or
 * failing input. InMemoryDataProvider.Write raises DataItemChanged synchronously on each active
 * provider that subscribed the item, so a cache check right after a write sees its effect without
 * waiting.
 */
using System;
using System.Collections.Generic;
using Welbetor.IA.iPCS.Platform.View.Graphic.DataLink.DataLinkSourceProvider;
using Welbetor.IA.iPCS.Platform.View.Graphic.DataLink.DataLinkSourceProvider.Common;
using Xunit;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.GenericName.GenericNameEvaluator.Tests
{
    /// <summary>
    /// The adapter's jobs over the provider that the factory makes. Each test uses items of its
    /// own, because all providers share one table.
    /// </summary>
    public class GenericNameDataAdapterTests
    {
        /// <summary>
        /// Makes the adapter as GenericNameEvaluatorWorkItem does.
        /// </summary>
        private static GenericNameDataAdapter CreateAdapter()
        {
            // The factory ignores the name, so null gives the same provider; 1000 ms equals the
            // 1.0 s default of a graphic's refresh rate.
            IDataProvider dataProvider = new DataProviderFactory().Create(null);
            Assert.True(dataProvider.Initialize(null, 1000));
            return new GenericNameDataAdapter(dataProvider);
        }

        [Fact]
        public void GetDataAndSubscribe_GivesEachValueUnderTheCallersString()
        {
            InMemoryDataProvider.Write("Read.A", 15);
            InMemoryDataProvider.Write("Read.B", "open");
            InMemoryDataProvider.Write("Read.C", 7);
            IGenericNameDataAdapter adapter = CreateAdapter();

            // The spaces inside the parentheses, the @InitialData form and the missing item show
            // that keys stay exactly as given while only the item name inside is asked of the
            // provider.
            IDictionary<string, string> values = adapter.GetDataAndSubscribe(
                new string[] { "@CurrentData( Read.A )", "Read.B", "@InitialData(Read.C)", "Read.Missing" });

            Assert.Equal(4, values.Count);
            Assert.Equal("15", values["@CurrentData( Read.A )"]);
            Assert.Equal("open", values["Read.B"]);
            Assert.Equal("7", values["@InitialData(Read.C)"]);
            // An item the table lacks still gets a key, with a null value, which is why the count
            // is 4.
            Assert.Null(values["Read.Missing"]);
        }

        [Fact]
        public void LaterWrites_ReachLastKnownDataForCurrentDataOnly_AndNullKeepsTheLastValue()
        {
            InMemoryDataProvider.Write("Push.A", 1);
            InMemoryDataProvider.Write("Push.B", 2);
            IGenericNameDataAdapter adapter = CreateAdapter();
            string[] items = new string[] { "@CurrentData(Push.A)", "@InitialData(Push.B)" };
            adapter.GetDataAndSubscribe(items);

            InMemoryDataProvider.Write("Push.A", 10);
            InMemoryDataProvider.Write("Push.B", 20);
            // A null write is still raised, as a DataItemValue holding null, and the test expects
            // the cache to keep 10.
            InMemoryDataProvider.Write("Push.A", null);

            IDictionary<string, string> values = adapter.GetLastKnownData(items);
            Assert.Equal("10", values["@CurrentData(Push.A)"]);
            // @InitialData items are read once and not subscribed, so the cache of current values
            // has nothing for Push.B even after its write of 20.
            Assert.Null(values["@InitialData(Push.B)"]);
        }

        [Fact]
        public void ResetSubscription_EmptiesTheCacheAndLaterWritesNoLongerReachIt()
        {
            InMemoryDataProvider.Write("Reset.A", 1);
            IGenericNameDataAdapter adapter = CreateAdapter();
            string[] items = new string[] { "@CurrentData(Reset.A)" };
            adapter.GetDataAndSubscribe(items);

            adapter.ResetSubscription();
            // After the reset the cache is empty, so the earlier value 1 no longer shows.
            Assert.Null(adapter.GetLastKnownData(items)[items[0]]);

            InMemoryDataProvider.Write("Reset.A", 2);
            // The reset also dropped the provider's subscription, so the write of 2 raises nothing
            // for this adapter.
            Assert.Null(adapter.GetLastKnownData(items)[items[0]]);
        }

        [Fact]
        public void InactiveOrDisposedProvider_StopsUpdates_AndADisposedAdapterRefusesReads()
        {
            InMemoryDataProvider.Write("Life.A", 1);
            GenericNameDataAdapter adapter = CreateAdapter();
            IGenericNameDataAdapter service = adapter;
            string[] items = new string[] { "@CurrentData(Life.A)" };
            service.GetDataAndSubscribe(items);

            // While the adapter is inactive the write of 2 never reaches the cache, and it is not
            // replayed on reactivation: the next check sees only the write of 3.
            adapter.IsActive = false;
            InMemoryDataProvider.Write("Life.A", 2);
            Assert.Equal("1", service.GetLastKnownData(items)[items[0]]);

            adapter.IsActive = true;
            InMemoryDataProvider.Write("Life.A", 3);
            Assert.Equal("3", service.GetLastKnownData(items)[items[0]]);

            // Disposing removes the provider from the list that writes go to, so the write of 4
            // reaches nothing: the cache keeps 3 and cached reads still work, while a new read and
            // subscribe throws.
            adapter.DisposeProvider();
            InMemoryDataProvider.Write("Life.A", 4);
            Assert.Equal("3", service.GetLastKnownData(items)[items[0]]);
            Assert.Throws<ObjectDisposedException>(delegate { service.GetDataAndSubscribe(items); });
        }

        [Fact]
        public void EmptyListsGiveNull_AndProviderFailuresReachNoCaller()
        {
            IGenericNameDataAdapter adapter = CreateAdapter();
            // Null and empty lists both give null, not an empty dictionary.
            Assert.Null(adapter.GetDataAndSubscribe(null));
            Assert.Null(adapter.GetDataAndSubscribe(new string[0]));
            Assert.Null(adapter.GetLastKnownData(null));
            Assert.Null(adapter.GetLastKnownData(new string[0]));

            IGenericNameDataAdapter failing = new GenericNameDataAdapter(new FailingDataProvider());
            // The provider's exceptions are swallowed: the read gives an empty dictionary, and the
            // reset, whose unsubscribe throws, returns normally.
            Assert.Empty(failing.GetDataAndSubscribe(new string[] { "@CurrentData(A)" }));
            failing.ResetSubscription();
        }

        /// <summary>
        /// A provider whose every read and subscription throws.
        /// </summary>
        private class FailingDataProvider : IDataProvider
        {
            /// <summary>
            /// Empty accessors drop any handler the adapter attaches, so this provider never raises
            /// a change.
            /// </summary>
            public event EventHandler<DataItemChangedEventArgs> DataItemChanged
            {
                add
                {
                }
                remove
                {
                }
            }

            public bool Initialize(object sessionInfo, uint refreshRate)
            {
                return true;
            }

            public Dictionary<object, DataItemValue> GetData(IList<object> dataItems, PROVIDER_DATA_TYPE dataType)
            {
                throw new InvalidOperationException("source down");
            }

            public void SubscribeData(IList<object> dataItems, PROVIDER_DATA_TYPE dataType)
            {
                throw new InvalidOperationException("source down");
            }

            public void UnsubcribeAll(PROVIDER_DATA_TYPE dataType)
            {
                throw new InvalidOperationException("source down");
            }

            public bool IsActive
            {
                set
                {
                }
            }

            public uint RefreshRate
            {
                set
                {
                }
            }

            public void Dispose()
            {
            }
        }
    }
}
