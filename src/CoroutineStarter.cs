/*
 * Lazily creates a GameObject with this component on the first Instance call; OnDestroy clears the
 * static so the next call creates a fresh one.
 */
using UnityEngine;

public class CoroutineStarter : MonoBehaviour 
{
	private static CoroutineStarter instance;

	public static CoroutineStarter Instance()
	{
		if( instance == null )
		{
			GameObject go = new GameObject( "Corotine Starter" );
			instance = go.AddComponent<CoroutineStarter>();
		}
		
		return instance;
	}
	
	void OnDestroy()
	{
		instance = null;
	}


}
