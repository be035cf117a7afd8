using UnityEngine;

/// <summary>
/// The skill button of the maze screen. Whoever shows it sets the receiver of "UseSkillCallback"
/// and the character that performs the skill; a click switches to that character first.
/// </summary>
public class SkillBtn : MonoBehaviour
{
	public UISprite icon;

	GameObject target;
	PLAYERID pid = PLAYERID.CHA001;

	public void SetCallBacK(GameObject target_, PLAYERID pid_)
	{
		target = target_;
		pid = pid_;
		// Head sprites are named by the character number, e.g. btn_char003.
		icon.spriteName = string.Format("btn_char{0:000}", (int)pid);
	}

	/// <summary>
	/// Fades every widget of the button, e.g. while the skill cools down.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
		for (int i = 0; i < widgets.Length; i++)
		{
			Color c = widgets[i].color;
			c.a = alpha;
			widgets[i].color = c;
		}
	}

	/// <summary>
	/// Clicks during pause are ignored, as are clicks before a receiver is set.
	/// </summary>
	void OnClick()
	{
		if (target == null || MazeGenerator.instance.isPause())
		{
			return;
		}
		if (PlayerControl.instance.mainplayer.playerid != pid)
		{
			PlayerControl.instance.ChangeCharater(pid);
		}
		target.SendMessage("UseSkillCallback");
	}
}
