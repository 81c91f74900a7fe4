/*
 * Keeps the Play Games menu in step with the sign-in state and handles its buttons. Start
 * subscribes to the static GPGManager sign-in events and shows or hides every entry in buttons
 * according to the current state. Those events then show or hide the buttons again, and OnDestroy
 * unsubscribes. Each button handler checks sign-in before calling Prime31.PlayGameServices, and
 * signing out goes through a confirmation popup.
 */
using UnityEngine;

public class PlayServicesMenuControl : MonoBehaviour {
	//buttons
	public PlayServicesMenuButton[] buttons;
	public PlayServicesMenuButton challengeButton;
	private bool lbbShow;
	private int bLength;

	private bool debug;
    private bool service_debug;


    void Start () {

        debug = Constants.SERVICES_MENU_DEBUG;
        service_debug = Constants.ACHIEVEMENT_DEBUG;
        lbbShow = false;
		// The count is taken once here and ShowButtons and HideButtons loop over it, so the
		// buttons array should not be replaced after Start.
		bLength = buttons.Length;



        AddListener();

        // Check the user is logged in
        if (!Prime31.PlayGameServices.isSignedIn())
        {
            HideButtons();
        }
        else
		{
            ShowButtons();
        }
	}

	#region Authentication Listeners
	void userSignedOutEvent () {
		
		if(debug) print( "event: usersignedout complete" );

		HideButtons ();
	}	

	
	void authenticationSucceededEvent( string param ) {
		
		if(debug) print( "event: authentication complete");
		ShowButtons();
        // Quests start only after a successful sign-in, and SignOutConfirm deactivates them again.
        QuestsManager.instance.Initialize();
        Prime31.PlayGameServices.loadAllEvents ();
	}

	void authenticationFailedEvent( string error ) {

		if(debug) print( "event: authentication failed " + error );

        HideButtons();
    }
	#endregion
	#region Buttons

	void CheckChallenge () {

        ChallengeManager.instance.ShowCurrent();

    }
	

	void SignIn () {
		if(debug) print( "Button Sigin" );
        // User Authenticated
        if (Prime31.PlayGameServices.isSignedIn())
        {
            SignOut();
            return;
        }
        Prime31.PlayGameServices.authenticate();

    }
	

	void SignOut () {

        if (debug) print("Button Signout");

        // The popup's action names SignOutConfirm on this object, so renaming that method breaks
        // the confirmation.
        PopUpManager.GetInstance().Show(Localization.Get("STR_PGS_OUT_TITLE"), Localization.Get("STR_PGS_OUT_CONFIRM"), PopUpManager.PopUpButtons.YesNo,
        new ButtonAction(gameObject, "SignOutConfirm"));

    }

	
    void SignOutConfirm() {

        // Sign-in is checked again because the state may have changed while the popup was open.
        if (!Prime31.PlayGameServices.isSignedIn())
            return;

        Prime31.PlayGameServices.signOut();

        HideButtons();
        QuestsManager.instance.Deactivate();
    }

    void Achievements () {
		if(debug) print("Button Achievement");

        if (!Prime31.PlayGameServices.isSignedIn())
            return;

        // Achievement progress is refreshed before the list is opened.
        AchievementsManager.instance.RefreshAchievements();
		Prime31.PlayGameServices.showAchievements();
	}

	void Quests () {
		
		if (debug) print("Button Quests");

        if (!Prime31.PlayGameServices.isSignedIn())
            return;

        Prime31.PlayGameServices.showQuestList ();
	}

	void LeaderBoard(){
		
		if(debug) print("show/hide LeaderBoardButtons");

        if (!Prime31.PlayGameServices.isSignedIn())
            return;

        // Scores are submitted before the leaderboard list is shown.
        RefreshLeaderBoard();
        LeaderBoardAll();

    }
	void LeaderBoardAll(){
		
		if(debug) print("Button LeaderBoard All");

        if (!Prime31.PlayGameServices.isSignedIn())
            return;

        Prime31.PlayGameServices.showLeaderboards();
	}

    void RefreshLeaderBoard(){

        if (!Prime31.PlayGameServices.isSignedIn())
            return;

        bool submitLock = false;
        int kills = AchievementsManager.instance.GetKeyValue("MonsterKillCount");
        // A score is submitted only when it exceeds the value last recorded as submitted, and that
        // record is then updated, so an unchanged count causes no call; total_GPS_Calls counts
        // each submission.
        if (kills > AchievementsManager.instance.GetKeySubimited("MonsterKillCount")) {

            AchievementsManager.total_GPS_Calls++;
			Prime31.PlayGameServices.submitScore(Constants.LEADERBOARD_MONSTERKILL_ID, kills, string.Empty);
            AchievementsManager.instance.SetSubimitedKey("MonsterKillCount", kills);
            submitLock = true;
            if (service_debug)
                print("|_Subimited " + kills + "\n" + "  |_Total gps calls: " + AchievementsManager.total_GPS_Calls);
        }

        // Gold follows the same rule under its own keys.
        int gold = AchievementsManager.instance.GetKeyValue("GoldColectCount");
        if (gold > AchievementsManager.instance.GetKeySubimited("GoldColectCount")) {

            AchievementsManager.total_GPS_Calls++;          
            Prime31.PlayGameServices.submitScore(Constants.LEADERBOARD_GOLDCOLECTED_ID, gold, string.Empty);
            AchievementsManager.instance.SetSubimitedKey("GoldColectCount", gold);
            submitLock = true;
            if (service_debug)
                print("|_Subimited " + gold + "\n" + "  |_Total gps calls: " + AchievementsManager.total_GPS_Calls);
        }
          
    }
	#endregion
	#region Listener

	void AddListener(){
		if(debug) print(" === Listeners Added ===");

		// Start calls this once; a second call would subscribe each handler twice.
		Prime31.GPGManager.authenticationSucceededEvent += authenticationSucceededEvent;
		Prime31.GPGManager.authenticationFailedEvent += authenticationFailedEvent;
		Prime31.GPGManager.userSignedOutEvent += userSignedOutEvent;

	}
	void OnDestroy(){
		RemoveListener();
	}
	/// <summary>
	/// Unhooks the static GPGManager events, so that these handlers don't run after this object is destroyed.
	/// </summary>
	public void RemoveListener(){
		if(debug) print(" === Listeners Removed ===");

		Prime31.GPGManager.authenticationSucceededEvent -= authenticationSucceededEvent;
		Prime31.GPGManager.authenticationFailedEvent -= authenticationFailedEvent;
		Prime31.GPGManager.userSignedOutEvent -= userSignedOutEvent;

	}
	#endregion
	#region button_visual
	void ShowButtons(){

		for (int i = 0; i < bLength; i++) {
			buttons[i].Show();
		}

	}
	void HideButtons(){

		for (int i = 0; i < bLength; i++) {
			buttons[i].Hide();
		}

	}
	#endregion


	}
