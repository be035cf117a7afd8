using UnityEngine;

/// <summary>
/// One-time event popups of the maze screen. root is the parent of every bubble and popup the
/// maze opens; notutorial turns the event popups off for the rest of the level.
/// </summary>
public class EventControl : MonoBehaviour
{
	public static EventControl instance;
	public GameObject root;
	public bool notutorial = false;

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Called when the skill button comes up. Until a skill has been used once (the traps then set
	/// EVENT_USESKILL), a bubble with that event's tutorial line explains it and pauses the maze.
	/// </summary>
	public void TriggerEvent()
	{
		if (notutorial || MazeGenerator.instance.isPause())
			return;
		if (GameData.GetEventState(POPUPEVENT.EVENT_USESKILL) != 0)
			return;

		string text = LangueControl.GetTutorial((int)POPUPEVENT.EVENT_USESKILL);
		if (text.Length == 0)
			return;

		GameObject prefab = (GameObject)Resources.Load("prefabs/event/bubble_player");
		GameObject bubble = NGUITools.AddChild(root, prefab);
		EventPopUp epop = bubble.GetComponentInChildren<EventPopUp>();
		epop.tutorialtext.text = text;
		epop.callbackobj = gameObject;
		epop.headiconL.gameObject.SetActive(true);
		epop.headiconR.gameObject.SetActive(false);
		MazeGenerator.instance.Pause(true);
	}

	/// <summary>
	/// Sent by the bubble when it is closed.
	/// </summary>
	void StartLvEvent()
	{
		MazeGenerator.instance.Pause(false);
	}
}
