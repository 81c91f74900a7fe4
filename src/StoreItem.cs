/*
 * Runs one store card in the shop: it keeps the item's state, level, slot and quantity in
 * PlayerPrefs under keys built from itemID, and keeps the card's button, stars, stat labels and
 * locked overlay in step with them. Start finds scene references and does setup by item type. It
 * then calls Init, which reloads the saved state, rechecks Locked and Available against the
 * player's total stars, re-equips anything saved as Equipped, redraws the card and registers it in
 * a static lookup read by GetItem. BuyItem is the click entry point: depending on type and state
 * it charges and grants, equips, opens slot selection or the forge, or upgrades. The static
 * currentWeaponEquipped and currentArmorEquipped fields let only one weapon and one armor be
 * equipped at a time, and level changes here go through SetItemLevel, which saves the level and
 * redraws the card.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreItem : MonoBehaviour
{
	/// <summary>
	/// Saved as its member name under itemID and parsed back in Init, so renaming a member orphans
	/// saved values. Member order matters too: Init's defaults "0" and "1" parse as the numeric
	/// values of Available and Owned.
	/// </summary>
	public enum State
	{
		Available,
		Owned,
		Equipped,
		Locked
	}

	/// <summary>
	/// The (int) value of this type is passed to PlayEvents.IncrementItemEvent, so reordering
	/// members changes the numbers reported.
	/// </summary>
	public enum ItemType
	{
		Weapon,
		Skill,
		Armor,
		Accessory,
		Consumable,
		Gold,
		Gem,
		ForgeStone
	}

	/// <summary>
	/// Weapons and armor read ItemBuffs from this object and activate it when equipped; skills read
	/// their Skill component from it; UpdatePrice ignores prices while it is null.
	/// </summary>
	public GameObject itemObject;

	/// <summary>
	/// Prefix of every PlayerPrefs key this card uses and its key in the static lookup; skill cards
	/// overwrite it in Start with the Skill's skillID.
	/// </summary>
	public string itemID;

	public ItemType type;

	/// <summary>
	/// Weapons and armor send this index to the player on equip and report it in analytics; weapon
	/// index 0 is forced to Owned in Start.
	/// </summary>
	public int itemIndex;

	public State currentState;

	/// <summary>
	/// Upgrades bought so far, from 0 up to Constants.MAX_ITEM_LEVEL; it indexes buff Amount arrays
	/// and upgradeCost and sets how many stars are lit.
	/// </summary>
	public int itemLevel;

	/// <summary>
	/// Price charged by BuyItem; for gold and gem packs a cost below 1 means a store-priced pack,
	/// which hides the coin icon and leaves the button label for a price string.
	/// </summary>
	public ItemCost itemCost;

	/// <summary>
	/// Charged instead of upgradeCost when useForgeUpgrade is set; its successChance (0 to 100)
	/// decides whether a paid upgrade raises the level.
	/// </summary>
	[HideInInspector]
	public ItemForgeCost itemForgeCost;

	/// <summary>
	/// Weapons and armor are Locked while the saved totalStars is below this; skills show this
	/// number as it is on their overlay.
	/// </summary>
	public int starsToUnlock;

	public ItemUpgrade.UpgradeType[] statsToShow;

	public UISprite itemImageTarget;

	public UILabel itemNameTarget;

	public UILabel itemDescTarget;

	[HideInInspector]
	public GameObject playerTarget;

	[HideInInspector]
	public GameObject globalsTarget;

	public GameObject coinSprite;

	public GameObject panelLocked;

	[HideInInspector]
	public UILabel lockedOverlayLabel;

	public GameObject buttonLocked;

	public GameObject buttonUnlocked;

	public GameObject buttonOwned;

	public GameObject buttonEquipped;

	/// <summary>
	/// Set once UpdatePrice writes a store price, so that Start does not replace it with the
	/// generic buy text.
	/// </summary>
	private bool priceSet;

	/// <summary>
	/// Indexed by the current level for non-forge upgrades, so entry 0 pays for level 0 to 1.
	/// </summary>
	public ItemCost[] upgradeCost = new ItemCost[Constants.MAX_ITEM_LEVEL];

	/// <summary>
	/// Skill cards always clear this in Start, so they upgrade with upgradeCost and never open the
	/// forge.
	/// </summary>
	public bool useForgeUpgrade = true;

	public ItemForgeCostEditor[] forgeUpgradeCost = new ItemForgeCostEditor[Constants.MAX_ITEM_LEVEL];

	private Skill skill;

	private SkillController playerSkillCtrl;

	[HideInInspector]
	public GameObject panelSkills;

	[HideInInspector]
	public StoreSkill storeSkill;

	private ItemUpgrade itemUpgrade;

	[HideInInspector]
	public GameObject buttonBuySkill;

	[HideInInspector]
	public GameObject buttonUpgradeSkill;

	/// <summary>
	/// Filled in Start by one FindUpgradableStats overload; this class only appends to it.
	/// </summary>
	[HideInInspector]
	public List<ItemUpgrade.UpgradeType> statsToUpgrade = new List<ItemUpgrade.UpgradeType>();

	[HideInInspector]
	public UISprite selectedGlowSprite;

	[HideInInspector]
	public UISprite equippedGlowSprite;

	private ItemSlots itemSlots;

	/// <summary>
	/// Local copy of the count saved under itemQtKey; UpdateQtLabels and BuyItem reload it from
	/// PlayerPrefs before use.
	/// </summary>
	public int consumableCurrentQt;

	public int consumableQtMax;

	public bool consumableWholeLevel;

	public float consumableDuration;

	public StatModifier consumableModifier;

	public StatModifierByLevel accessoryModifier;

	public UILabel consumableQtLabel;

	public GameObject consumableEffect;

	public float consumableEffectOffsetY;

	public AudioClip consumableAudioEffect;

	public bool consumableIsPotion;

	public ItemForgeCost.UPGRADE_MATERIAL forgeStoneType;

	public int forgeStoneAmount;

	public int goldAmount;

	public int gemAmount;

	public string productID;

	public int itemIAPIndex;

	private Flurry analytics;

	/// <summary>
	/// Sprite names that BuyButtonUnlocked puts on buttonLocked for gear and consumable cards, one
	/// per store state.
	/// </summary>
	private string m_lockedSprite = "button_disabled";

	private string m_unlockedSprite = "button_green_2";

	private string m_ownedSprite = "button_blue_store";

	private string m_equipedSprite = "button_green_2";

	[HideInInspector]
	public UISprite[] lockedOverlaySprites = new UISprite[0];

	[HideInInspector]
	public GameObject parentCard;

	private StatModifierByLevel[] buffs;

	/// <summary>
	/// Four fixed spots for stat icons and four for their labels; UpdateCardInfo puts the item's
	/// buff i in spot i, so the layout has room for four buffs.
	/// </summary>
	private Vector3 iconPosition01 = new Vector3(-80f, -42f, 0f);

	private Vector3 iconPosition02 = new Vector3(7f, -42f, 0f);

	private Vector3 iconPosition03 = new Vector3(-80f, -67f, 0f);

	private Vector3 iconPosition04 = new Vector3(7f, -67f, 0f);

	private Vector3 labelPosition01 = new Vector3(-37f, -39f, 0f);

	private Vector3 labelPosition02 = new Vector3(53f, -39f, 0f);

	private Vector3 labelPosition03 = new Vector3(-37f, -64f, 0f);

	private Vector3 labelPosition04 = new Vector3(53f, -64f, 0f);

	private Vector3[] iconPositions = new Vector3[4];

	private Vector3[] labelPositions = new Vector3[4];

	private GameObject[] labels = new GameObject[4];

	private Vector3 iconSize;

	private float statArmor;

	private int statHP;

	private int statMana;

	private int statAttack;

	private int statSkillPower;

	public GameObject iconArmor;

	public GameObject iconHp;

	public GameObject iconDamage;

	public GameObject iconMana;

	public GameObject iconSkills;

	public GameObject label01;

	public GameObject label02;

	public GameObject label03;

	public GameObject label04;

	/// <summary>
	/// Replaced in Start with the sprites under starGridGO; entry i is the star for level i + 1.
	/// </summary>
	[HideInInspector]
	public UISprite[] starGrid = new UISprite[Constants.MAX_ITEM_LEVEL];

	/// <summary>
	/// Pixels a stat label moves left, by modifier type, from wherever it sits when SetLabelText
	/// runs.
	/// </summary>
	private int OFFSET_LABEL_ADDITIVE = 20;

	private int OFFSET_LABEL_PERSECOND = 10;

	private int OFFSET_LABEL_MAX = 5;

	/// <summary>
	/// Shared by all cards, so equipping a weapon can unequip the one equipped before; armor works
	/// the same through currentArmorEquipped.
	/// </summary>
	public static StoreItem currentWeaponEquipped;

	public static StoreItem currentArmorEquipped;

	public UILabel buttonLabel;

	public GameObject starGridGO;

	public GameObject starsGrid;

	/// <summary>
	/// Lookup for GetItem, filled in Init for every type except gold, gem and skill; when two cards
	/// share an ID, the first to run Init is kept.
	/// </summary>
	private static Dictionary<string, StoreItem> m_itemsDict = new Dictionary<string, StoreItem>();

	/// <summary>
	/// Derived keys: an item with ID "X" keeps its level under "X_LEVEL", its slot under "X_SLOT"
	/// and its consumable count under "X_QT", beside its state saved under "X".
	/// </summary>
	public string itemLevelKey
	{
		get
		{
			return itemID + "_LEVEL";
		}
	}

	public string itemSlotKey
	{
		get
		{
			return itemID + "_SLOT";
		}
	}

	public string itemQtKey
	{
		get
		{
			return itemID + "_QT";
		}
	}

	/// <summary>
	/// Gold and gem packs with no fixed cost ask for their store price here, before Start sets the
	/// buy text.
	/// </summary>
	private void Awake()
	{
		if (type == ItemType.Gem || type == ItemType.Gold)
		{
			CheckPrice();
		}
		// Empties the shared lookup; for objects present at scene load Unity runs every Awake
		// before any Start, so Init fills it again afterwards.
		m_itemsDict.Clear();
	}

	private void Start()
	{
		// Found by tag and by name, so these objects must exist when the card starts.
		playerTarget = GameObject.FindWithTag("Player");
		globalsTarget = GameObject.Find("_Main Camera");
		SetupNewSpriteMethod();
		if (type == ItemType.Armor)
		{
			FindUpgradableStats(itemObject.GetComponent<ItemBuffs>());
			starGrid = starGridGO.GetComponentsInChildren<UISprite>();
		}
		else if (type == ItemType.Weapon)
		{
			FindUpgradableStats(itemObject.GetComponent<ItemBuffs>());
			starGrid = starGridGO.GetComponentsInChildren<UISprite>();
			// Weapon 0 is given as Owned and is equipped when no weapon is current; Init later
			// overwrites currentState from PlayerPrefs, so only the saved Equipped state from that
			// call lasts.
			if (itemIndex == 0)
			{
				// If the tutorial flag says items are equipped, the tutorial controller unequips
				// them first.
				if (Constants.tutorialItemEquiped)
				{
					TutorialController.instance.UnequipTutorialItems();
				}
				currentState = State.Owned;
				if (currentWeaponEquipped == null)
				{
					EquipItem();
				}
			}
		}
		else if (type == ItemType.Skill)
		{
			// Skill cards share one details panel, so the buy button, its label and the four state
			// backgrounds are found there by path, not on the card.
			playerSkillCtrl = playerTarget.GetComponent<SkillController>();
			panelSkills = GameObject.Find("01PanelSkills");
			storeSkill = panelSkills.GetComponent<StoreSkill>();
			buttonBuySkill = storeSkill.buyButton;
			buttonLabel = buttonBuySkill.GetComponentInChildren<UILabel>();
			if (coinSprite == null)
			{
				coinSprite = GameObject.Find("_skill_details/Button_buy_skill/sprite_coin");
			}
			buttonEquipped = GameObject.Find("_skill_details/Button_buy_skill/Background_equipped");
			buttonLocked = GameObject.Find("_skill_details/Button_buy_skill/Background_locked");
			buttonOwned = GameObject.Find("_skill_details/Button_buy_skill/Background_owned");
			buttonUnlocked = GameObject.Find("_skill_details/Button_buy_skill/Background_unlocked");
			starGrid = starGridGO.GetComponentsInChildren<UISprite>();
			useForgeUpgrade = false;
			if (itemObject == null)
			{
				Debug.LogError("(StoreItem:Start:ifSkill) A Skill GameObject is needed in 'Item Object'", transform);
			}
			else
			{
				skill = itemObject.GetComponent<Skill>();
				// The Skill's ID becomes this card's ID, and with it every PlayerPrefs key and the
				// icon sprite name.
				itemID = skill.skillID;
				itemImageTarget.spriteName = itemID;
				itemUpgrade = panelSkills.GetComponent<ItemUpgrade>();
				FindUpgradableStats(skill);
			}
		}
		else if (type == ItemType.Gold)
		{
			// Only the Android regular build takes its product ID from the IAP list; other builds
			// keep the serialized productID. gemAmount is zeroed so BuyIAPItem hands the IAP layer
			// only a gold amount, which comes from the constants table at itemIAPIndex.
			if (Constants.IAP_VERSION == Constants.IAP_VERSIONS.ANDROID_REGULAR)
			{
				productID = IAP.instance.productsGoldRegular[itemIAPIndex];
			}
			if (itemCost.cost < 1)
			{
				coinSprite.SetActive(false);
			}
			gemAmount = 0;
			if (!priceSet)
			{
				buttonLabel.text = Localization.Get("STR_IAP_BUY");
			}
			goldAmount = Constants.IAP_GOLD_PACK_VALUE[itemIAPIndex];
		}
		else if (type == ItemType.Gem)
		{
			// Same as the gold branch, with the pack counts swapped: goldAmount is zeroed and
			// gemAmount comes from the gem table.
			if (Constants.IAP_VERSION == Constants.IAP_VERSIONS.ANDROID_REGULAR)
			{
				productID = IAP.instance.productsGemRegular[itemIAPIndex];
			}
			if (itemCost.cost < 1)
			{
				coinSprite.SetActive(false);
			}
			goldAmount = 0;
			if (!priceSet)
			{
				buttonLabel.text = Localization.Get("STR_IAP_BUY");
			}
			gemAmount = Constants.IAP_GEM_PACK_VALUE[itemIAPIndex];
		}
		else if (type == ItemType.Consumable)
		{
			// Consumables start as Owned and accessories get no default here; Init then replaces
			// both from PlayerPrefs.
			itemSlots = GameObject.Find("ItemSlots").GetComponent<ItemSlots>();
			currentState = State.Owned;
			itemImageTarget.spriteName = IconDictionary.consumableID_IconsDct[itemID];
		}
		else if (type == ItemType.Accessory)
		{
			itemSlots = GameObject.Find("ItemSlots").GetComponent<ItemSlots>();
			itemImageTarget.spriteName = IconDictionary.consumableID_IconsDct[itemID];
			FindUpgradableStats();
			starGrid = starGridGO.GetComponentsInChildren<UISprite>();
		}
		if (GameObject.Find("Analytics") != null)
		{
			analytics = GameObject.Find("Analytics").GetComponent<Flurry>();
		}
		// Weapons and armor saved as Equipped are equipped again, which also makes them the shared
		// current weapon or armor.
		if ((type == ItemType.Armor || type == ItemType.Weapon) && PlayerPrefs.GetString(itemID) == State.Equipped.ToString())
		{
			EquipItem();
		}
		// Init relies on the setup above: itemSlots, the skill references and starGrid must
		// already be set.
		Init();
	}

	/// <summary>
	/// Only packs with no fixed cost (0 or below) ask the IAP layer for a price string.
	/// </summary>
	private void CheckPrice()
	{
		if (itemCost.cost > 0)
		{
			return;
		}
		UpdatePrice(productID, IAP.GetPrice(productID), 0);
	}

	/// <summary>
	/// Ignores prices for other product IDs and empty price strings; a non-empty price becomes the
	/// button text and sets priceSet.
	/// </summary>
	private void UpdatePrice(string productId, string price, int amount)
	{
		if (productId != productID || itemObject == null)
		{
			return;
		}
		if (buttonLabel != null && !string.IsNullOrEmpty(price))
		{
			buttonLabel.text = price;
			priceSet = true;
		}
	}

	private void Init()
	{
		// With nothing saved, non-consumables parse "0" and consumables "1", which give Available
		// and Owned; saved values are names written by State.ToString().
		currentState = (State)System.Enum.Parse(typeof(State), PlayerPrefs.GetString(itemID, (type != ItemType.Consumable) ? "0" : "1"));
		// The star gate is checked on every start: with starsToUnlock 30 and 25 totalStars an
		// Available item becomes Locked, and at 30 stars a Locked one becomes Available again.
		// Owned and Equipped items are never locked again.
		if (type == ItemType.Weapon || type == ItemType.Armor)
		{
			if (currentState == State.Available && PlayerPrefs.GetInt("totalStars") < starsToUnlock)
			{
				currentState = State.Locked;
				PlayerPrefs.SetString(itemID, State.Locked.ToString());
			}
			else if (currentState == State.Locked && PlayerPrefs.GetInt("totalStars") >= starsToUnlock)
			{
				currentState = State.Available;
				PlayerPrefs.SetString(itemID, State.Available.ToString());
			}
			PlayerPrefs.Save();
		}
		// The level is loaded before the switch, so an item re-equipped below turns on its stat
		// mods at the saved level.
		SetItemLevel(PlayerPrefs.GetInt(itemLevelKey));
		switch (currentState)
		{
		case State.Equipped:
			// Skills saved as Equipped are not equipped again here.
			if (type == ItemType.Skill)
			{
				break;
			}
			if (type == ItemType.Consumable || type == ItemType.Accessory)
			{
				// Consumables and accessories need their saved slot; -1 means no slot was stored,
				// and the item is then left out of the slots.
				int slot = PlayerPrefs.GetInt(itemSlotKey, -1);
				if (slot == -1)
				{
					Debug.LogError("(StoreItem) Error: Slot not found for a consumable item(" + slot + ")", this);
				}
				else
				{
					if (type == ItemType.Consumable)
					{
						// The saved count is loaded before the card is handed to EquipConsumable.
						consumableCurrentQt = PlayerPrefs.GetInt(itemQtKey, 0);
					}
					itemSlots.EquipConsumable(this, slot);
				}
			}
			else
			{
				EquipItem();
			}
			break;
		case State.Locked:
			UpdateLockedOverlay();
			break;
		}
		UpdateCardInfo();
		UpdateBuyButton();
		DrawItemLevelStars();
		UpdateQtLabels();
		if (type == ItemType.Skill)
		{
			CheckSkillScale();
		}
		// Gold, gem and skill cards are left out of the lookup, so GetItem returns null for them.
		if (type != ItemType.Gem && type != ItemType.Gold && type != ItemType.Skill && !m_itemsDict.ContainsKey(itemID))
		{
			m_itemsDict.Add(itemID, this);
		}
	}

	/// <summary>
	/// When the camera aspect is at or below Constants.ASPECT_RATIO_3_4, the skill card shrinks to
	/// 55%, the parent grid's cells narrow to 120 and the grid's parent moves 2.5 right. The move
	/// adds to the current x, so each call shifts it again.
	/// </summary>
	public void CheckSkillScale()
	{
		float aspect = globalsTarget.transform.GetComponent<Camera>().aspect;
		float gridOffsetX = 2.5f;
		if (aspect <= Constants.ASPECT_RATIO_3_4)
		{
			transform.localScale = new Vector3(0.55f, 0.55f, 1f);
			transform.parent.GetComponent<UIGrid>().cellWidth = 120f;
			transform.parent.GetComponent<UIGrid>().repositionNow = true;
			transform.parent.parent.localPosition = new Vector3(transform.parent.parent.localPosition.x + gridOffsetX, transform.parent.parent.localPosition.y, transform.parent.parent.localPosition.z);
		}
	}

	/// <summary>
	/// The tutorial flag lets weapon, armor and skill equips skip the need to be Owned or Equipped.
	/// </summary>
	public void EquipItemTutorial(int slot = -1)
	{
		EquipItem(slot, true);
	}

	public void EquipItem()
	{
		EquipItem(-1, false);
	}

	/// <summary>
	/// slot is used by skills, consumables and accessories; weapons and armor ignore it. After the
	/// type branches, currentState becomes Equipped and PlayerPrefs are saved in every case.
	/// </summary>
	public void EquipItem(int slot, bool tutorial = false)
	{
		if ((type == ItemType.Weapon || type == ItemType.Armor) && (currentState == State.Owned || currentState == State.Equipped || tutorial))
		{
			if (type == ItemType.Weapon)
			{
				itemObject.SetActive(true);
				// Unequipping the current weapon first turns off its stat mods and clears the
				// shared pointer; if this card is the current one, it unequips itself and is then
				// equipped again.
				if (currentWeaponEquipped != null)
				{
					currentWeaponEquipped.UnEquipItem();
				}
				UpdateBuyButton();
				PlayerPrefs.SetString(itemID, State.Equipped.ToString());
				currentWeaponEquipped = this;
				ItemInfo weaponInfo = new ItemInfo();
				weaponInfo.itemIndex = itemIndex;
				// The player gets the change by SendMessage with an ItemInfo holding the weapon
				// index; armor below sends the bare index to ChangeArmor.
				playerTarget.SendMessage("ChangeWeapon", weaponInfo);
			}
			else if (type == ItemType.Armor)
			{
				if (currentArmorEquipped != null)
				{
					currentArmorEquipped.UnEquipItem();
				}
				UpdateBuyButton();
				PlayerPrefs.SetString(itemID, State.Equipped.ToString());
				currentArmorEquipped = this;
				playerTarget.SendMessage("ChangeArmor", itemIndex);
			}
			itemObject.SetActive(true);
			// Mods are turned on at the current level; UnEquipItem turns off the same level, so
			// the level must not change while equipped except through UpgradeItem, which swaps
			// them.
			itemObject.GetComponent<ItemBuffs>().ActivateStatMods(GetItemLevel());
		}
		else if (type == ItemType.Skill && (currentState == State.Owned || currentState == State.Equipped || tutorial))
		{
			// The tutorial grants the skill at level 1 and lets the skill panel equip it;
			// UnEquipItem(true) later sets it back to level 0.
			if (tutorial)
			{
				SetItemLevel(1);
				UpdateLockedOverlay();
				storeSkill.AutoEquipSkill(gameObject);
			}
			else
			{
				EquippedGlowActive(true);
				PlayerPrefs.SetString(itemID, State.Equipped.ToString());
				// The chosen slot is saved under itemSlotKey; UnEquipItem deletes that key for
				// skills.
				PlayerPrefs.SetInt(itemSlotKey, slot);
			}
		}
		else if (type == ItemType.Consumable || type == ItemType.Accessory)
		{
			PlayerPrefs.SetString(itemID, State.Equipped.ToString());
			PlayerPrefs.SetInt(itemSlotKey, slot);
			itemSlots.UpdateSlotShow();
			if (type == ItemType.Accessory)
			{
				// Event code 0 is sent when an accessory is equipped; BuyItem sends 1 on purchase
				// and 2 on a failed charge, and UpgradeItem sends 3 on each paid attempt.
				PlayEvents.IncrementItemEvent((int)type, GetItemIndex(itemID), 0, 1);
			}
		}
		currentState = State.Equipped;
		PlayerPrefs.Save();
		UpdateBuyButton();
	}

	public void UnEquipItem(bool tutorial = false)
	{
		// The tutorial flag returns the item to Available, otherwise it goes back to Owned; either
		// state is saved under itemID.
		State state = (currentState = (tutorial ? State.Available : State.Owned));
		PlayerPrefs.SetString(itemID, state.ToString());
		if (type == ItemType.Weapon || type == ItemType.Armor)
		{
			BuyButtonUnlocked(tutorial ? Constants.STORE_STATE_AVAILABLE : Constants.STORE_STATE_OWNED);
			// The label text is read from Constants.STORE_ITEM_BUTTON at the state's numeric
			// value, e.g. index 1 for Owned.
			buttonLabel.text = Constants.STORE_ITEM_BUTTON[(int)state];
			if (type == ItemType.Weapon)
			{
				currentWeaponEquipped = null;
			}
			else if (type == ItemType.Armor)
			{
				currentArmorEquipped = null;
			}
			// Mods are turned off at the current level, the same level EquipItem turned on.
			itemObject.GetComponent<ItemBuffs>().DeactivateStatMods(GetItemLevel());
		}
		else if (type == ItemType.Skill)
		{
			PlayerPrefs.DeleteKey(itemSlotKey);
			EquippedGlowActive(false);
			if (tutorial)
			{
				SetItemLevel(0);
			}
		}
		PlayerPrefs.Save();
		UpdateBuyButton();
	}

	/// <summary>
	/// One click handler for every card type: locked items only refresh the button, owned skills
	/// open the equip panel, owned consumables and accessories open slot selection, equipped gear
	/// upgrades and owned gear equips; other cases go on to the charge.
	/// </summary>
	public void BuyItem()
	{
		if (currentState == State.Locked)
		{
			if (type == ItemType.Weapon || type == ItemType.Armor)
			{
				BuyButtonUnlocked(Constants.STORE_STATE_LOCKED);
			}
			return;
		}
		if (type == ItemType.Skill && (currentState == State.Owned || currentState == State.Equipped))
		{
			UpdateBuyButton();
			// The equip panel opens only while the skill controller is in its BASE state.
			if (playerSkillCtrl.currentState == SkillController.SKILL_STATE.BASE)
			{
				storeSkill.ShowEquipSkillPanel();
			}
			return;
		}
		if (type == ItemType.Consumable)
		{
			if (currentState == State.Owned)
			{
				itemSlots.SelectConsumable(this);
				return;
			}
			// A consumable at its max count is not sold again; below it, an Available or Equipped
			// consumable is charged again for one more.
			if (consumableCurrentQt >= consumableQtMax)
			{
				return;
			}
		}
		else if (type == ItemType.Accessory)
		{
			if (currentState == State.Owned)
			{
				itemSlots.SelectConsumable(this);
				return;
			}
			if (currentState == State.Equipped)
			{
				// Equipped accessories below max level upgrade through the forge handler on the
				// main camera object, or directly; at max level the click opens slot selection.
				if (itemLevel != Constants.MAX_ITEM_LEVEL)
				{
					if (useForgeUpgrade)
					{
						globalsTarget.SendMessage("ShowForge", gameObject);
					}
					else
					{
						UpgradeItem();
					}
				}
				else
				{
					itemSlots.SelectConsumable(this);
				}
				return;
			}
		}
		else if (currentState == State.Equipped)
		{
			// Equipped weapons and armor below max level upgrade; at max level the click does
			// nothing.
			if ((type == ItemType.Weapon || type == ItemType.Armor) && itemLevel != Constants.MAX_ITEM_LEVEL)
			{
				BuyButtonUnlocked(Constants.STORE_STATE_EQUIPPED);
				if (useForgeUpgrade)
				{
					globalsTarget.SendMessage("ShowForge", gameObject);
				}
				else
				{
					UpgradeItem();
				}
			}
			if (type != ItemType.Consumable)
			{
				return;
			}
		}
		else if (currentState == State.Owned && type != ItemType.Skill)
		{
			EquipItem();
			return;
		}
		// Nothing is granted unless Profile.Charge reports that the payment went through.
		if (Profile.Charge(itemCost))
		{
			EasyAnalytics.Instance.sendEventWith(Constants.ANALYTICS_CAT_BUY, itemID, itemCost.currency.ToString(), itemCost.cost, true);
			if (type == ItemType.Consumable)
			{
				// The count is read again from PlayerPrefs, raised and saved, e.g. a saved 2
				// becomes 3, before the slots auto-equip the card.
				consumableCurrentQt = PlayerPrefs.GetInt(itemQtKey);
				consumableCurrentQt++;
				PlayerPrefs.SetInt(itemQtKey, consumableCurrentQt);
				globalsTarget.SendMessage("ShowItemSlots", true);
				itemSlots.AutoEquipConsumable(this);
				UpdateQtLabels();
				PlayEvents.IncrementItemEvent((int)type, GetItemIndex(itemID), 1, 1);
			}
			else if (type == ItemType.ForgeStone)
			{
				Profile.AddMaterial(forgeStoneType, forgeStoneAmount);
				Profile.SaveMaterial();
				UpdateQtLabels();
			}
			else if (type == ItemType.Gold)
			{
				Profile.AddGold(goldAmount, true);
			}
			else if (type == ItemType.Gem)
			{
				Profile.AddGem(gemAmount, true);
			}
			else
			{
				// Gear, skills and accessories become Owned at level 0; a skill is then raised to
				// level 1 and equipped by the skill panel, and an accessory is auto-equipped into
				// a slot.
				PlayerPrefs.SetString(itemID, State.Owned.ToString());
				currentState = State.Owned;
				SetItemLevel(0);
				if (type == ItemType.Skill)
				{
					SetItemLevel(1);
					UpdateLockedOverlay();
					storeSkill.AutoEquipSkill(gameObject);
					AchievementsManager.instance.AddToKey("UpgradeSkillCount", 1, true, true);
				}
				else if (type == ItemType.Accessory)
				{
					itemSlots.AutoEquipConsumable(this);
				}
				PlayEvents.IncrementItemEvent((int)type, GetItemIndex(itemID), 1, 1);
			}
			PlayerPrefs.Save();
			// The main camera object refreshes the currency display after any successful charge.
			globalsTarget.SendMessage("UpdateGoldUI");
			UpdateBuyButton();
		}
		else if (type == ItemType.Accessory || type == ItemType.Weapon || type == ItemType.Armor || type == ItemType.Skill || type == ItemType.Consumable)
		{
			PlayEvents.IncrementItemEvent((int)type, GetItemIndex(itemID), 2, 1);
		}
	}

	/// <summary>
	/// Returns UNAVAIABLE for items not owned or already at max level and FAILED_BY_CHARGE if
	/// payment fails; otherwise it rolls against the success chance.
	/// </summary>
	public UPGRADE_RETURN UpgradeItem()
	{
		if (currentState == State.Locked || currentState == State.Available)
		{
			return UPGRADE_RETURN.UNAVAIABLE;
		}
		if (itemLevel >= Constants.MAX_ITEM_LEVEL)
		{
			return UPGRADE_RETURN.UNAVAIABLE;
		}
		// Because of short-circuit evaluation only one cost is charged: the forge cost when
		// useForgeUpgrade is set, else upgradeCost at the current level, e.g. level 2 charges
		// upgradeCost[2].
		if ((useForgeUpgrade && Profile.Charge(itemForgeCost)) || (!useForgeUpgrade && Profile.Charge(upgradeCost[itemLevel])))
		{
			globalsTarget.SendMessage("UpdateGoldUI");
			// Non-forge upgrades always pass; a forge chance of 70 passes when Random.Range(0,
			// 100) draws 70 or less. A failed roll keeps the charge.
			float successChance = !useForgeUpgrade ? 100f : itemForgeCost.successChance;
			if (successChance >= Random.Range(0f, 100f))
			{
				SetItemLevel(GetItemLevel() + 1);
				if (type == ItemType.Weapon || type == ItemType.Armor)
				{
					// The mods of the old level are turned off before those of the new level are
					// turned on, so the two levels' bonuses never add up.
					itemObject.GetComponent<ItemBuffs>().DeactivateStatMods(GetItemLevel() - 1);
					itemObject.GetComponent<ItemBuffs>().ActivateStatMods(GetItemLevel());
				}
				else if (type == ItemType.Accessory)
				{
					int slot = itemSlots.FindEquippedSlot(this);
					// A negative slot means the accessory is not in a slot, and no modifier is
					// refreshed.
					if (slot >= 0)
					{
						itemSlots.RemoveModifier(slot);
						itemSlots.ActivateModifier(slot);
					}
				}
				else if (type == ItemType.Skill)
				{
					storeSkill.ShowUpgradeSkillPanel();
					AchievementsManager.instance.AddToKey("UpgradeSkillCount", 1, true, true);
				}
				PlayEvents.IncrementItemEvent((int)type, GetItemIndex(itemID), 3, 1);
				return UPGRADE_RETURN.SUCCESS;
			}
			PlayEvents.IncrementItemEvent((int)type, GetItemIndex(itemID), 3, 1);
			return UPGRADE_RETURN.FAILED_BY_RANDOM;
		}
		return UPGRADE_RETURN.FAILED_BY_CHARGE;
	}

	/// <summary>
	/// Weapons and armor report their serialized index; other types get one from the item name
	/// through DemonsUtils.
	/// </summary>
	private int GetItemIndex(string name)
	{
		int result = 0;
		if (type == ItemType.Armor || type == ItemType.Weapon)
		{
			result = itemIndex;
		}
		else
		{
			result = DemonsUtils.GetItemIndex(name);
		}
		return result;
	}

	/// <summary>
	/// Rebuilds the card's stat area for the current level; SetItemLevel calls it, so it runs again
	/// after each level change.
	/// </summary>
	private void UpdateCardInfo()
	{
		iconPositions[0] = iconPosition01;
		iconPositions[1] = iconPosition02;
		iconPositions[2] = iconPosition03;
		iconPositions[3] = iconPosition04;
		labelPositions[0] = labelPosition01;
		labelPositions[1] = labelPosition02;
		labelPositions[2] = labelPosition03;
		labelPositions[3] = labelPosition04;
		labels[0] = label01;
		labels[1] = label02;
		labels[2] = label03;
		labels[3] = label04;
		if (type == ItemType.Armor || type == ItemType.Weapon)
		{
			// Buff i takes icon and label spot i; levels of 0 or below show Amount[0], and higher
			// levels show Amount[itemLevel].
			buffs = itemObject.GetComponent<ItemBuffs>().buffsByLevel;
			for (int i = 0; i < buffs.Length; i++)
			{
				string statName = buffs[i].StatName.ToString();
				float amount = 0f;
				if (itemLevel > 0)
				{
					amount = buffs[i].Amount[itemLevel];
				}
				else
				{
					amount = buffs[i].Amount[0];
				}
				StatModifierType modifierType = buffs[i].ModifierType;
				// The label is moved back to its spot before SetLabelText shifts it, so repeated
				// redraws do not keep moving it.
				UILabel label = labels[i].GetComponent<UILabel>();
				if (statName == StatType.Armor.ToString())
				{
					iconArmor.transform.localPosition = iconPositions[i];
					labels[i].transform.localPosition = labelPositions[i];
					iconArmor.GetComponent<UISprite>().depth = 2;
					SetLabelText(label, amount, modifierType);
					continue;
				}
				if (statName == StatType.Hp.ToString())
				{
					iconHp.transform.localPosition = iconPositions[i];
					labels[i].transform.localPosition = labelPositions[i];
					iconHp.GetComponent<UISprite>().depth = 2;
					SetLabelText(label, amount, modifierType);
					continue;
				}
				if (statName == StatType.Mana.ToString())
				{
					iconMana.transform.localPosition = iconPositions[i];
					labels[i].transform.localPosition = labelPositions[i];
					iconMana.GetComponent<UISprite>().depth = 2;
					SetLabelText(label, amount, modifierType);
					continue;
				}
				if (statName == StatType.Damage.ToString())
				{
					iconDamage.transform.localPosition = iconPositions[i];
					labels[i].transform.localPosition = labelPositions[i];
					iconDamage.GetComponent<UISprite>().depth = 2;
					SetLabelText(label, amount, modifierType);
					continue;
				}
				if (statName == StatType.SkillPower.ToString())
				{
					iconSkills.transform.localPosition = iconPositions[i];
					labels[i].transform.localPosition = labelPositions[i];
					iconSkills.GetComponent<UISprite>().depth = 2;
					SetLabelText(label, amount, modifierType);
				}
			}
			// Icons still at a negative depth were not placed by any buff; they get depth 2 and
			// zero scale so that they stay hidden.
			if (iconSkills.GetComponent<UISprite>().depth < 0)
			{
				iconSkills.GetComponent<UISprite>().depth = 2;
				iconSkills.transform.localScale = new Vector3(0f, 0f, 0f);
			}
			if (iconDamage.GetComponent<UISprite>().depth < 0)
			{
				iconDamage.GetComponent<UISprite>().depth = 2;
				iconDamage.transform.localScale = new Vector3(0f, 0f, 0f);
			}
			if (iconMana.GetComponent<UISprite>().depth < 0)
			{
				iconMana.GetComponent<UISprite>().depth = 2;
				iconMana.transform.localScale = new Vector3(0f, 0f, 0f);
			}
			if (iconHp.GetComponent<UISprite>().depth < 0)
			{
				iconHp.GetComponent<UISprite>().depth = 2;
				iconHp.transform.localScale = new Vector3(0f, 0f, 0f);
			}
			if (iconArmor.GetComponent<UISprite>().depth < 0)
			{
				iconArmor.GetComponent<UISprite>().depth = 2;
				iconArmor.transform.localScale = new Vector3(0f, 0f, 0f);
			}
		}
		else if (type == ItemType.Accessory)
		{
			// The accessory's localized description gets the modifier amount at the current level,
			// e.g. Amount[3] at level 3.
			string key = itemDescTarget.gameObject.GetComponent<UILocalize>().key;
			itemDescTarget.text = string.Format(Localization.Get(key), accessoryModifier.Amount[GetItemLevel()].ToString());
		}
		else if (type == ItemType.ForgeStone)
		{
			// Forge stone cards build their name and description from the material name and the
			// pack's stone count.
			itemNameTarget.text = string.Format(Localization.Get("STR_SHOP_FORGESTONE"), ItemForgeCost.UpgradeMaterialName(forgeStoneType), Localization.Get("STR_FORGESTONE"));
			itemDescTarget.text = string.Format(Localization.Get("STR_SHOP_FORGESTONE_DESC"), forgeStoneAmount.ToString(), ItemForgeCost.UpgradeMaterialName(forgeStoneType));
		}
	}

	/// <summary>
	/// Writes the stat text by modifier type and moves the label left by that type's offset from
	/// its current spot; types not listed leave the label unchanged.
	/// </summary>
	private void SetLabelText(UILabel label, float amount, StatModifierType modifierType)
	{
		switch (modifierType)
		{
		case StatModifierType.Additive:
			if (amount > 0f)
			{
				// NGUI colour tags mark gains green and losses red. The tag inside the format string
				// is quoted, so its zeros are literal text and not digit placeholders.
				label.text = "[3ce900]+" + amount.ToString("'[3ce900]'00");
				label.transform.localPosition = new Vector3(label.transform.localPosition.x - OFFSET_LABEL_ADDITIVE, label.transform.localPosition.y, label.transform.localPosition.z);
			}
			else
			{
				// Zero also takes this branch and shows in the loss colour.
				label.text = "[e90000]" + amount.ToString("'[e90000]'00");
				label.transform.localPosition = new Vector3(label.transform.localPosition.x - OFFSET_LABEL_ADDITIVE, label.transform.localPosition.y, label.transform.localPosition.z);
			}
			break;
		case StatModifierType.Max:
			if (amount > 0f)
			{
				// Max modifiers show a MAX prefix; positive values also get a plus sign.
				label.text = "[3ce900]MAX +" + amount;
				label.transform.localPosition = new Vector3(label.transform.localPosition.x - OFFSET_LABEL_MAX, label.transform.localPosition.y, label.transform.localPosition.z);
			}
			else
			{
				label.transform.localPosition = new Vector3(label.transform.localPosition.x - OFFSET_LABEL_MAX, label.transform.localPosition.y, label.transform.localPosition.z);
				label.text = "[e90000]MAX" + amount;
			}
			break;
		case StatModifierType.PerSecond:
			if (amount > 0f)
			{
				// Per-second values have no colour tag and end in /sec; values of 0 or below print
				// with their own sign, e.g. -2 gives "-2/sec".
				label.text = "+" + amount + "/sec";
				label.transform.localPosition = new Vector3(label.transform.localPosition.x - OFFSET_LABEL_PERSECOND, label.transform.localPosition.y, label.transform.localPosition.z);
			}
			else
			{
				label.text = string.Empty + amount + "/sec";
				label.transform.localPosition = new Vector3(label.transform.localPosition.x - OFFSET_LABEL_PERSECOND, label.transform.localPosition.y, label.transform.localPosition.z);
			}
			break;
		}
	}

	private void FindUpgradableStats(Skill skill)
	{
		// Uses itemUpgrade, which Start takes from the skill panel just before calling this.
		if (itemUpgrade.StatAmountChanges(ItemUpgrade.UpgradeType.SkillDamage, skill))
		{
			statsToUpgrade.Add(ItemUpgrade.UpgradeType.SkillDamage);
		}
		if (itemUpgrade.StatAmountChanges(ItemUpgrade.UpgradeType.SkillManaCost, skill))
		{
			statsToUpgrade.Add(ItemUpgrade.UpgradeType.SkillManaCost);
		}
		if (itemUpgrade.StatAmountChanges(ItemUpgrade.UpgradeType.SkillDuration, skill))
		{
			statsToUpgrade.Add(ItemUpgrade.UpgradeType.SkillDuration);
		}
		foreach (StatModifierByLevel buff in skill.casterBuffs)
		{
			// The vampirism skill's percent HP caster buff maps to its own upgrade type instead of
			// the usual HP mapping.
			if (skill.skillID == "SKILL_VAMPIRISM" && buff.ModifierType == StatModifierType.Percent && buff.StatName == StatType.Hp)
			{
				statsToUpgrade.Add(ItemUpgrade.UpgradeType.VampirismHP);
			}
			else
			{
				// Other caster buffs, and enemy buffs below, map by stat name through the static
				// ItemUpgrade dictionaries, one entry per buff.
				statsToUpgrade.Add(ItemUpgrade.casterBuffsDct[buff.StatName]);
			}
		}
		foreach (StatModifierByLevel buff in skill.enemyBuffs)
		{
			statsToUpgrade.Add(ItemUpgrade.enemyBuffsDct[buff.StatName]);
		}
	}

	private void FindUpgradableStats(ItemBuffs itemBuffs)
	{
		// Weapons and armor add one entry per buff, in buff order.
		foreach (StatModifierByLevel buff in itemBuffs.buffsByLevel)
		{
			statsToUpgrade.Add(ItemUpgrade.statBuffsDct[buff.StatName]);
		}
	}

	private void FindUpgradableStats()
	{
		// Accessories have one modifier and so add one entry.
		statsToUpgrade.Add(ItemUpgrade.statBuffsDct[accessoryModifier.StatName]);
	}

	/// <summary>
	/// Sets the currency icon, button look and label from currentState; text such as Equip or
	/// Equipped is centred at x 0, while prices sit at x 12 beside the coin icon.
	/// </summary>
	public void UpdateBuyButton()
	{
		// Store-priced packs keep the price text from UpdatePrice; only the label is centred.
		if ((type == ItemType.Gold || type == ItemType.Gem) && itemCost.cost < 1)
		{
			buttonLabel.transform.localPosition = new Vector3(0f, buttonLabel.transform.localPosition.y, buttonLabel.transform.localPosition.z);
			return;
		}
		string text = string.Empty;
		bool labelCentred = false;
		// Before the first upgrade the icon follows the purchase currency; after that it follows
		// upgradeCost[itemLevel - 1], so level 1 reads entry 0.
		if (itemLevel <= 0)
		{
			if (itemCost.currency == ItemCost.CURRENCY_TYPE.GOLD)
			{
				if (coinSprite != null)
				{
					coinSprite.GetComponent<UISprite>().spriteName = "icon_coin";
				}
			}
			else if (itemCost.currency == ItemCost.CURRENCY_TYPE.GEM && coinSprite != null)
			{
				coinSprite.GetComponent<UISprite>().spriteName = "icon_gem";
			}
		}
		else if (upgradeCost[itemLevel - 1].currency == ItemCost.CURRENCY_TYPE.GOLD)
		{
			if (coinSprite != null)
			{
				coinSprite.GetComponent<UISprite>().spriteName = "icon_coin";
			}
		}
		else if (upgradeCost[itemLevel - 1].currency == ItemCost.CURRENCY_TYPE.GEM && coinSprite != null)
		{
			coinSprite.GetComponent<UISprite>().spriteName = "icon_gem";
		}
		switch (currentState)
		{
		case State.Available:
			BuyButtonUnlocked(Constants.STORE_STATE_AVAILABLE);
			text = string.Empty + itemCost.cost;
			labelCentred = false;
			if (coinSprite != null)
			{
				coinSprite.SetActive(true);
			}
			break;
		case State.Equipped:
			BuyButtonUnlocked(Constants.STORE_STATE_EQUIPPED);
			text = Localization.Get("STR_EQUIPPED");
			labelCentred = true;
			if (coinSprite != null)
			{
				coinSprite.SetActive(false);
			}
			// Equipped consumables can be bought again, so they keep showing their price and coin
			// icon.
			if (type == ItemType.Consumable)
			{
				text = string.Empty + itemCost.cost;
				labelCentred = false;
				if (coinSprite != null)
				{
					coinSprite.SetActive(true);
				}
			}
			else if (type == ItemType.Skill)
			{
				// Outside the skill controller's BASE state the button looks locked, just as
				// BuyItem opens the equip panel only in BASE.
				if (playerSkillCtrl.currentState != SkillController.SKILL_STATE.BASE)
				{
					BuyButtonUnlocked(Constants.STORE_STATE_LOCKED);
				}
			}
			else if (type == ItemType.Weapon || type == ItemType.Armor || type == ItemType.Accessory)
			{
				// Equipped gear below max level offers an upgrade; at max level the label stays
				// Equipped and BuyButtonUnlocked disables the button.
				if (itemLevel != Constants.MAX_ITEM_LEVEL)
				{
					text = Localization.Get("STR_UPGRADE");
				}
			}
			break;
		case State.Owned:
			BuyButtonUnlocked(Constants.STORE_STATE_OWNED);
			text = Localization.Get("STR_EQUIP");
			labelCentred = true;
			if (coinSprite != null)
			{
				coinSprite.SetActive(false);
			}
			if (type == ItemType.Skill && playerSkillCtrl.currentState != SkillController.SKILL_STATE.BASE)
			{
				BuyButtonUnlocked(Constants.STORE_STATE_LOCKED);
			}
			break;
		case State.Locked:
			BuyButtonUnlocked(Constants.STORE_STATE_LOCKED);
			text = string.Empty;
			labelCentred = false;
			if (coinSprite != null)
			{
				coinSprite.SetActive(true);
			}
			break;
		}
		buttonLabel.text = text;
		buttonLabel.transform.localPosition = new Vector3(labelCentred ? 0 : 12, buttonLabel.transform.localPosition.y, buttonLabel.transform.localPosition.z);
	}

	private void SetButtonActive(GameObject button, bool active)
	{
	}

	/// <summary>
	/// Gear and consumable cards make buttonLocked the button's tint target and hide the other
	/// three backgrounds, so that one sprite shows every state by name; currency and forge stone
	/// cards tint buttonUnlocked if they have a UIButton. Pressed and disabled share one grey.
	/// </summary>
	private void SetupNewSpriteMethod()
	{
		if (type == ItemType.Accessory || type == ItemType.Weapon || type == ItemType.Armor || type == ItemType.Consumable)
		{
			UIButton button = GetComponent<UIButton>();
			button.enabled = true;
			button.tweenTarget = buttonLocked;
			button.defaultColor = Color.white;
			button.pressed = (button.disabledColor = new Color(0.5f, 0.5f, 0.5f));
			button.duration = 0.16f;
			buttonUnlocked.SetActive(false);
			buttonOwned.SetActive(false);
			buttonEquipped.SetActive(false);
		}
		else if (type == ItemType.ForgeStone || type == ItemType.Gem || type == ItemType.Gold)
		{
			UIButton button = GetComponent<UIButton>();
			if (button != null)
			{
				button.enabled = true;
				button.tweenTarget = buttonUnlocked;
				button.defaultColor = Color.white;
				button.pressed = (button.disabledColor = new Color(0.5f, 0.5f, 0.5f));
				button.duration = 0.16f;
			}
		}
	}

	/// <summary>
	/// Gear and consumable cards change the sprite name on buttonLocked; skill and gem cards keep
	/// four background objects and raise the chosen one from depth 6 to 7 so it draws on top; gold
	/// and forge stone cards leave their button unchanged.
	/// </summary>
	private void BuyButtonUnlocked(int state)
	{
		if (type == ItemType.Gold || type == ItemType.ForgeStone)
		{
			return;
		}
		if (type == ItemType.Accessory || type == ItemType.Weapon || type == ItemType.Armor || type == ItemType.Consumable)
		{
			GetComponent<UIButton>().isEnabled = true;
			if (state == Constants.STORE_STATE_LOCKED)
			{
				buttonLocked.GetComponent<UISprite>().spriteName = m_lockedSprite;
				return;
			}
			if (state == Constants.STORE_STATE_AVAILABLE)
			{
				buttonLocked.GetComponent<UISprite>().spriteName = m_unlockedSprite;
				return;
			}
			if (state == Constants.STORE_STATE_OWNED)
			{
				buttonLocked.GetComponent<UISprite>().spriteName = m_ownedSprite;
				return;
			}
			if (state == Constants.STORE_STATE_EQUIPPED)
			{
				buttonLocked.GetComponent<UISprite>().spriteName = m_equipedSprite;
				// Equipped gear at max level gets a disabled button.
				if ((type == ItemType.Weapon || type == ItemType.Armor || type == ItemType.Accessory) && itemLevel == Constants.MAX_ITEM_LEVEL)
				{
					GetComponent<UIButton>().isEnabled = false;
				}
				return;
			}
		}
		if (type == ItemType.Skill || type == ItemType.Gem)
		{
			buttonLocked.GetComponent<UISprite>().depth = 6;
			buttonUnlocked.GetComponent<UISprite>().depth = 6;
			buttonOwned.GetComponent<UISprite>().depth = 6;
			buttonEquipped.GetComponent<UISprite>().depth = 6;
			if (state == Constants.STORE_STATE_LOCKED)
			{
				buttonLocked.GetComponent<UISprite>().depth = 7;
			}
			else if (state == Constants.STORE_STATE_AVAILABLE)
			{
				buttonUnlocked.GetComponent<UISprite>().depth = 7;
			}
			else if (state == Constants.STORE_STATE_OWNED)
			{
				buttonOwned.GetComponent<UISprite>().depth = 7;
			}
			else if (state == Constants.STORE_STATE_EQUIPPED)
			{
				buttonEquipped.GetComponent<UISprite>().depth = 7;
			}
		}
	}

	private void UpdateLockedOverlay()
	{
		// Gear shows the stars still missing: starsToUnlock 30 with 25 totalStars gives "5" in the
		// plural text, and exactly "1" uses the singular text.
		string value = (starsToUnlock - PlayerPrefs.GetInt("totalStars")).ToString();
		if (type == ItemType.Skill)
		{
			// Skills use their fixed overlay and fade it by state instead of building a new one.
			if (lockedOverlaySprites != null)
			{
				lockedOverlaySprites = panelLocked.GetComponentsInChildren<UISprite>();
			}
			value = starsToUnlock.ToString();
			lockedOverlayLabel = panelLocked.transform.FindChild("label_level_required").GetComponent<UILabel>();
			switch (currentState)
			{
			case State.Available:
				LockedOverlayActive(false);
				break;
			case State.Owned:
				LockedOverlayActive(false);
				break;
			case State.Locked:
				LockedOverlayActive(true);
				break;
			}
		}
		else
		{
			// For gear, a copy of the panelLocked prefab goes under the card's grandparent,
			// panelLocked then points to that copy, and the star grid next to the card is hidden
			// by zero scale.
			panelLocked = NGUITools.AddChild(transform.parent.parent.gameObject, panelLocked);
			panelLocked.transform.localPosition = new Vector3(panelLocked.transform.localPosition.x, -151f, -20f);
			if (transform.parent.FindChild("grid_star_slots") != null)
			{
				starsGrid = transform.parent.FindChild("grid_star_slots").gameObject;
				starsGrid.transform.localScale = new Vector3(0f, 0f, 0f);
			}
			value = string.Format(Localization.Get(value != "1" ? "STR_LOCKED_STARS" : "STR_LOCKED_STAR"), value);
			lockedOverlayLabel = panelLocked.transform.FindChild("label_level_required").GetComponent<UILabel>();
		}
		lockedOverlayLabel.text = value;
	}

	/// <summary>
	/// Shows the overlay by alpha: the sprite named sprite_locked_bg at 0.82 and every other sprite
	/// and the label fully opaque; hiding sets all of them to 0.
	/// </summary>
	private void LockedOverlayActive(bool b)
	{
		if (b)
		{
			for (int i = 0; i < lockedOverlaySprites.Length; i++)
			{
				if (lockedOverlaySprites[i].transform.name == "sprite_locked_bg")
				{
					lockedOverlaySprites[i].alpha = 0.82f;
				}
				else
				{
					lockedOverlaySprites[i].alpha = 1f;
				}
			}
			lockedOverlayLabel.alpha = 1f;
			return;
		}
		for (int j = 0; j < lockedOverlaySprites.Length; j++)
		{
			lockedOverlaySprites[j].alpha = 0f;
		}
		lockedOverlayLabel.alpha = 0f;
	}

	public void SelectedGlowActive(bool b)
	{
		if (b)
		{
			selectedGlowSprite.alpha = 1f;
		}
		else
		{
			selectedGlowSprite.alpha = 0f;
		}
	}

	/// <summary>
	/// Skill equip and unequip turn this glow on and off.
	/// </summary>
	private void EquippedGlowActive(bool b)
	{
		if (b)
		{
			equippedGlowSprite.alpha = 1f;
		}
		else
		{
			equippedGlowSprite.alpha = 0f;
		}
	}

	public int GetItemLevel()
	{
		return itemLevel;
	}

	/// <summary>
	/// Pushes the level into the Skill for skill cards, saves it under itemLevelKey and redraws
	/// stars and stat labels. Stat mods of equipped gear are not refreshed here; UpgradeItem does
	/// that itself.
	/// </summary>
	public void SetItemLevel(int level)
	{
		itemLevel = level;
		if (type == ItemType.Skill)
		{
			// Fetched here if Start has not cached it yet.
			if (skill == null)
			{
				skill = itemObject.GetComponent<Skill>();
			}
			skill.SetSkillLevel(level);
		}
		PlayerPrefs.SetInt(itemLevelKey, GetItemLevel());
		PlayerPrefs.Save();
		DrawItemLevelStars();
		UpdateCardInfo();
	}

	/// <summary>
	/// Locked items draw no stars. Gear lights the first itemLevel stars and never dims any, e.g.
	/// level 3 lights stars 0 to 2; skills set every star, lit below itemLevel and hidden from
	/// itemLevel up.
	/// </summary>
	private void DrawItemLevelStars()
	{
		if (currentState == State.Locked)
		{
			return;
		}
		if (type == ItemType.Accessory || type == ItemType.Armor || type == ItemType.Weapon)
		{
			for (int i = 0; i < itemLevel; i++)
			{
				starGrid[i].alpha = 1f;
			}
		}
		else if (type == ItemType.Skill)
		{
			for (int j = 0; j < starGrid.Length; j++)
			{
				// A missing star sprite makes the array be fetched again from starGridGO before it
				// is used.
				if (starGrid[j] == null)
				{
					starGrid = starGridGO.GetComponentsInChildren<UISprite>();
				}
				starGrid[j].alpha = ((j >= itemLevel) ? 0 : 1);
			}
		}
	}

	public void UpdateQtLabels()
	{
		if (type == ItemType.Consumable)
		{
			consumableCurrentQt = PlayerPrefs.GetInt(itemQtKey, 0);
			consumableQtLabel.text = consumableCurrentQt.ToString();
			itemSlots.UpdateSlotShow();
		}
		else if (type == ItemType.ForgeStone)
		{
			// Forge stone cards show the stone count from Profile, capped at 99, so 150 shows as
			// 99.
			int materialAmount = Profile.material[(int)forgeStoneType];
			if (materialAmount >= 99)
			{
				materialAmount = 99;
			}
			consumableQtLabel.text = materialAmount.ToString();
		}
	}

	/// <summary>
	/// Gives the IAP singleton this pack's gold and gem amounts, then starts the purchase with the
	/// product from the regular list at itemIAPIndex; productID only needs to be non-null. For the
	/// AMAZON_FIRE_WITH_PRODUCT_IDS IAP version no purchase starts here.
	/// </summary>
	public void BuyIAPItem()
	{
		if (productID != null)
		{
			IAP.instance.goldAmount = goldAmount;
			IAP.instance.gemAmount = gemAmount;
			if (Yoonity.DebugU.enabled)
			{
				Debug.Log(productID + " PURCHASE");
			}
			if (type == ItemType.Gold)
			{
				if (Constants.IAP_VERSION != Constants.IAP_VERSIONS.AMAZON_FIRE_WITH_PRODUCT_IDS)
				{
					IAP.instance.BuyProduct(IAP.instance.productsGoldRegular[itemIAPIndex]);
				}
			}
			else if (type == ItemType.Gem && Constants.IAP_VERSION != Constants.IAP_VERSIONS.AMAZON_FIRE_WITH_PRODUCT_IDS)
			{
				IAP.instance.BuyProduct(IAP.instance.productsGemRegular[itemIAPIndex]);
			}
			// The click is logged whenever analytics exists, whether or not a purchase started.
			if (analytics != null)
			{
				analytics.AddData(Constants.FLURRY_IAP_CLICK, productID);
				analytics.SendData(Constants.FLURRY_PURCHASE);
			}
		}
	}

	/// <summary>
	/// Returns the card that Init registered for this ID, or null for unknown IDs and for gold, gem
	/// and skill cards, which are never registered.
	/// </summary>
	public static StoreItem GetItem(string id)
	{
		if (m_itemsDict.ContainsKey(id))
		{
			return m_itemsDict[id];
		}
		return null;
	}
}
