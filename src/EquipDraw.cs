/*
 * Runs the tournament item draw: it picks one weapon, armor, consumable and skill from the
 * inspector arrays, saves the picked indices in PlayerPrefs and shows them on four item cards.
 * Init restores a locked draw from PlayerPrefs, so a reloaded store shows the same picks.
 * DrawButton starts the DrawItems coroutine, which makes the first draw free and charges the
 * redraw cost for later ones. Buying any upgrade through UpgradeItem then blocks further draws.
 * EquipDrawnItems hands the picks and upgrade flags to the player, the item slots and the skill
 * controller. The slot order 0 weapon, 1 armor, 2 consumable, 3 skill is shared by drawResults,
 * upgrades, itemCards and the saved keys.
 */
using System;
using UnityEngine;
using System.Collections;

public class EquipDraw : MonoBehaviour {
	
	private GameObject playerTarget;
	public TournamentStore tournamentStore;
	private GameObject globals;
    private ItemSlots itemSlots;

	public GameObject[] weapons;
	public GameObject[] armors;
	public GameObject[] consumables;
	public GameObject[] skills;
    /// <summary>
    /// Set for the whole of a DrawItems run, so a second press cannot start another coroutine
    /// during the fade.
    /// </summary>
    private bool isDrawing;

    public bool hasDrawn = false;

    private StoreItem drawnWeapon = null;
    private StoreItem drawnArmor = null;
    private StoreItem drawnConsumable = null;
    private StoreItem drawnSkill = null;

    /// <summary>
    /// Picked array indices in slot order; DrawItems saves each one under the base key plus its
    /// slot number.
    /// </summary>
    private int[] drawResults = new int[4] { 0, 0, 0, 0 };
    /// <summary>
    /// Upgrade flag per slot, kept only in memory: the saved draw keys hold the indices alone, and
    /// PrepareDraw clears these flags.
    /// </summary>
    public bool[] upgrades = new bool[4] {false, false, false, false};
    /// <summary>
    /// True after any paid upgrade; DrawButton then refuses to redraw, and UpdateDrawButton shows
    /// the disabled state.
    /// </summary>
    private bool hasUpgraded = false;

    public TournamentItemCard[] itemCards;
    [HideInInspector] public UIButtonState drawButton;
    public TweenScale drawButtonTween;
    [HideInInspector] public UISprite drawButtonBackground;
    [HideInInspector] public UILabel drawButtonLabel;
    [HideInInspector] public UILabel drawButtonLabelAgain;
    [HideInInspector] public UILabel drawButtonCost;
    [HideInInspector] public UISprite drawButtonCurrency;

    public TweenColor fade;

    private int randomMultiplier = 1000;

	private void Awake () {
        playerTarget = GameObject.FindWithTag ("Player");
        globals = GameObject.FindWithTag("MainCamera");
		itemSlots = GameObject.Find ("ItemSlots").GetComponent<ItemSlots> ();
        // Keeps the fade tween from running until DrawItems or Init plays it.
        fade.enabled = false;
	}

	private void Start () {
		
	}

    public void PrepareDraw()
    {
        // Clears the previous draw so the cards show their empty state; Init afterwards refills
        // them only if a draw is still locked.
        hasDrawn = false;
        drawResults = new int[4] { 0, 0, 0, 0 };
        hasUpgraded = false;
        upgrades = new bool[4] { false, false, false, false };
        drawnWeapon = null;
        drawnArmor = null;
        drawnConsumable = null;
        drawnSkill = null;
        // Restarts the button pulse that UpdateDrawButton stops once an upgrade is bought.
        drawButtonTween.enabled = true;
    }

    public void Init()
    {
        // A value of 1 means a draw was made and has not been released yet;
        // TournamentManager.TournamentEnd writes 0.
        if (PlayerPrefs.GetInt(Constants.TOURNAMENT_DRAW_LOCKED_KEY, 0) == 1)
        {
            int[] drawnItems = new int[4];
            for (int i = 0; i < 4; i++)
            {
                drawnItems[i] = PlayerPrefs.GetInt(Constants.TOURNAMENT_DRAWN_ITEM_BASE_KEY + i);
            }
            // Rebuilds the StoreItem references from the saved indices; hasDrawn then makes the
            // next draw a paid redraw.
            SetDrawnItems(drawnItems);
            hasDrawn = true;
            tournamentStore.ActivatePlayButton();
        }
        
		UpdateDrawButton ();
		UpdateItemCards ();

        fade.Play(false);

        // Cards are indexed together with upgrades, so each card must sit at its slot position.
        for (int c = 0; c < itemCards.Length; c++)
        {
            itemCards[c].UpdateUpgradeButton(upgrades[c]);
        }

    }

	private void DrawButton () {
        // Once any upgrade is bought, redrawing is refused, so paid upgrades are never thrown away
        // by a new draw.
        if (hasUpgraded || this.isDrawing)
        {
            return;
        }

        StartCoroutine(DrawItems());
	}

