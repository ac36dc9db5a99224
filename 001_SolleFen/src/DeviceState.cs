/*
 * Abstract base for device states; each holds its owning device and runs one step.
 */
namespace SolleFen
{
	public abstract class DeviceState
	{
		protected SelreroDevice target;

		protected DeviceState()
		{
		}

		public abstract void Run();

		public SelreroDevice Server
		{
			get { return target; }
			set { target = value; }
		}
	}
}
