/*
 * Compatibility outcomes plus an immutable supported-device entry: identifiers matched against a
 * scanned device, capability thresholds it must meet, and a factory for its profile.
 */
using System;

namespace SolleFen
{
	public enum Compatibility
	{
		Compatible,
		UnknownDevice,
		CapabilityToLow,
		MasterCapabilityToLow
	}

	public class SupportedDevice
	{
		public SupportedDevice(Guid guidId, string deviceId, int capability, int reqCap, ProfileCreaterDelegate pc)
		{
			GuidId = guidId;
			DeviceId = deviceId;
			Capability = capability;
			ReqCap = reqCap;
			ProfileCreator = pc;
		}

		public Guid GuidId { get; }
		public string DeviceId { get; }
		public int Capability { get; }
		public int ReqCap { get; }
		public ProfileCreaterDelegate ProfileCreator { get; }
	}
}
