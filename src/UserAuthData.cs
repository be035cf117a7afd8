/*
 * Serializable record of a user's login details and the IP address of their server.
 */
using UnityEngine;
using Plugins.Json;
using System;

[Serializable]
public class UserAuthData: Data{
	public uint userId;
	public string username;
	public string password;
	public string serverIp;
}
