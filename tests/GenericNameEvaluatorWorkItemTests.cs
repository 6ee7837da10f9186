/*
 * Drives GenericNameEvaluatorWorkItem through its engine topics by firing them on a root work
 * item; the recursive Fire passes each topic on to the child. The adapter is put into the work
 * item's private field by reflection and registered on the root. The checks run in order: hidden
 * writes miss the cache, unloading removes the root's service, and topics fired after unloading
 * must not throw.
 */
using System;
using System.Reflection;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Utility;
using Welbetor.IA.iPCS.Platform.View.Graphic.DataLink.DataLinkSourceProvider;
using Xunit;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.GenericName.GenericNameEvaluator.Tests
{
    /// <summary>
    /// The WorkItem's engine events. Loading a graphic needs a WPF Canvas, which Mono lacks, so the
    /// test does the load's two steps itself: the adapter in the WorkItem and the parent's service.
    /// </summary>
    public class GenericNameEvaluatorWorkItemTests
    {
        [Fact]
        public void VisibilityStopsUpdates_UnloadRemovesTheService_AndLaterEventsAreIgnored()
        {
            WorkItem engine = new WorkItem();
            GenericNameEvaluatorWorkItem workItem = engine.WorkItems.AddNew<GenericNameEvaluatorWorkItem>();
            IDataProvider dataProvider = new DataProviderFactory().Create(null);
            GenericNameDataAdapter adapter = new GenericNameDataAdapter(dataProvider);
            // The field name must match the work item's private field; if the field is renamed,
            // GetField returns null and this line throws.
            typeof(GenericNameEvaluatorWorkItem).GetField("dataReaderForGN", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(workItem, adapter);
            // Services.Get looks the service up under the interface type it is registered as here,
            // and a second Add of the same type throws ArgumentException.
            engine.Services.Add<IGenericNameDataAdapter>(adapter);

            InMemoryDataProvider.Write("Unload.A", 1);
            string[] items = new string[] { "@CurrentData(Unload.A)" };
            IGenericNameDataAdapter service = engine.Services.Get<IGenericNameDataAdapter>();
            service.GetDataAndSubscribe(items);
            engine.EventTopics["GraphicEngine/VisibilityChanged"].Fire(engine, new DataEventArgs<bool>(false));
            InMemoryDataProvider.Write("Unload.A", 2);
            Assert.Equal("1", service.GetLastKnownData(items)[items[0]]);

            engine.EventTopics["GraphicEngine/GraphicFileUnloading"].Fire(engine, EventArgs.Empty);
            Assert.Null(engine.Services.Get<IGenericNameDataAdapter>());
            // These pass only if the work item ignores, without throwing, topics that arrive after
            // unloading, a second unload included.
            engine.EventTopics["GraphicEngine/VisibilityChanged"].Fire(engine, new DataEventArgs<bool>(true));
            engine.EventTopics["GraphicEngine/RefreshRateChanged"].Fire(engine, new DataEventArgs<double>(2.0));
            engine.EventTopics["GraphicEngine/GraphicFileUnloading"].Fire(engine, EventArgs.Empty);
        }
    }
}
