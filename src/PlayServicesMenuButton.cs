/*
 * Drives one Play Games menu button whose type picks its behaviour. Authenticate and Challenges
 * buttons swap between two sprites. Achievements, Signout, Events, LeaderBoard and
 * LeaderBoardChilds buttons are enabled and tweened in by Show, and disabled and tweened out by
 * Hide. Type none does nothing.
 */
using UnityEngine;

public class PlayServicesMenuButton : MonoBehaviour {

	public enum ButtonType{none, Authenticate, Signout, Achievements, Events, LeaderBoard, LeaderBoardChilds, Challenges};
	public ButtonType type;

    private UITweener tween;
    private UIButton button;
    private UISprite sprite;

    void Awake () {

        tween = GetComponent<UITweener>();
        // Only these two types use a sprite, so only they look one up, and Show and Hide touch
        // sprite only for them.
        if (type == ButtonType.Authenticate || type == ButtonType.Challenges)
            sprite = GetComponentInChildren<UISprite>();

        button = GetComponent<UIButton>();
    }

    void Start() {

        if (type == ButtonType.Challenges)
        {
            // A Challenges button hides itself when ChallengeManager's State is 2 and shows
            // otherwise.
            if (ChallengeManager.instance.State == 2)
                Hide();
            else
                Show();
        }

    }
    public void Show(){
        if (type == ButtonType.Authenticate)
            sprite.spriteName = "games_controller_grey";
        if (type == ButtonType.Challenges)
            sprite.spriteName = "games_matches_green";

        if (type == ButtonType.Achievements || type == ButtonType.Signout || type == ButtonType.Events || type == ButtonType.LeaderBoard || type == ButtonType.LeaderBoardChilds)
        {
            if (button != null)
                button.enabled = true;
            if (tween != null)
                tween.PlayForward();
        }

    }

    public void Hide() {
        if (type == ButtonType.Authenticate)
            sprite.spriteName = "games_controller";
        if (type == ButtonType.Challenges)
            sprite.spriteName = "games_matches";

        if (type == ButtonType.Achievements || type == ButtonType.Signout || type == ButtonType.Events || type == ButtonType.LeaderBoard || type == ButtonType.LeaderBoardChilds)
        {
            if (button != null)
                button.enabled = false;
            if (tween != null)
                tween.PlayReverse();

        }
    }
}
