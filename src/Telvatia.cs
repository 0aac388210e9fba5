using UnityEngine;

// names the device to the server: its unique identifier and its model
public class Telvatia
{
	public string ebonitovajagolova() {
		return SystemInfo.deviceUniqueIdentifier;
	}

	public string Sijska() {
		return SystemInfo.deviceModel;
	}
}
