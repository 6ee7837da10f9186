/*
 * Runs the evaluator's life cycle end to end. A root work item gets a GenericNameEvaluatorWorkItem
 * child, and every topic fired on the root also reaches that child, synchronously on this thread.
 * The load event has to come first, because the adapter service is looked up on the root only
 * after it. Then come reads, a write that the subscription pushes into the cache, a slower refresh
 * rate, hiding and unloading, in that order.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Utility;
using Welbetor.IA.iPCS.Platform.View.Graphic.Common.Persistency;
using Welbetor.IA.iPCS.Platform.View.Graphic.DataLink;
using Welbetor.IA.iPCS.Platform.View.Graphic.DataLink.DataLinkSourceProvider;
using Welbetor.IA.iPCS.Platform.View.Graphic.Engine;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.GenericName.GenericNameEvaluator.Example
{
    /// <summary>
    /// Does the graphic engine's part: starts GenericNameEvaluatorWorkItem under a root work item
    /// and fires the topics that it subscribes to. Runs on Windows, where WPF does.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            WorkItem engine = new WorkItem();
            engine.WorkItems.AddNew<GenericNameEvaluatorWorkItem>();

            // The plant's values
            InMemoryDataProvider.Write("Boiler.Temperature", 81);
            // Both values go into the table shared by all providers before any provider exists, so
            // the first read already finds them.
            InMemoryDataProvider.Write("Boiler.Pressure", 3);

            // A graphic with a refresh rate of 0.5 s and a DataLinkComponent that names a provider
            Canvas graphic = new Canvas();
            GraphicFileProperties.SetRefreshRate(graphic, 0.5);
            DataLinkComponent dataLink = new DataLinkComponent();
            // The factory returns the in-memory provider for any name, this one included.
            dataLink.DataProvider = "InMemory";
            graphic.Children.Add(dataLink);
            engine.EventTopics["event://GNRuntime/GNRuntimeLoaded"].Fire(engine, new ContainerEventArgs(graphic, null));

            IGenericNameDataAdapter adapter = engine.Services.Get<IGenericNameDataAdapter>();
            // Only the @CurrentData item is subscribed; the bare one is read once.
            string[] items = new string[] { "@CurrentData(Boiler.Temperature)", "Boiler.Pressure" };
            Print("GetDataAndSubscribe", adapter.GetDataAndSubscribe(items));

            InMemoryDataProvider.Write("Boiler.Temperature", 84);
            Print("GetLastKnownData after a write", adapter.GetLastKnownData(items));

            // 2.0 is in seconds, like the graphic's attached rate; the in-memory provider ignores
            // any rate it is given.
            engine.EventTopics["GraphicEngine/RefreshRateChanged"].Fire(engine, new DataEventArgs<double>(2.0));
            engine.EventTopics["GraphicEngine/VisibilityChanged"].Fire(engine, new DataEventArgs<bool>(false));
            InMemoryDataProvider.Write("Boiler.Temperature", 90);
            Print("GetLastKnownData after a write while hidden", adapter.GetLastKnownData(items));

            engine.EventTopics["GraphicEngine/GraphicFileUnloading"].Fire(engine, EventArgs.Empty);
            engine.EventTopics["GraphicEngine/VisibilityChanged"].Fire(engine, new DataEventArgs<bool>(true));
            Console.WriteLine("After unloading, the service is {0}",
                engine.Services.Get<IGenericNameDataAdapter>() == null ? "gone" : "still registered");
        }

        private static void Print(string title, IDictionary<string, string> values)
        {
            Console.WriteLine(title);
            foreach (KeyValuePair<string, string> pair in values)
            {
                // An item the source does not hold comes back with a null value, which is printed
                // as (none).
                Console.WriteLine("  {0} = {1}", pair.Key, pair.Value ?? "(none)");
            }
        }
    }
}
