/*
 * Shows one drawn item on a tournament card: its name, its icon, and either stat rows or a
 * consumable's description and quantity, using upgraded values when the slot is upgraded.
 * UpdateCard reads most display data from the children of the buy button's parent. Weapons and
 * armor fill their stat rows from ItemBuffs, while skills ask the ItemUpgrade component on _Main
 * Camera for amounts at level 1 or 2. Stat rows are the children of statList, and rows beyond the
 * item's stat count are hidden. UpdateUpgradeButton switches the upgrade button between its priced
 * state and its done state.
 */
using UnityEngine;

public class TournamentItemCard : MonoBehaviour
{
    /// <summary>
    /// Overwritten by each shown item; on an empty card its enum name becomes the title, and
    /// UpdateUpgradeButton reads it to leave the star alone for consumables.
    /// </summary>
    public StoreItem.ItemType itemType;

    public GameObject itemCard;

    public UILabel itemNameLabel;
    public UILabel questionLabel;
    public UISprite itemSprite;

    [HideInInspector] public UIButtonState upgradeButton;
    [HideInInspector] public UILabel upgradeButtonLabel;
    [HideInInspector] public UILabel upgradeButtonCost;
    [HideInInspector] public UISprite upgradeButtonCurrency;
    [HideInInspector] public UISprite upgradeStar;

    /// <summary>
    /// Each child is a stat row holding StatIcon and StatLabel children.
    /// </summary>
    public Transform statList;

    public UILabel descriptionLabel;
    public UILabel quantityLabel;

	// Use this for initialization
	void Start () {
	
	}

    public void UpdateCard(StoreItem item, bool upgraded)
    {
        // With no item, the card body is hidden and the question label shows instead.
        if (item == null)
        {
            itemCard.SetActive(false);
            questionLabel.alpha = 1;
            itemNameLabel.text = this.itemType.ToString();
        }
        else
        {
            this.itemType = item.type;
            itemCard.SetActive(true);
            questionLabel.alpha = 0;
            switch (this.itemType)
			{
                case StoreItem.ItemType.Weapon:
                    // Name and thumbnail come from the label_item_name and sprite_item_thumb
                    // siblings of the buy button.
                    itemNameLabel.text = Localization.Get(item.gameObject.transform.parent.FindChild("label_item_name").GetComponent<UILocalize>().key);
                    itemSprite.spriteName = item.gameObject.transform.parent.FindChild("sprite_item_thumb").GetComponent<UISprite>().spriteName;
                    UpdateStats(item.itemObject.GetComponent<ItemBuffs>(), this.itemType, upgraded);
                    break;
                case StoreItem.ItemType.Armor:
                    itemNameLabel.text = Localization.Get(item.gameObject.transform.parent.FindChild("label_item_name").GetComponent<UILocalize>().key);
                    itemSprite.spriteName = item.gameObject.transform.parent.FindChild("sprite_item_thumb").GetComponent<UISprite>().spriteName;
                    UpdateStats(item.itemObject.GetComponent<ItemBuffs>(), this.itemType, upgraded);
                    break;
                case StoreItem.ItemType.Consumable:
                    itemNameLabel.text = Localization.Get(item.gameObject.transform.parent.FindChild("label_item_name").GetComponent<UILocalize>().key);
                    // The consumable icon is looked up by itemID. The quantity text, 1 or 3,
                    // mirrors the uses EquipDraw gives.
                    itemSprite.spriteName = IconDictionary.consumableID_IconsDct[item.itemID];
                    descriptionLabel.text = Localization.Get(item.gameObject.transform.parent.FindChild("label_description").GetComponent<UILocalize>().key);
                    quantityLabel.text = !upgraded ? "1" : "3";
                    break;
                case StoreItem.ItemType.Skill:
                    // The name key is the skillID with _NAME appended, and the icon sprite is
                    // named after the skillID itself.
                    itemNameLabel.text = Localization.Get(item.itemObject.GetComponent<Skill>().skillID + "_NAME");
                    itemSprite.spriteName = item.itemObject.GetComponent<Skill>().skillID;

                    UpdateStats(item, upgraded);
                    break;
            }
        }
    }

