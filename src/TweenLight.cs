/// <summary>
/// A glow tween: moves the widget's alpha from "from" to "to" (the free chest button's light).
/// </summary>
public class TweenLight : UITweener
{
	public float from = 0f;
	public float to = 1f;

	UIWidget widget;

	protected override void OnUpdate(float factor)
	{
		if (widget == null)
		{
			widget = GetComponent<UIWidget>();
		}
		widget.alpha = from + (to - from) * factor;
	}
}
