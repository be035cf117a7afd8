/*
 * Sets the attached UILabel's text to the translation looked up for key when enabled, and again
 * every frame while runtimeUpdate is true.
 */
using UnityEngine;

[RequireComponent(typeof (UILabel))]
public class UiLanguage : MonoBehaviour
{
	public bool runtimeUpdate;
	public string key;
	UILabel label;

	void Awake ()
	{
		// Awake runs before the first OnEnable, so the label is cached before SetText first uses
		// it.
		label = GetComponent<UILabel>();
	}

	void OnEnable()
	{
		SetText(key);
	}

	void LateUpdate()
	{
		if (runtimeUpdate)
			SetText(key);
	}

	void SetText(string key)
	{
		label.text = GameData.GetTranslate(key);
	}
}