    public IEnumerator DrawItems()
    {
        this.isDrawing = true;
        // Fades in, waits for the tween's duration, then fades back, so the cards change while the
        // screen is covered.
        fade.Play(true);
        yield return new WaitForSeconds(this.fade.duration);

        fade.Play(false);
        // The first draw is free; every later one runs only if Profile.Charge returns true for the
        // redraw cost. Otherwise the picks stay and only the UI refreshes.
        if (!this.hasDrawn
            || (this.hasDrawn && Profile.Charge(Constants.TOURNAMENT_REDRAW_COST)))
        {
            drawResults = RandomizeDrawNumbers();
            // The lock is written after RandomizeDrawNumbers, so that method still sees the
            // unlocked state on a first draw and reseeds.
            PlayerPrefs.SetInt(Constants.TOURNAMENT_DRAW_LOCKED_KEY, 1);
            for (int i = 0; i < 4; i++)
            {
                PlayerPrefs.SetInt(Constants.TOURNAMENT_DRAWN_ITEM_BASE_KEY + i, drawResults[i]);
            }
            SetDrawnItems(drawResults);
            this.hasDrawn = true;
            tournamentStore.ActivatePlayButton();
            globals.SendMessage("UpdateGoldUI");
        }
        UpdateDrawButton();
        UpdateItemCards();
        this.isDrawing = false;
    }

    private void SetDrawnItems(int[] itemIndexes)
    {
        // Weapon and armor cards both keep their StoreItem under the card_item_armor path,
        // consumables under card_item_potion, and skills on the object itself. An index past an
        // array's end throws IndexOutOfRangeException.
        this.drawnWeapon = weapons[itemIndexes[0]].transform.FindChild("card_item_armor/Button_buy").GetComponent<StoreItem>();
        this.drawnArmor = armors[itemIndexes[1]].transform.FindChild("card_item_armor/Button_buy").GetComponent<StoreItem>();
        this.drawnConsumable = consumables[itemIndexes[2]].transform.FindChild("card_item_potion/Button_buy").GetComponent<StoreItem>();
        this.drawnSkill = skills[itemIndexes[3]].GetComponent<StoreItem>();
    }

    private void UpgradeWeaponButton()
    {
        UpgradeItem(0);
    }

    private void UpgradeArmorButton()
    {
        UpgradeItem(1);
    }

    private void UpgradeConsumableButton()
    {
        UpgradeItem(2);
    }

    private void UpgradeSkillButton()
    {
        UpgradeItem(3);
    }

    private void UpgradeItem(int itemIndex)
    {
        // Out-of-range slots and already-upgraded slots are ignored, so a slot is charged at most
        // once.
        if ((itemIndex < 0) || (itemIndex > 3))
        {
            return;
        }

        if (this.upgrades[itemIndex])
        {
            return;
        }

        if (Profile.Charge(Constants.TOURNAMENT_UPGRADE_COST))
        {
            this.upgrades[itemIndex] = true;
            // Any single upgrade blocks redrawing for the rest of this draw.
            hasUpgraded = true;
            UpdateDrawButton();
            UpdateItemCards();
            this.itemCards[itemIndex].UpdateUpgradeButton(true);
            globals.SendMessage("UpdateGoldUI");
        }
    }

    public void EquipDrawnItems()
    {
        EquipTournamentItems(drawnWeapon, drawnArmor, drawnConsumable, drawnSkill, upgrades);
    }

    private int[] RandomizeDrawNumbers()
    {
        if ((Constants.gameMode == Constants.GAME_MODE.TOURNAMENT)
            || (Constants.gameMode == Constants.GAME_MODE.TOURNAMENT_FREEPLAY))
        {
            // Reseeds only while no draw is locked, that is, for a tournament's first draw;
            // redraws continue the same random sequence. Example: UTC day 12 at hour 9 seeds 21,
            // so with the same array sizes every first draw in that hour yields the same picks.
            if (PlayerPrefs.GetInt(Constants.TOURNAMENT_DRAW_LOCKED_KEY, 0) != 1)
            {
                int seed = DateTime.UtcNow.Day + DateTime.UtcNow.Hour;
                UnityEngine.Random.InitState(seed);
            }
        }

        // Range with ints excludes its upper bound, so the index stays under Length; an empty
        // array gives a negative bound.
        int weaponIndex = UnityEngine.Random.Range(0, (weapons.Length * randomMultiplier) - 1) / randomMultiplier;
        // Example: 3 armors give Range(0, 2999), so values 0 to 2998, and dividing by 1000 yields
        // 0, 1 or 2, each about equally often.
        int armorIndex = UnityEngine.Random.Range(0, (armors.Length * randomMultiplier) - 1) / randomMultiplier;
		// Skill is drawn before consumable, so reordering these calls changes which items a given
		// seed picks.
		int skillIndex = UnityEngine.Random.Range(0, (skills.Length * randomMultiplier) - 1) / randomMultiplier;
		int consumableIndex = UnityEngine.Random.Range(0, (consumables.Length * randomMultiplier) - 1) / randomMultiplier;

		// Returned in slot order, not in draw order.
		return new int[4] {weaponIndex, armorIndex, consumableIndex, skillIndex};
	}

