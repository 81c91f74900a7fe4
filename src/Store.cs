/*
 * Drives the in-game store screen: it switches between an item panel and a skill panel, highlights
 * the matching category tab, and scrolls the item list to a category through the StoreScroll on
 * the object named "01PanelItems". Awake and Start hide purchase tabs according to build constants
 * and IAP state, then size the tab row to the screen aspect. While enabled, and only when a
 * free-chest span is set, it listens to GameTimerManager updates and turns the "freeChest" and
 * "matchChest" timers into button states, countdown text and a light tween. The "paused"
 * PlayerPrefs flag is shared state: it hides the back button and decides whether NextButton
 * resumes the game or moves on to the skill store.
 */
using UnityEngine;
using UnityEngine.UI;
using Yoonity;
using Yoonity.Game;
using FyberPlugin;

public class Store : MonoBehaviour
{
    public GameObject itemStore;
    public GameObject skillStore;
    private StoreSkill storeSkill;
    private GameObject globalsTarget;
    public Transform buttonsGrid;
    public GameObject ButtonShop;
    public GameObject ButtonSkills;
    public GameObject ButtonPotions;
    public GameObject ButtonElements;
    public GameObject ButtonArmor;
    public GameObject ButtonWeapons;
    public GameObject ButtonPermanentEquipment;
    public GameObject ButtonCurrency;
    public GameObject ButtonGems;
    /// <summary>
    /// Tab buttons in the fixed order GetButtonsArray writes; slot 7 stays null in OI_VERSION
    /// builds, so every loop over this array skips null entries.
    /// </summary>
    private GameObject[] StoreButtons = new GameObject[8];
    public GameObject freeGoldButton;
    private enum shopState { ItemShop, SkillShop };
    public GameObject backButton;
    public GameObject fadeRight;
    public GameObject fadeLeft;
    public GameObject freeGems;
    public GameObject smsButton;
    public GameObject[] inGameHUD;
    /// <summary>
    /// Set by every Show method and read by NextButton to choose what leaving the store does.
    /// </summary>
    private shopState currentState;
    public GameObject[] notInPlayphone;
    public UIGrid itemsGrid;
    public GameObject[] iapCards;
    public GameObject skillSlam;


    /// <summary>
    /// Indices used below: 0 is the free gold or free chest title, 1 the match-chest countdown, 2
    /// the free-chest state text, 3 the free-chest title with its count.
    /// </summary>
    [SerializeField]
    [Header("Free Chest")]
    private UILabel[] labels;

    [SerializeField]
    private UIButton disabledFreeChestButton;

    [SerializeField]
    private GameObject disabledFreeChestSprite;

    [SerializeField]
    private UIButton freeChestButton;

    [SerializeField]
    private UIGrid freeButtonsGrid;

    /// <summary>
    /// Glow played while the free chest can be opened, and stopped and rewound while it cannot.
    /// </summary>
    [SerializeField]
    private TweenLight m_tweenLight;

    /// <summary>
    /// Hides tabs the build or the store state cannot use: ButtonGems is hidden in OI_VERSION
    /// builds and, like ButtonCurrency, whenever IAP is not unlocked.
    /// </summary>
    void Awake()
    {
        if (Constants.FREE_GOLDBUTTON == false)
        {
            freeGoldButton.SetActive(false);
        }


        if (Constants.OI_VERSION)
        {
            ButtonGems.SetActive(false);
        }

        if(!IAP.instance.unlocked)
        {
            ButtonGems.SetActive(false);
            ButtonCurrency.SetActive(false);
        }

        smsButton.SetActive(false);
        // Cached once here; ShowSkillStore uses it to open the skill detail panel.
        storeSkill = skillStore.GetComponent<StoreSkill>();
    }

