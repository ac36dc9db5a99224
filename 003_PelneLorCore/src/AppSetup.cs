/*
 * Static slots for a stream, the hardware abstraction and the popup service, which other code
 * assigns and reads. AppSetup holds only a public IHal field and an empty constructor.
 */
using CommonResources.Resx;
using PelneLor.Core;
using PelneLor.Core.Model;
using PelneLor.Core.ViewModel;
using PelneLor.Core.Data;
using System.IO;
using System.Xml.Serialization;

namespace PelneLor.Core
{
    public static class HardwareAbstract {
        public static Stream iostream;
        public static IHal Hal { get; set; }
        public static IPopupService PopupService { get; set; }
    }
   
    public class AppSetup
    {
        public IHal _hal;

        public  AppSetup()
        {
        }
    }
}
