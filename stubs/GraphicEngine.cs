// Stand-in for the WPF graphic engine (not rebuilt): the event arguments and attached properties
// that this component reads, so that its code runs.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Engine
{
    /// <summary>
    /// Sent when a graphic has loaded: its root canvas and the session it runs in.
    /// </summary>
    public class ContainerEventArgs : EventArgs
    {
        private Canvas rootCanvas;
        private object sessionInfo;

        public ContainerEventArgs(Canvas rootCanvas, object sessionInfo)
        {
            this.rootCanvas = rootCanvas;
            this.sessionInfo = sessionInfo;
        }

        /// <summary>
        /// The root canvas of the graphic.
        /// </summary>
        public Canvas RootCanvas
        {
            get
            {
                return rootCanvas;
            }
        }

        /// <summary>
        /// The session that data providers are initialized with.
        /// </summary>
        public object SessionInfo
        {
            get
            {
                return sessionInfo;
            }
        }
    }
}

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.DebuggerProperties
{
    /// <summary>
    /// Attached property that marks a graphic as opened in the designer's debug mode.
    /// </summary>
    public static class DebuggerProperties
    {
        public static readonly DependencyProperty IsInDebugModeProperty = DependencyProperty.RegisterAttached(
            "IsInDebugMode", typeof(bool), typeof(DebuggerProperties), new PropertyMetadata(false));

        public static bool GetIsInDebugMode(DependencyObject element)
        {
            return (bool)element.GetValue(IsInDebugModeProperty);
        }
    }
}

namespace Welbetor.IA.iPCS.Platform.View.Graphic.Common.Persistency
{
    /// <summary>
    /// Attached property that holds a graphic file's refresh rate in seconds.
    /// </summary>
    public static class GraphicFileProperties
    {
        public static readonly DependencyProperty RefreshRateProperty = DependencyProperty.RegisterAttached(
            "RefreshRate", typeof(double), typeof(GraphicFileProperties), new PropertyMetadata(1.0));

        public static double GetRefreshRate(DependencyObject element)
        {
            return (double)element.GetValue(RefreshRateProperty);
        }

        public static void SetRefreshRate(DependencyObject element, double value)
        {
            element.SetValue(RefreshRateProperty, value);
        }
    }
}
