/*
 * Shared base for the game's data records. It builds resource paths, formats UTC timestamps, and
 * turns an instance into a JSON string through the Plugins.Json extension.
 */
using UnityEngine;
using Plugins.Json;
using System;

public abstract class Data {

	protected const string TIME_PATTERN = "yyyy-MM-dd HH:mm:ss";

	protected Data(){

	}

	private static string PathCombine(string path1, params string[] paths){
		for (int i = 0; i < paths.Length; i++) {
			path1 += '/' + paths [i];
		}
		return path1;
	}

	/// <summary>
	/// Segments are joined with '/', so StreamAssetsPath("ComposeItem") gives
	/// "StreamingAssets/ComposeItem", the path the subclasses pass to Resources.Load.
	/// </summary>
	public static string StreamAssetsPath(params string[] paths){
		string path = "StreamingAssets";
		path = PathCombine (path, paths);
		return path;
	}

	public static string CurrentTimeString(){
		return DateTime.UtcNow.ToString (TIME_PATTERN);
	}

	/// <summary>
	/// If serialization throws, the exception is swallowed and callers get "{}".
	/// </summary>
	public string ToJsonStr(){
		string result = "{}";
		try {
			result = this.ObjectToJson ();
		} catch {

		}
		return result;
	}
}