    void Start()
    {
        // Mix builds drop four IAP cards by array index, so the order of iapCards in the scene
        // decides which offers are removed.
        if (Constants.IAP_VERSION == Constants.IAP_VERSIONS.Mix)
        {
            Destroy(iapCards[4]);
            Destroy(iapCards[5]);
            Destroy(iapCards[8]);
            Destroy(iapCards[9]);
        }


        // The array must be filled before CheckButtonScale, which scales its entries.
        GetButtonsArray();
        CheckButtonScale();

        // Target of the ResumeGame messages sent by NextButton.
        globalsTarget = GameObject.Find("_Main Camera");
        freeGems.SetActive(false);
        foreach (GameObject item in inGameHUD)
        {
        }
        // Clearing the flag here means the back button starts visible and NextButton in the item
        // shop goes on to the skill store instead of resuming.
        PlayerPrefs.SetInt("paused", 0);
        backButton.SetActive(true);

        // On a first game (key still 0) the store opens on the skill tab instead of the item tab.
        if (PlayerPrefs.GetInt(Constants.FIRST_GAME_KEY, 0) == 0){
                ShowSkillStore();
        }

        // Asks both grids to lay out their children again on their next update, now that Awake has
        // hidden some tabs.
        buttonsGrid.GetComponent<UIGrid>().repositionNow = true;
        itemsGrid.repositionNow = true;
        if (Constants.tutorialItemEquiped){
            TutorialController.instance.UnequipTutorialItems();
        }

        // A span of zero or less turns the free chest off; only a positive span shows its button.
        if (Constants.FREE_CHEST_SPAN <= 0){
            
        } else {
            freeChestButton.gameObject.SetActive(true);
        }

        // The same title slot reads free gold or free chest depending on whether the chest feature
        // is on.
        labels[0].text = Constants.FREE_CHEST_SPAN <= 0 ? Localization.Get("STR_FREE_GOLD") : Localization.Get("STR_FREE_CHEST");
        freeButtonsGrid.Reposition();

    }

    /// <summary>
    /// Subscribes only when the chest feature is on; OnDisable removes the handler under the same
    /// test, so each enable is matched by one removal.
    /// </summary>
    void OnEnable()
    {
        if (Constants.FREE_CHEST_SPAN <= 0)
        {
            
        }
        else {
            GameTimerManager.instance.GetTimer("freeChest");
            GameTimerManager.instance.GetTimer("matchChest");
            GameTimerManager.instance.onTimerUpdate += OnTimerUpdate;
        }
    }

    void OnDisable()
    {
        if (Constants.FREE_CHEST_SPAN <= 0)
        {
            
        }
        else {
            // The manager may already be gone when this object is disabled during teardown, and
            // the unsubscribe is skipped in that case.
            if (GameTimerManager.instance != null) {
                GameTimerManager.instance.DisableTimer("freeChest");
                GameTimerManager.instance.DisableTimer("matchChest");
                GameTimerManager.instance.onTimerUpdate -= OnTimerUpdate;
            }
        }
    }

    /// <summary>
    /// Called by GameTimerManager with the id of the timer that changed; other ids are ignored, and
    /// each case reads its timer afresh and does nothing if it is null.
    /// </summary>
    void OnTimerUpdate(string id)
    {
        GameTimer freeTimer, matchTimer;

        switch (id)
        {
            case "freeChest":
                freeTimer = GameTimerManager.instance.GetTimer("freeChest");
                if (freeTimer != null)
                {
                    // Without a synced server clock the chest cannot be opened, and the state
                    // label shows an offline message instead of a countdown.
                    if (DateTimeServerU.synced)
                    {
                        if (!freeChestButton.gameObject.activeSelf)
                        {
                            freeChestButton.gameObject.SetActive(true);
                        }

                        // A value of 1 or more means a chest is ready: the button is enabled, the
                        // label reads Open, and the glow starts only if it is not already running,
                        // so it does not restart on every tick.
                        if (freeTimer.value >= 1)
                        {
                            freeChestButton.isEnabled = true;
                            labels[2].text = Localization.Get("STR_OPEN");

                            if (!m_tweenLight.enabled)
                            {
                                m_tweenLight.PlayForward();
                            }
                        }
                        else
                        {
                            // Still counting down: the remaining span is printed with its
                            // ToString, and the glow is stopped and rewound so it plays from the
                            // start next time.
                            freeChestButton.isEnabled = false;
                            labels[2].text = freeTimer.remainingSpan.ToString();

                            if (m_tweenLight.enabled)
                            {
                                m_tweenLight.enabled = false;
                                m_tweenLight.ResetToBeginning();
                            }
                        }

                        // A count is shown only above 1: with a value of 3 the title becomes the
                        // localized name followed by [3], while 0 or 1 shows the name alone.
                        labels[3].text = Localization.Get("STR_FREE_CHEST") + (freeTimer.value <= 1 ? string.Empty : "[" + freeTimer.value + "]");
                    }
                    else
                    {
                        freeChestButton.isEnabled = false;
                        labels[2].text = "Offline!";
                    }
                }
                break;
            case "matchChest":
                matchTimer = GameTimerManager.instance.GetTimer("matchChest");
                if (matchTimer != null)
                {
                    if (DateTimeServerU.synced)
                    {
                        
                        // The match chest uses disabledFreeChestButton: when ready it is enabled
                        // and its cover sprite hidden; otherwise it is disabled, covered and shows
                        // the countdown.
                        if (matchTimer.value >= 1)
                        {
                            
                            disabledFreeChestButton.isEnabled = true;
                            disabledFreeChestSprite.SetActive(false);
                        }
                        else
                        {
                            disabledFreeChestButton.isEnabled = false;
                            disabledFreeChestSprite.SetActive(true);
                            labels[1].text = matchTimer.remainingSpan.ToString();
                        }
                    }
                    else
                    {
                        // Offline only changes the countdown text; the button and cover keep their
                        // last state.
                        labels[1].text = "Offline!";
                    }
                }
                break;
        }
    }


