/*
 * Base for menu handlers that route button clicks and use a busy state to block input.
 */
using UnityEngine;

public abstract class UIHandler : MonoBehaviour
{
	public abstract void ButtonHandler(GameObject button);

	protected UIHandler.ButtonStatus buttonStatus { get; set; }

	protected enum ButtonStatus
	{
		IDLE,
		ANIMATING,
		LOADING
	}
}
