using UnityEngine;

// names the device to the server: its unique identifier and its model
public class Telvatia
{
	/// <summary>
	/// Read on every call, so a changed identifier shows at once.
	/// </summary>
	public string GetDeviceID() {
		return SystemInfo.deviceUniqueIdentifier;
	}

	public string GetDeviceModel() {
		return SystemInfo.deviceModel;
	}
}