    /// <summary>
    /// On screens whose camera aspect is at most ASPECT_RATIO_3_4, the tab row is packed tighter:
    /// cells 61 wide, the grid moved to y -13, and each tab scaled to 0.6 on x and y. Other screens
    /// keep the scene layout.
    /// </summary>
    public void CheckButtonScale()
    {
        Vector4 tempVector, clipVector;
        clipVector = GameObject.Find("01PanelItems").GetComponent<UIPanel>().finalClipRegion;
        tempVector = GameObject.Find("01PanelItems").GetComponent<UIPanel>().finalClipRegion;
        clipVector.Set(tempVector.x, 0, GameObject.Find("01PanelItems").GetComponent<UIPanel>().finalClipRegion.z, GameObject.Find("01PanelItems").GetComponent<UIPanel>().finalClipRegion.w);

        float cameraAspect = GameObject.Find("_Main Camera").GetComponent<Camera>().aspect;
        float buttonScale = .6f;
        if (cameraAspect <= Constants.ASPECT_RATIO_3_4)
        {
                buttonsGrid.GetComponent<UIGrid>().cellWidth = 61;
                buttonsGrid.GetComponent<UIGrid>().Reposition();
                buttonsGrid.localPosition = new Vector2(buttonsGrid.localPosition.x, -13);
            for (int i = 0; i < StoreButtons.Length; i++)
            {
                if (StoreButtons[i] != null)
                {
                    StoreButtons[i].transform.localScale = new Vector3(buttonScale, buttonScale, 1);
                }
            }
        }
    }

    /// <summary>
    /// Switches to the skill panel with the skillSlam entry selected and its detail panel open, and
    /// pushes the side fades out of view.
    /// </summary>
    public void ShowSkillStore()
    {
        if (DebugU.enabled)
        {
            Debug.Log("ShowSkillStore");
        }

        currentState = shopState.SkillShop;
        itemStore.SetActive(false);
        skillStore.SetActive(true);
        skillStore.GetComponent<StoreSkill>().SelectSkill(skillSlam);
        SetButtonActive(ButtonSkills);
        storeSkill.ShowDetailSkillPanel();
        ActivateFade(false);
        // The back button is hidden while the game is paused, here and in each of the item Show
        // methods below.
        if (PlayerPrefs.GetInt("paused") == 1)
        {

            backButton.SetActive(false);
        }
        else
        {
            backButton.SetActive(true);
        }
    }

    /// <summary>
    /// Opens the item panel on the potions tab; the list snaps only once the tutorial key is above
    /// 8, so earlier tutorial steps leave it where it is. fromGame is passed on to SnapToSequence.
    /// </summary>
    public void ShowItemStore(bool fromGame)
    {
        if (DebugU.enabled)
        {
            Debug.Log("Show Item Store: " + fromGame);
        }

        if (TutorialController.instance != null) {
            TutorialController.instance.ShowTutorialChest();
        }

        // Fades return to their anchored place (offset 0) for the item panel.
        ActivateFade(true);

        currentState = shopState.ItemShop;
        itemStore.SetActive(true);
        skillStore.SetActive(false);
        SetButtonActive(ButtonPotions);
        if (PlayerPrefs.GetInt(Constants.TUTORIAL_KEY, 0) > 8){
            GameObject.Find("01PanelItems").GetComponent<StoreScroll>().SnapToSequence(fromGame);
        }

        if (PlayerPrefs.GetInt("paused") == 1)
        {

            backButton.SetActive(false);
        }
        else
        {
            backButton.SetActive(true);
        }
    }

