/*
 * Serializable record of one game server: a numeric id, an IP address, a display name and a load
 * status.
 */
using UnityEngine;
using Plugins.Json;
using System;

[Serializable]
public class ServerData: Data{

	public enum Status: int{
		SHUTDOWN = 0,
		NORMAL = 1,
		CROWD = 2,
	}

	public uint id;
	public string ip;
	public string name;
	public Status status;

}
