/*
 * An empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class ShopPageescape : MonoBehaviour
{

	void Start ()
	{
	}
	
	void Update ()
	{
	
	}
}