    /// <summary>
    /// Each ShowItemStoreAndSnapTo method follows the same steps: show the fades, mark the item
    /// shop, swap panels, highlight its tab and snap the list to its category, with no tutorial
    /// check.
    /// </summary>
    public void ShowItemStoreAndSnapToElements()
    {
        if (DebugU.enabled)
        {
            Debug.Log("ShowItemStoreAndSnapToElements");
        }

        ActivateFade(true);
        currentState = shopState.ItemShop;
        itemStore.SetActive(true);
        skillStore.SetActive(false);
        SetButtonActive(ButtonElements);
        GameObject.Find("01PanelItems").GetComponent<StoreScroll>().SnapToElements();

        if (PlayerPrefs.GetInt("paused") == 1)
        {
            Debug.Log("paused");
            backButton.SetActive(false);
        }
        else
        {
            backButton.SetActive(true);
        }
    }

    public void ShowItemStoreAndSnapToPermanent()
    {
        if (DebugU.enabled)
        {
            Debug.Log("ShowItemStoreAndSnapToPermanent");
        }

        ActivateFade(true);
        currentState = shopState.ItemShop;
        itemStore.SetActive(true);
        skillStore.SetActive(false);
        SetButtonActive(ButtonPermanentEquipment);
        GameObject.Find("01PanelItems").GetComponent<StoreScroll>().SnapToPermanentItems();

        if (PlayerPrefs.GetInt("paused") == 1)
        {
            Debug.Log("paused");
            backButton.SetActive(false);
        }
        else
        {
            backButton.SetActive(true);
        }
    }

    public void ShowItemStoreAndSnapToWeapons()
    {
        if (DebugU.enabled)
        {
            Debug.Log("ShowItemStoreAndSnapToWeapons");
        }

        ActivateFade(true);
        currentState = shopState.ItemShop;
        itemStore.SetActive(true);
        skillStore.SetActive(false);
        SetButtonActive(ButtonWeapons);
        GameObject.Find("01PanelItems").GetComponent<StoreScroll>().SnapToWeapons();

        if (PlayerPrefs.GetInt("paused") == 1)
        {
            Debug.Log("paused");
            backButton.SetActive(false);
        }
        else
        {
            backButton.SetActive(true);
        }
    }

    public void ShowItemStoreAndSnapToArmor()
    {
        if (DebugU.enabled)
        {
            Debug.Log("ShowItemStoreAndSnapToArmor");
        }

        ActivateFade(true);
        currentState = shopState.ItemShop;
        itemStore.SetActive(true);
        skillStore.SetActive(false);
        SetButtonActive(ButtonArmor);
        GameObject.Find("01PanelItems").GetComponent<StoreScroll>().SnapToArmor();

        if (PlayerPrefs.GetInt("paused") == 1)
        {
            Debug.Log("paused");
            backButton.SetActive(false);
        }
        else
        {
            backButton.SetActive(true);
        }
    }

    public void ShowItemStoreAndSnapToPotions()
    {
        if (DebugU.enabled)
        {
            Debug.Log("ShowItemStoreAndSnapToPotions");
        }

        ActivateFade(true);
        currentState = shopState.ItemShop;
        itemStore.SetActive(true);
        skillStore.SetActive(false);
        SetButtonActive(ButtonPotions);
        GameObject.Find("01PanelItems").GetComponent<StoreScroll>().SnapToPotions();

        if (PlayerPrefs.GetInt("paused") == 1)
        {
            backButton.SetActive(false);
        }
        else
        {
            backButton.SetActive(true);
        }
    }

    public void ShowItemStoreAndSnapToGold()
    {
        if (DebugU.enabled)
        {
            Debug.Log("ShowItemStoreAndSnapToGold");
        }

        ActivateFade(true);
        currentState = shopState.ItemShop;
        itemStore.SetActive(true);
        skillStore.SetActive(false);
        SetButtonActive(ButtonCurrency);
        GameObject.Find("01PanelItems").GetComponent<StoreScroll>().SnapToGold();

        if (PlayerPrefs.GetInt("paused") == 1)
        {
            Debug.Log("paused");
            backButton.SetActive(false);
        }
        else
        {
            backButton.SetActive(true);
        }
    }

