/*
 * Scan state that queries the device through its profile in a fixed order: ID, software version,
 * GUID, marketing name, profile capability, required capability and the no-init flag. Each answer
 * is stored on the device. Each later step runs only if LasteErr from the step before is OK. The
 * marketing-name, profile-capability and final compatibility steps also run when that error was
 * optional.
 */
using BinStructHelperStandard;
using UtilsStandard;

namespace SolleFen
{
	public class ScanForDevice : DeviceState
	{
		public ScanForDevice(SelreroDevice Server)
		{
			target = Server;
		}

		public override void Run()
		{
			target.Profile.ClrInBuff();
			target.Profile.InterCharTimeoutOverride = 500;

			string DevId;

			target.LasteErr = target.Profile.GetDevId(out DevId);
			// The out value is stored even when the query failed.
			target.DevId = DevId;

			if (target.LasteErr.IsOk)
			{
				string SwVers;
				target.LasteErr = target.Profile.GetDevSWVers(out SwVers);
				target.SwVers = SwVers;
			}

			if (target.LasteErr.IsOk)
			{
				T_GUID DevGuid;
				target.LasteErr = target.Profile.GetDevGuid(out DevGuid);
				target.DevGuid = DevGuid.GUID;
			}



			if (target.LasteErr.IsOkOrWasOptional)
			{
				string marketingName;
				target.LasteErr = target.Profile.GetMarketingName(out marketingName);
				target.UserFriendlyName = marketingName;
			}

			if (target.LasteErr.IsOkOrWasOptional)
			{
				ushort profilCap;
				target.LasteErr = target.Profile.GetProfilCap(out profilCap);
				target.ProfileCapability = profilCap;
			}

			if (target.LasteErr.IsOk)
			{
				ushort reqMCap;
				target.LasteErr = target.Profile.GetReqMCap(out reqMCap);
				target.RequiredCapability = reqMCap;
			}

			if (target.LasteErr.IsOk)
			{
				bool flagNoInit;
				target.LasteErr = target.Profile.GetFlagNoInit(out flagNoInit);
				target.FlagNoInit = flagNoInit;
			}

			if (target.LasteErr.IsOkOrWasOptional)
			{
				switch (target.Compatibility)
				{
					case Compatibility.Compatible:
						// SetInitialize runs before SetCompatible, so initialize handlers act
						// before compatibility is flagged.
						target.SetInitialize();
						target.SetCompatible();
						break;
					case Compatibility.UnknownDevice:
					case Compatibility.CapabilityToLow:
					case Compatibility.MasterCapabilityToLow:
						target.SetIncompatible(target.Compatibility);
						break;
				}
			}
		}
	}
}