    private void UpdateStats(ItemBuffs buffs, StoreItem.ItemType itemType, bool upgraded)
	{
        // Rows past the buff count are hidden, and buffs past the row count are not shown.
        int statCount = buffs.buffsByLevel.Length;
		for (int i = 0; i < this.statList.childCount; i++) {
			Transform statSlot = this.statList.GetChild(i);
			UISprite statIcon = statSlot.FindChild("StatIcon").GetComponent<UISprite>();
			UILabel statLabel = statSlot.FindChild("StatLabel").GetComponent<UILabel>();

			// atualizar
			if (i < statCount)
			{
				statSlot.gameObject.SetActive(true);
                statIcon.spriteName = IconDictionary.statName_IconsDct[buffs.buffsByLevel[i].StatName];

				// Amount holds the base value at index 0 and the upgraded value at index 1.
				float buffAmount = buffs.buffsByLevel[i].Amount[!upgraded ? 0 : 1];
				switch (buffs.buffsByLevel[i].ModifierType)
				{
				// Example: 5 renders in green as +05, and 12.6 as +13, since the 00 pattern pads
				// to two digits and rounds.
				case StatModifierType.Bonus:
					// NGUI colour codes: red for values of zero or less, green with a plus sign
					// otherwise. The format string repeats the colour tag, quoted so its zeros are no
					// digit placeholders.
					statLabel.text = buffAmount <= 0 ? "[e90000]" + buffAmount.ToString("'[e90000]'00") : "[3ce900]+" + buffAmount.ToString("'[3ce900]'00");
					break;
				case StatModifierType.Value:
					// Value stats are prefixed with the max level text; positive values also get a
					// space and a plus sign.
					statLabel.text = buffAmount <= 0 ? "[e90000]" + Localization.Get("STR_MAX_LEVEL") + buffAmount.ToString() : "[3ce900]" + Localization.Get("STR_MAX_LEVEL") + " +" + buffAmount.ToString();
					break;
				case StatModifierType.Delta:
					// Delta stats read per second: 2 becomes +2/sec, while 0 and negative values
					// show without a plus.
					statLabel.text = buffAmount <= 0 ? buffAmount.ToString() + "/sec" : "+" + buffAmount.ToString() + "/sec";
					break;
				default:
					break;
				}
			}
			else
			{
				statSlot.gameObject.SetActive(false);
			}
		}
	}

    private void UpdateStats(StoreItem storeItem, bool upgraded)
    {
        // Rows follow storeItem.statsToShow, and each amount comes from the ItemUpgrade component
        // on _Main Camera at skill level 1, or 2 when upgraded.
        int statCount = storeItem.statsToShow.Length;
        for (int i = 0; i < this.statList.childCount; i++) {
            Transform statSlot = this.statList.GetChild(i);
            UISprite statIcon = statSlot.FindChild("StatIcon").GetComponent<UISprite>();
            UILabel statLabel = statSlot.FindChild("StatLabel").GetComponent<UILabel>();

            // atualizar
            if (i < statCount) {
                statSlot.gameObject.SetActive(true);
                statIcon.spriteName = ItemUpgrade.statIconsDct[storeItem.statsToShow[i]];
                string statAmount = GameObject.Find("_Main Camera").GetComponent<ItemUpgrade>().GetAmountByType(storeItem.statsToShow[i], storeItem.itemObject.GetComponent<Skill>(), !upgraded ? 1 : 2).ToString();
                // A zero duration is shown as the instant text instead of 0.
                if(storeItem.statsToShow[i] == ItemUpgrade.UpgradeType.SkillDuration && statAmount == "0")
                {
                    statAmount = Localization.Get("STR_STAT_DURATION_INSTANT");
                }
                statLabel.text = statAmount;
            } else {
                statSlot.gameObject.SetActive(false);
            }
        }
    }

    public void UpdateUpgradeButton(bool upgraded)
    {
        // Not upgraded: label at y 12 above the price. Upgraded: button disabled, label lowered to
        // y 4 and price hidden.
        if (!upgraded)
        {
            this.upgradeButton.SetEnable(true);
            this.upgradeButtonLabel.text = Localization.Get("STR_UPGRADE").ToUpper();
            this.upgradeButtonLabel.transform.localPosition = new Vector3(upgradeButtonLabel.transform.localPosition.x, 12, upgradeButtonLabel.transform.localPosition.z);
            this.upgradeButtonCost.text = Constants.TOURNAMENT_UPGRADE_COST.cost.ToString();
            this.upgradeButtonCost.alpha = 1;
            // Any currency other than gold shows the gem icon.
            this.upgradeButtonCurrency.spriteName = Constants.TOURNAMENT_UPGRADE_COST.currency != ItemCost.CURRENCY_TYPE.GOLD ? "icon_gem" : "icon_coin";
            this.upgradeButtonCurrency.alpha = 1;
            this.upgradeStar.alpha = 0;
        }
        else
        {
            this.upgradeButton.SetEnable(false);
            this.upgradeButtonLabel.transform.localPosition = new Vector3(upgradeButtonLabel.transform.localPosition.x, 4, upgradeButtonLabel.transform.localPosition.z);
            this.upgradeButtonLabel.text = Localization.Get("STR_UPGRADED").ToUpper();
            this.upgradeButtonCost.alpha = 0;
            this.upgradeButtonCurrency.alpha = 0;
            // For consumables the star keeps its current alpha, because their upgrade shows
            // through the quantity.
            if (itemType != StoreItem.ItemType.Consumable)
            {
                this.upgradeStar.alpha = 1;
            }
		}
    }

}
