/*
 * Drives the tournament cycle. Start resets into the store screen, TournamentStart revives and
 * positions the player and starts the survival manager, and TournamentEnd pays freeplay rewards,
 * releases the draw lock, counts the finished game and returns to the store. Init readies the
 * survival manager and opens the store on its Rewards tab, caching the TournamentStore component
 * that Replay and TournamentStart use. completedGames is loaded from PlayerPrefs in Awake and
 * saved by SetCompletedGames, which RewardsScreen also calls.
 */
using UnityEngine;

public class TournamentManager : MonoBehaviour {

    public GameObject tournamentStore;
    private TournamentStore tournamentStoreComponent;
    public int completedGames;
    public bool isTournamentReset;

    private SurvivalManager survivalMgr;
    private GameObject player;

    private void Awake()
    {
        // The player is found by the object name warrior_opt and later receives Revive by message.
        this.player = GameObject.Find("warrior_opt");
        this.survivalMgr = GameObject.Find("Survival").GetComponent<SurvivalManager>();
        // Restores the completed game count that SetCompletedGames saves.
        this.completedGames = PlayerPrefs.GetInt(Constants.TOURNAMENT_COMPLETED_GAMES_KEY, 0);
        this.isTournamentReset = false;
    }

    // The scene starts on the pre-run screen.
    private void Start()
    {
        TournamentReset();
    }

    private void Init()
    {
        // Readies survival and unloads the enemies and boss before the store opens.
        this.survivalMgr.PrepareSurvival();
        this.survivalMgr.UnloadEnemies();
        this.survivalMgr.UnloadBoss();

        this.tournamentStore.GetComponent<TournamentStore>().Init();
        this.tournamentStore.GetComponent<TournamentStore> ().ShowTournamentStoreTab(TournamentStore.TOURNAMENT_STORE_TABS.Rewards);
        // Cached here; Replay runs Init first while this is still null.
        this.tournamentStoreComponent = this.tournamentStore.GetComponent<TournamentStore>();
    }

	public void Replay()
	{
        if (this.tournamentStoreComponent == null)
        {
            Init();
        }
		this.tournamentStoreComponent.ShowTournamentStoreTab(TournamentStore.TOURNAMENT_STORE_TABS.EquipDraw);
		StartCoroutine(tournamentStoreComponent.EquipDrawAndPlay());
	}
	
	public void TournamentStart()
    {
		// Restores normal game speed before the run starts.
		Time.timeScale = 1;

        Debug.Log("TournamentStart 01");

        this.tournamentStoreComponent.loadingUI.SetActive(false);

        // If the store is still open, Replay switches it to the EquipDraw tab and runs its
        // EquipDrawAndPlay coroutine.
        if (tournamentStore.gameObject.activeSelf)
        {
            Debug.Log("TournamentStart 02");
            Replay();
            Debug.Log("TournamentStart 03");
        }

        Debug.Log("TournamentStart 04");
        // Free revive, with an ItemCost of 0 gold.
        this.player.SendMessage("Revive", new ItemCost(0, ItemCost.CURRENCY_TYPE.GOLD));

        Debug.Log("TournamentStart 05");
        EasyAnalytics.Instance.sendEventWith(Constants.ANALYTICS_CAT_TOURNAMENT, Constants.ANALYTICS_ACT_TOURNAMENT_STARTED, null, 1);
        Debug.Log("TournamentStart 06");
        this.survivalMgr.PositionPlayer();
        Debug.Log("TournamentStart 07");
        this.survivalMgr.Init();
        Debug.Log("TournamentStart 08");
    }

    public void TournamentReset() {
        Init();
	}

    public void TournamentEnd()
    {
        if (Constants.gameMode == Constants.GAME_MODE.TOURNAMENT)
        {
        }
        else if (Constants.gameMode == Constants.GAME_MODE.TOURNAMENT_FREEPLAY)
        {
            // Freeplay pays the no-position reward through GiveRewards(0).
            GiveRewards(0);
        }

		// Releasing the draw lock makes the next EquipDraw.Init skip restoring picks and lets the
		// next draw reseed.
		PlayerPrefs.SetInt(Constants.TOURNAMENT_DRAW_LOCKED_KEY, 0);
        SetCompletedGames(this.completedGames + 1);

        EasyAnalytics.Instance.sendEventWith(Constants.ANALYTICS_CAT_TOURNAMENT, Constants.ANALYTICS_ACT_TOURNAMENT_COMPLETED, null, this.survivalMgr.totalEnemiesKilled);
        isTournamentReset = true;
        Init();
    }

     public void GiveRewards (int finalPosition) {
        int rewardAmount = 0;
        // Positions below 1 mean no placing, 1 is the winner, and higher numbers name the place.
        // Example: position 3 shows the others popup with 3 and pays the others reward.
        if (finalPosition < 1) {
            PopUpManager.GetInstance().Show(Localization.Get("STR_TOURNAMENT_RESULTS"),
                                                string.Format(Localization.Get("STR_TOURNAMENT_OTHERS_NO_POS_POPUP"), Constants.TOURNAMENT_OTHERS_REWARD.cost.ToString()),
                                                PopUpManager.PopUpButtons.OK,
                                                null, null);
            rewardAmount = Constants.TOURNAMENT_OTHERS_REWARD.cost;
        } else if (finalPosition == 1) {
            PopUpManager.GetInstance().Show(Localization.Get("STR_TOURNAMENT_RESULTS"),
                                                string.Format(Localization.Get("STR_TOURNAMENT_WINNER_POPUP"), Constants.TOURNAMENT_WINNER_REWARD.cost.ToString()),
                                                PopUpManager.PopUpButtons.OK,
                                                null, null);
            rewardAmount = Constants.TOURNAMENT_WINNER_REWARD.cost;
        } else {
            PopUpManager.GetInstance().Show(Localization.Get("STR_TOURNAMENT_RESULTS"),
                                                string.Format(Localization.Get("STR_TOURNAMENT_OTHERS_POPUP"), finalPosition.ToString(), Constants.TOURNAMENT_OTHERS_REWARD.cost.ToString()),
                                                PopUpManager.PopUpButtons.OK,
                                                null, null);
            rewardAmount = Constants.TOURNAMENT_OTHERS_REWARD.cost;
        }
        // In every branch, the winner's included, the currency follows the others reward.
        if (Constants.TOURNAMENT_OTHERS_REWARD.currency == ItemCost.CURRENCY_TYPE.GOLD) {
            Profile.AddGold(rewardAmount, true);
        } else {
            Profile.AddGem(rewardAmount, true);
        }
        // The gold UI is refreshed only when _Main Camera exists.
        if (GameObject.Find("_Main Camera") != null) {
            GameObject mainCamera = GameObject.Find("_Main Camera");
            mainCamera.SendMessage("UpdateGoldUI", SendMessageOptions.RequireReceiver);
        }
    }

    /// <summary>
    /// Writes the count to PlayerPrefs at once, so it outlives a restart and matches what Awake
    /// loads.
    /// </summary>
    public void SetCompletedGames(int x)
    {
        this.completedGames = x;
        PlayerPrefs.SetInt(Constants.TOURNAMENT_COMPLETED_GAMES_KEY, this.completedGames);
    }

}
