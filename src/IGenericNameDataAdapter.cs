using System.Collections.Generic;

namespace Welbetor.IA.iPCS.Platform.View.Graphic.GenericName.GenericNameEvaluator
{
    /// <summary>
    /// Service that a graphic's generic names use to read process data items, given bare or as
    /// "@CurrentData(Item)" and "@InitialData(Item)".
    /// </summary>
    public interface IGenericNameDataAdapter
    {
        /// <summary>
        /// Reads the items, subscribes the @CurrentData ones and returns each value under the
        /// caller's own string.
        /// </summary>
        IDictionary<string, string> GetDataAndSubscribe(IList<string> dataItems);

        /// <summary>
        /// Returns the cached current values of the items without asking the provider.
        /// </summary>
        IDictionary<string, string> GetLastKnownData(IList<string> dataItems);

        /// <summary>
        /// Clears the cache and unsubscribes all items.
        /// </summary>
        void ResetSubscription();
    }
}