    private void EquipTournamentItems(StoreItem weapon, StoreItem armor, StoreItem consumable, StoreItem skill, bool[] upgrades)
    {
        Debug.Log("(EquipTournamentItems)1");
        ItemInfo newWeapon = new ItemInfo();
        newWeapon.itemIndex = weapon.itemIndex;

        // Stat mods are removed before the item change and reapplied after it, at level 1 when the
        // slot is upgraded and at 0 otherwise.
        playerTarget.SendMessage("DeactivateWeaponStatMods", 0, SendMessageOptions.DontRequireReceiver);
        // RequireReceiver makes Unity log an error if nothing on the player handles the change.
        playerTarget.SendMessage("ChangeWeapon", newWeapon, SendMessageOptions.RequireReceiver);
        playerTarget.SendMessage("ActivateWeaponStatMods", (!upgrades[0] ? 0 : 1), SendMessageOptions.DontRequireReceiver);
        playerTarget.SendMessage("DeactivateArmorStatMods", 0, SendMessageOptions.DontRequireReceiver);
        playerTarget.SendMessage("ChangeArmor", armor.itemIndex, SendMessageOptions.RequireReceiver);
        playerTarget.SendMessage("ActivateArmorStatMods", !upgrades[1] ? 0 : 1, SendMessageOptions.DontRequireReceiver);

        // An upgraded consumable gives 3 uses instead of 1, matching the quantity its card shows,
        // and it goes into consumable slot 0.
        consumable.consumableCurrentQt = !upgrades[2] ? 1 : 3;
        itemSlots.EquipConsumable(consumable, 0);

        // The skill is set to level 2 when upgraded, otherwise level 1, and is placed in skill
        // slot 3. Calling this before any draw throws, because the picks are still null.
        Skill equippedSkill = skill.itemObject.GetComponent<Skill>();
        equippedSkill.SetSkillLevel(!upgrades[3] ? 1 : 2);
        playerTarget.GetComponent<SkillController>().EquipSkill(3, equippedSkill);
    }

    private void UpdateItemCards()
    {
        itemCards[0].UpdateCard(this.drawnWeapon, this.upgrades[0]);
		itemCards[1].UpdateCard(this.drawnArmor, this.upgrades[1]);
		itemCards[2].UpdateCard(this.drawnConsumable, this.upgrades[2]);
		itemCards[3].UpdateCard(this.drawnSkill, this.upgrades[3]);
	}

	private void UpdateDrawButton () {
		// The button has three states. Before the first draw it is free, with the label at y 10.
		// After an upgrade it is disabled. Otherwise it is a paid redraw, with the label raised to
		// y 25 above the cost.
		if (!hasDrawn) {
            drawButton.SetEnable(true);
            drawButton.GetComponent<UIButton>().isEnabled = true;
            drawButtonCost.alpha = 0;
            drawButtonCurrency.alpha = 0;
            drawButtonLabel.transform.localPosition = new Vector3(drawButtonLabel.transform.localPosition.x, 10, drawButtonLabel.transform.localPosition.z);
            drawButtonLabel.text = Localization.Get("STR_DRAW");
		}
		else if (hasUpgraded) {

            drawButton.SetEnable(false);
            drawButton.GetComponent<UIButton>().isEnabled = false;
            drawButtonCost.alpha = 0;
            drawButtonCurrency.alpha = 0;
            drawButtonLabel.transform.localPosition = new Vector3(drawButtonLabel.transform.localPosition.x, 10, drawButtonLabel.transform.localPosition.z);
            drawButtonLabel.text = Localization.Get("STR_DRAW_DISABLED");

            // Stops the pulse tween and resets its scale, so the disabled button is not left
            // mid-animation.
            drawButtonTween.transform.localScale = Vector3.one;
            drawButtonTween.enabled = false;
		}
		else {
            if (drawButton != null)
            {
                drawButton.SetEnable(true);
            }

            drawButtonCost.text = Constants.TOURNAMENT_REDRAW_COST.cost.ToString();
            drawButton.GetComponent<UIButton>().isEnabled = true;
            drawButtonCost.alpha = 1;
            // Any currency other than gems shows the coin icon.
            drawButtonCurrency.spriteName = Constants.TOURNAMENT_REDRAW_COST.currency != ItemCost.CURRENCY_TYPE.GEM ? "icon_coin" : "icon_gem";
            drawButtonCurrency.alpha = 1;
            drawButtonLabel.transform.localPosition = new Vector3(drawButtonLabel.transform.localPosition.x, 25, drawButtonLabel.transform.localPosition.z);
            drawButtonLabel.text = Localization.Get("STR_DRAW_AGAIN");
        }
	}

}
