using UnityEngine;

/// <summary>
/// Gives a button its enabled (white) or disabled (grey) look.
/// </summary>
public class UIButtonState : MonoBehaviour
{
	public bool isEnabled = true;

	static readonly Color disabledColor = new Color(0.5f, 0.5f, 0.5f);

	public void SetEnable(bool enable)
	{
		isEnabled = enable;
		UISprite sprite = GetComponentInChildren<UISprite>();
		if (sprite != null)
		{
			sprite.color = enable ? Color.white : disabledColor;
		}
	}
}
