using UnityEngine;

/// <summary>
/// The message popup: a title, a text and either an Ok button or Yes and No buttons. The buttons
/// send OkButton, YesButton and NoButton here; each closes the popup and runs its action.
/// </summary>
public class PopUpManager : MonoBehaviour
{
	public enum PopUpButtons
	{
		Ok,
		YesNo,
		OK = Ok
	}

	static PopUpManager instance;

	public string title;
	public string text;
	public PopUpButtons buttons;
	public bool shown;

	// Set by the scene; a popup made by GetInstance has none and keeps only the strings.
	public GameObject panel;
	public UILabel titleLabel;
	public UILabel textLabel;
	public GameObject okButtons;
	public GameObject yesNoButtons;

	ButtonAction yesAction;
	ButtonAction noAction;

	public static PopUpManager GetInstance()
	{
		if (instance == null)
		{
			instance = new GameObject("PopUpManager").AddComponent<PopUpManager>();
		}
		return instance;
	}

	void Awake()
	{
		instance = this;
	}

	public void Show(string title, string text, PopUpButtons buttons, ButtonAction yes = null, ButtonAction no = null)
	{
		this.title = title;
		this.text = text;
		this.buttons = buttons;
		yesAction = yes;
		noAction = no;
		shown = true;
		if (titleLabel != null)
		{
			titleLabel.text = title;
		}
		if (textLabel != null)
		{
			textLabel.text = text;
		}
		SetActive(okButtons, buttons == PopUpButtons.Ok);
		SetActive(yesNoButtons, buttons == PopUpButtons.YesNo);
		SetActive(panel, true);
	}

	public void OkButton()
	{
		Close(yesAction);
	}

	public void YesButton()
	{
		Close(yesAction);
	}

	public void NoButton()
	{
		Close(noAction);
	}

	void Close(ButtonAction action)
	{
		shown = false;
		SetActive(panel, false);
		if (action != null)
		{
			action.Run();
		}
	}

	static void SetActive(GameObject go, bool active)
	{
		if (go != null)
		{
			go.SetActive(active);
		}
	}
}

/// <summary>
/// A popup button's action: sends the named message to the target object.
/// </summary>
public class ButtonAction
{
	public GameObject target;
	public string methodName;

	public ButtonAction(GameObject target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
	}

	public void Run()
	{
		target.SendMessage(methodName);
	}
}
