using System;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.Utility;
using Welbetor.IA.iPCS.Platform.View.Graphic.DataLink;
using Welbetor.IA.iPCS.Platform.View.Graphic.DataLink.DataLinkSourceProvider;
using Welbetor.IA.iPCS.Platform.View.Graphic.Engine;
using DebugProperties = Welbetor.IA.iPCS.Platform.View.Graphic.Common.DebuggerProperties.DebuggerProperties;
using GraphicProperties = Welbetor.IA.iPCS.Platform.View.Graphic.Common.Persistency.GraphicFileProperties;
using System.Windows.Controls;
using System.Windows;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.GenericName.GenericNameEvaluator
{
    /// <summary>
    /// Creates the generic-name data adapter when a graphic loads. It registers the adapter as a
    /// parent service and forwards refresh-rate and visibility changes to its provider.
    /// </summary>
    public class GenericNameEvaluatorWorkItem : WorkItem
    {
        /// <summary>
        /// Graphic refresh rates are scaled by this value for the provider, for example 0.5 becomes
        /// 500.
        /// </summary>
        private uint refreshRateMultiplier = 1000;
        private GenericNameDataAdapter dataReaderForGN;

        /// <summary>
        /// Creates a data provider and services to the parent. 
        /// </summary>
        [EventSubscription("event://GNRuntime/GNRuntimeLoaded", Thread = ThreadOption.UserInterface)]
        public void OnGenericNameLoaded(object sender, ContainerEventArgs args)
        {
            //Determine the Data provider. If an Data Link Component is present, the data provider
            // from that component will be picked up. Otherwise the default  will be used.
            string providerName = GetDefaultDataProvider(args.RootCanvas);

            // Create the provider
            IDataProvider dataProvider = CreateDataProvider(providerName, args);

            // No service is registered in debug mode or when the provider fails to initialize.
            // Consumers must allow for a missing IGenericNameDataAdapter.
            if (dataProvider != null)
            {
                // Create Data Reader
                dataReaderForGN = new GenericNameDataAdapter(dataProvider);
                // Add to service 
                base.Parent.Services.Add<IGenericNameDataAdapter>(dataReaderForGN);
            }
        }

        /// <summary>
        /// Finds the data provider from the datalink component if present in the panel.
        /// This implementation will return the first component found and if none of 
        /// the DataLink is used then the default data provider
        /// </summary>
        private string GetDefaultDataProvider(Panel panel)
        {
            string provider = null;
            // Only direct children of the root panel are searched. If none is a DataLinkComponent,
            // null is passed to the factory.
            foreach (var child in panel.Children)
            {
                if (child is DataLinkComponent)
                {
                    provider = (child as DataLinkComponent).DataProvider;
                    break;
                }
            }

            return provider;
        }


        /// <summary>
        /// This method will initialize the provider and will return the 
        /// Instance of the provider if successfull. Otherwise returns null.
        /// </summary>
        private IDataProvider CreateDataProvider(string dataProviderName, ContainerEventArgs args)
        {
            // InDesign mode
            if (DebugProperties.GetIsInDebugMode(args.RootCanvas))
            {
                return null;
            }

            IDataProvider dataProvider = null;
            uint refreshRate = GetRefreshRate(args.RootCanvas);

            try
            {
                DataProviderFactory factory = new DataProviderFactory();

                dataProvider = factory.Create(dataProviderName);
                // A provider that fails to initialize is disposed and dropped.
                if (!dataProvider.Initialize(args.SessionInfo, refreshRate))
                {
                    dataProvider.Dispose();
                    dataProvider = null;
                }
            }
            catch (Exception)
            {
                Logger.Instance.Warn(String.Format("Could not create provider = {0}", dataProviderName));
                dataProvider = null;
            }
            return dataProvider;
        }

        /// <summary>
        /// Gets the refresh rate of the given file
        /// </summary>
        private uint GetRefreshRate(Panel panel)
        {
            double graphicRefreshRate = GraphicProperties.GetRefreshRate(panel);
            //Convert it to unit
            return Convert.ToUInt32(graphicRefreshRate * refreshRateMultiplier);
        }

        /// <summary>
        /// Change the refresh rate of the data provider
        /// </summary>
        [EventSubscription("GraphicEngine/RefreshRateChanged")]
        public void OnRefreshRateChanged(object sender, DataEventArgs<double> refreshRate)
        {
            if (dataReaderForGN != null)
            {
                // Convert.ToUInt32 rounds, and it throws OverflowException for negative or
                // too-large rates.
                dataReaderForGN.RefreshRate = Convert.ToUInt32(refreshRate.Data * refreshRateMultiplier);
            }
        }

        /// <summary>
        /// This method is called when the graphic is displayed or removed from the cache of PSD.
        /// To conserve resources the provider will be deactivated when graphics are moved to cache.
        /// </summary>
        [EventSubscription("GraphicEngine/VisibilityChanged")]
        public void OnVisibilityChanged(object sender, DataEventArgs<bool> isVisible)
        {
            if (dataReaderForGN != null)
            {
                // False stops the provider while the graphic is cached. True restarts it.
                dataReaderForGN.IsActive = isVisible.Data;
            }
        }

        [EventSubscription("GraphicEngine/GraphicFileUnloading")]
        public void OnFileUnLoaded(object sender, EventArgs args)
        {
            if (dataReaderForGN != null)
            {
                // Dispose
                dataReaderForGN.DisposeProvider();
                base.Parent.Services.Remove<IGenericNameDataAdapter>();
                dataReaderForGN = null;
            }
        }

    }
}
