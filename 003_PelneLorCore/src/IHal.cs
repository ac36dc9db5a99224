/*
 * Declares hardware access: streams for an adapter chosen by serial number and for NFC, plus
 * listing, selecting and closing adapters.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;

namespace PelneLor.Core
{
    public interface IHal
    {
        Stream GetIOStream(string serialNumber);
        Stream GetNFCStream();
        void CloseAdapter();
        void SetAdapters();
        ObservableCollection<string> AdapterSerials { get; set; }
        string ActualAdapterSerial { get; set; }
        string Id { get; set; }
        /// <summary>
        /// A SynchronizationContext through which work can be posted to the view's thread.
        /// </summary>
        SynchronizationContext ViewContext { get; set; }
    }
}
