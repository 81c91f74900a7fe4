/*
 * Fills the rewards panel for the current game mode. Init hides both reward panels and turns on
 * the one that matches Constants.gameMode. Survival shows three wave milestones with their gem
 * prizes. The tournament modes show the winner and others rewards plus a special reward: a collect
 * button once the tournament manager's completed game count reaches the threshold, and a progress
 * line before that. SpecialButton pays this reward, resets the count to zero and calls Init again,
 * so the panel returns to the progress view. Any other mode leaves both panels hidden.
 */
using UnityEngine;

public class RewardsScreen : MonoBehaviour {

    public GameObject survivalRewards;
    public GameObject tournamentRewards;
    public UILabel titleLabel;
    // Survival
    public UILabel wave8Label;
    public UILabel wave8Prize;
    public UILabel wave16Label;
    public UILabel wave16Prize;
    public UILabel wave24Label;
    public UILabel wave24Prize;
    // Tournament
    public UILabel winnerRewardLabel;
    public UILabel othersRewardLabel;
    // Special
    public UILabel specialTitleLabel;
    public UILabel specialRewardLabel;
    public GameObject specialButton;
    public GameObject specialRewards;
    public UILabel specialButtonAmount;
    public UISprite specialButtonCurrency;

    private SurvivalManager survivalMgr;
    private TournamentManager tournamentMgr;
    private GameObject globals;

    // Use this for initialization
    void Awake () {
        // Both managers are found by object name, so objects named Survival and Tournament must
        // exist when this wakes.
        this.survivalMgr = GameObject.Find("Survival").GetComponent<SurvivalManager>();
        this.tournamentMgr = GameObject.Find("Tournament").GetComponent<TournamentManager>();
        this.globals = GameObject.FindWithTag("MainCamera");
    }

    public void Init()
    {
        this.survivalRewards.SetActive(false);
        this.tournamentRewards.SetActive(false);

        switch (Constants.gameMode)
        {
            case Constants.GAME_MODE.SURVIVAL:
                this.survivalRewards.SetActive(true);
                this.titleLabel.text = Localization.Get("STR_SURVIVAL_REWARDS");
                // Labels are shifted by the starting wave so they match the wave numbers the
                // player sees. Example: starting wave 3 turns wave 8 into 5.
                this.wave8Label.text = Localization.Get("STR_WAVE") + " " + (8 - Constants.SURVIVAL_STARTING_WAVE);
                this.wave16Label.text = Localization.Get("STR_WAVE") + " " + (16 - Constants.SURVIVAL_STARTING_WAVE);
                this.wave24Label.text = Localization.Get("STR_WAVE") + " " + (24 - Constants.SURVIVAL_STARTING_WAVE);
                
                // The waves array is zero-based, so index 7 holds wave 8, index 15 wave 16 and
                // index 23 wave 24.
                this.wave8Prize.text = this.survivalMgr.waves[7].gemPrize.ToString();
                this.wave16Prize.text = this.survivalMgr.waves[15].gemPrize.ToString();
                this.wave24Prize.text = this.survivalMgr.waves[23].gemPrize.ToString();
                break;
            case Constants.GAME_MODE.TOURNAMENT:
            case Constants.GAME_MODE.TOURNAMENT_FREEPLAY:
                this.tournamentRewards.SetActive(true);
                this.titleLabel.text = Localization.Get("STR_TOURNAMENT_REWARDS");
                this.winnerRewardLabel.text = Constants.TOURNAMENT_WINNER_REWARD.cost.ToString();
                this.othersRewardLabel.text = Constants.TOURNAMENT_OTHERS_REWARD.cost.ToString();

                // Example: with a threshold of 5, four completed games show the progress text
                // formatted with 4 and 5, and the fifth completed game turns it into the collect
                // button.
                if (this.tournamentMgr.completedGames >= Constants.TOURNAMENT_GAMES_TO_SPECIAL_REWARD)
                {
                    this.specialRewards.SetActive(false);
                    this.specialButton.SetActive(true);
                    this.specialTitleLabel.text = Localization.Get("STR_TOURNAMENT_SPECIAL_REWARD_COLLECT");

                    this.specialButtonAmount.text = Constants.TOURNAMENT_SPECIAL_REWARD.cost.ToString();
                    // Any currency other than gems shows the gold icon.
                    this.specialButtonCurrency.spriteName = Constants.TOURNAMENT_SPECIAL_REWARD.currency != ItemCost.CURRENCY_TYPE.GEM ? "icon_gold" : "icon_gem";
                }
                else
                {
                    this.specialButton.SetActive(false);
                    this.specialRewards.SetActive(true);
                    this.specialTitleLabel.text = string.Format(Localization.Get("STR_TOURNAMENT_SPECIAL_REWARD"), this.tournamentMgr.completedGames.ToString(), Constants.TOURNAMENT_GAMES_TO_SPECIAL_REWARD.ToString());
                    this.specialRewardLabel.text = Constants.TOURNAMENT_SPECIAL_REWARD.cost.ToString();
                }
                break;
        }

    }

    void SpecialButton()
    {
        // Repeats Init's threshold check, so the reward is paid only once enough games are
        // completed.
        if (this.tournamentMgr.completedGames < Constants.TOURNAMENT_GAMES_TO_SPECIAL_REWARD)
        {
            return;
        }

        // The reward's own currency decides whether gems or gold are added.
        if (Constants.TOURNAMENT_SPECIAL_REWARD.currency == ItemCost.CURRENCY_TYPE.GEM)
        {
            Profile.AddGem(Constants.TOURNAMENT_SPECIAL_REWARD.cost, true);
        }
        else
        {
            Profile.AddGold(Constants.TOURNAMENT_SPECIAL_REWARD.cost, true);
        }
        this.globals.SendMessage("UpdateGoldUI");
        // SetCompletedGames also writes the zero to PlayerPrefs; Init then rebuilds the panel with
        // the progress view.
        this.tournamentMgr.SetCompletedGames(0);
        Init();
    }

}
