/*
 * Idle device state whose Run does nothing; it only records the device, given directly or taken
 * from another state's Server.
 */
using BinStructHelperStandard;
using UtilsStandard;

namespace SolleFen
{
	/// <summary>
	/// Description of Offline.
	/// </summary>
	public class Offline : DeviceState
	{
		public Offline(DeviceState state) : this(state.Server)
		{
			target = state.Server;
			Initialize();
		}
		
		public Offline(SelreroDevice selreroDevice)
		{
			target = selreroDevice;
		}
		
		void Initialize()
		{
		}
		
		public override void Run()
		{
		}
	}
}