    public void ShowItemStoreAndSnapToGem()
    {
        if (DebugU.enabled)
        {
            Debug.Log("ShowItemStoreAndSnapToGem");
        }

        ActivateFade(true);
        currentState = shopState.ItemShop;
        itemStore.SetActive(true);
        skillStore.SetActive(false);
        SetButtonActive(ButtonGems);
        GameObject.Find("01PanelItems").GetComponent<StoreScroll>().SnapToGem();

        if (PlayerPrefs.GetInt("paused") == 1)
        {
            Debug.Log("paused");
            backButton.SetActive(false);
        }
        else
        {
            backButton.SetActive(true);
        }
    }

    /// <summary>
    /// Rebuilds the tab array, then enables the tab whose GameObject name matches button and
    /// disables every other one. Matching is by name, so a button absent from the array, such as
    /// gems in OI_VERSION builds, leaves all tabs disabled.
    /// </summary>
    private void SetButtonActive(GameObject button)
    {
        GetButtonsArray();
        for (int i = 0; i < StoreButtons.Length; i++)
        {
            if (StoreButtons[i] != null)
            {
                if (StoreButtons[i].name != button.name)
                {
                    StoreButtons[i].GetComponent<UIButtonState>().SetEnable(false);
                }
                else
                {
                    StoreButtons[i].GetComponent<UIButtonState>().SetEnable(true);
                }
            }
        }
    }

    /// <summary>
    /// Leaving the item shop resumes a paused game or else opens the skill shop; leaving the skill
    /// shop plays the inventory events, resumes and marks the level as started. Both resume paths
    /// clear the paused flag after sending ResumeGame to the camera object.
    /// </summary>
    private void NextButton()
    {
        switch (currentState)
        {
            case shopState.ItemShop:
                if (PlayerPrefs.GetInt("paused") == 1)
                {
                    globalsTarget.SendMessage("ResumeGame");
                    PlayerPrefs.SetInt("paused", 0);
                }
                else
                {
                    ShowSkillStore();
                }
                break;
            case shopState.SkillShop:
                Profile.PlayEventsInventory(true);                

                globalsTarget.SendMessage("ResumeGame");
                Profile.levelHasStarted = true;
                PlayerPrefs.SetInt("paused", 0);
                break;
        }
    }

    /// <summary>
    /// Writes the fixed slots on every call; in OI_VERSION builds slot 7 is not written and keeps
    /// whatever it held.
    /// </summary>
    private void GetButtonsArray()
    {
        StoreButtons[0] = ButtonPotions;
        StoreButtons[1] = ButtonElements;
        StoreButtons[2] = ButtonWeapons;
        StoreButtons[3] = ButtonArmor;
        StoreButtons[4] = ButtonPermanentEquipment;
        StoreButtons[5] = ButtonCurrency;
        StoreButtons[6] = ButtonSkills;
        if (!Constants.OI_VERSION)
        {
            StoreButtons[7] = ButtonGems;
        }
    }

    /// <summary>
    /// A UIAnchor relativeOffset is a fraction of its container, so y 10 moves both fades ten
    /// container heights away, out of view, and 0 puts them back on their anchor.
    /// </summary>
    private void ActivateFade(bool activated)
    {
        if (activated)
        {
            fadeRight.GetComponent<UIAnchor>().relativeOffset.y = 0f;
            fadeLeft.GetComponent<UIAnchor>().relativeOffset.y = 0f;
        }
        else
        {
            fadeRight.GetComponent<UIAnchor>().relativeOffset.y = 10f;
            fadeLeft.GetComponent<UIAnchor>().relativeOffset.y = 10f;
        }


    }

    void NextpeerDashboard()
    {

    }

    public void SMSButon()
    {
    }

    /// <summary>
    /// Opens the free chest window only while the feature is on and the freeChest timer value is
    /// above 0.
    /// </summary>
    public void FreeChest()
    {
        if (Constants.FREE_CHEST_SPAN > 0 && GameTimerManager.instance.GetTimer("freeChest").value > 0)
        {
            FreeChestUI.instance.Display(true);
        }
    }
}
