using UnityEngine;

/// <summary>
/// A level's button on a world card: playable or not, and its stars lit.
/// </summary>
public class LevelButton : MonoBehaviour
{
	public bool active;
	public UISprite[] stars = new UISprite[0];

	public void SetButtonActive()
	{
		SetActive(true);
	}

	/// <summary>
	/// A level not reached yet can't be played and shows no stars.
	/// </summary>
	public void SetButtonInactive()
	{
		SetActive(false);
		AddStars(0);
	}

	/// <summary>
	/// Lights the first n stars and darkens the rest.
	/// </summary>
	public void AddStars(int n)
	{
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].alpha = i < n ? 1f : 0f;
		}
	}

	void SetActive(bool on)
	{
		active = on;
		UIButton button = GetComponent<UIButton>();
		if (button != null)
		{
			button.isEnabled = on;
		}
	}
}
