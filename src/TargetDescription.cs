using UnityEngine;

/// <summary>
/// The goals panel that TargetPanel opens (MazeGenerator.desui): it shows the title, the level's
/// goals and the tap prompt from MissionControl; a tap closes it and resumes the maze.
/// </summary>
public class TargetDescription : MonoBehaviour
{
    public UILabel title;
    public UILabel content;
    public UILabel tabToContinue;

    void OnEnable()
    {
        title.text = MissionControl.instance.GetTitle();
        content.text = MissionControl.instance.GetContent();
        tabToContinue.text = MissionControl.instance.GetTabToContinue();
    }

    void OnClick()
    {
        gameObject.SetActive(false);
        MazeGenerator.instance.Pause(false);
    }
}
