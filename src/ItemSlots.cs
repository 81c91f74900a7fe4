/*
 * Manages ITEM_MAX_SLOTS equipment slots for store items, redrawing them through UpdateSlotShow
 * after each change. Update keeps inGame equal to Time.timeScale being nonzero, so a slot press
 * equips the selected item while paused and uses the slot's item while running. EquipConsumable
 * keeps each item in at most one slot. Activating a slot adds the item's stat modifier to the
 * player's StatController and spawns its effect on the player, and removing it does the reverse.
 */
using UnityEngine;

public class ItemSlots : MonoBehaviour {

  GameObject playerTarget;
  GameObject globalsTarget;
  StatController playerStatCtrl;

  /// <summary>
  /// All per-slot arrays are parallel and sized from ITEM_MAX_SLOTS when the component is created,
  /// so changing that static later does not resize them.
  /// </summary>
  public StoreItem[] equippedItems = new StoreItem[ITEM_MAX_SLOTS];
  [HideInInspector]
  public UISprite[] equippedItemsIcons = new UISprite[ITEM_MAX_SLOTS];
  [HideInInspector]
  public UILabel[] equippedItemsQtLabel = new UILabel[ITEM_MAX_SLOTS];
  [HideInInspector]
  public UISprite[] equippedItemsQtBg = new UISprite[ITEM_MAX_SLOTS];
  [HideInInspector]
  public GameObject[] equippedItemsBorder = new GameObject[ITEM_MAX_SLOTS];
  TweenColor[]equippedItemsBorderTween = new TweenColor[ITEM_MAX_SLOTS];

  public static int ITEM_MAX_SLOTS = 3;
  GameObject[] instatiatedEffect = new GameObject[ITEM_MAX_SLOTS];
  /// <summary>
  /// True while a slot's timed or whole-level item is running. Such a slot can be neither used
  /// again nor replaced.
  /// </summary>
  bool[] itemInUse = new bool[ITEM_MAX_SLOTS];

  Color colorActive = new Color(1.0f,1.0f,1.0f);
  Color colorGreyed = new Color(0.2f,0.2f,0.2f);
  Color colorBlack = new Color(0.0f,0.0f,0.0f);

  [HideInInspector]
  public GameObject closeButton;
  [HideInInspector]
  public GameObject itemSlotsGrid;

  StoreItem selectedItem;
  string selectedItemID;
  StoreItem[] consumableItems;

  bool inGame = false;
  public TweenPosition panelTween;
  GameObject freeGoldButton;

  /// <summary>
  /// The border objects must already be in place when Awake runs, since their TweenColor components
  /// are cached here.
  /// </summary>
  void Awake(){
    panelTween = GetComponent<TweenPosition>();
    for( int i = 0; i < ITEM_MAX_SLOTS; i ++ ){
      equippedItemsBorderTween[i] = equippedItemsBorder[i].GetComponent<TweenColor>();
    }
  }

  void Start () {
    playerTarget = GameObject.FindWithTag("Player");
    globalsTarget = GameObject.Find("_Main Camera");
    playerStatCtrl = playerTarget.GetComponent<StatController>();

    for( int i = 0; i <itemInUse.Length;i++){
      itemInUse[i] = false;
      equippedItemsBorderTween[i].enabled = false;
    }

    globalsTarget.SendMessage("ShowItemSlots", false);

  }

  public void NewGameStarted(){
    for( int i = 0; i < ITEM_MAX_SLOTS; i ++ ){
      if(itemInUse[i]){
        RemoveModifier(i);
        itemInUse[i] = false;
      }
    }
  }

  void Update () {
    // On the frame that time resumes, the slots are redrawn with in-game rules. After that, inGame
    // follows timeScale every frame.
    if(!inGame && Time.timeScale > 0){
      inGame = true;
      UpdateSlotShow();
    }
    inGame = (Time.timeScale == 0)? false : true;

    for(int i = 0; i < ITEM_MAX_SLOTS; i++){
      // A timed item frees its slot once its modifier's Duration is at or below zero. Whole-level
      // items with zero duration stay in use until NewGameStarted.
      if(itemInUse[i] && equippedItems[i].consumableDuration>0 && equippedItems[i].consumableModifier.Duration <= 0f){
        itemInUse[i] = false;
        UpdateSlotShow();
      }
    }
  }

  void Slot1Button(){ SlotButtons(0); }
  void Slot2Button(){ SlotButtons(1); }
  void Slot3Button(){ SlotButtons(2); }

  /// <summary>
  /// While paused, a press puts the pending selection into the slot unless that slot holds an
  /// active item. While playing, a press uses the slot's item.
  /// </summary>
  void SlotButtons(int slot){
    if(!inGame){
      if(selectedItem!=null){
        if(!itemInUse[slot]){
          EquipConsumable(selectedItem,slot);
          selectedItem = null;
          BorderGlow(false);
        }
      }
    }else{
      if(equippedItems[slot]!=null)
        UseConsumable(slot);
    }
  }

  void CloseButton(){
    globalsTarget.SendMessage("ShowItemSlots", false);
  }

  #region Equipping consumables

  public void EquipConsumable(StoreItem item, int slot){
    if(slot < 0 || slot >= ITEM_MAX_SLOTS){
      Debug.Log("(ItemSlots) Error: Trying to equip an item in an unusable slot("+slot+")",this);
      return;
    }

    // An item that is active in its slot stays there.
    int currentSlot = FindEquippedSlot(item);
    if(currentSlot >= 0 && itemInUse[currentSlot]){
      return;
    }

    // An occupied target slot is cleared first, unless its item is active, in which case the equip
    // is refused.
    if(equippedItems[slot] != null){
      if(itemInUse[slot]){
        return;
      }else{
        UnequipConsumable(slot);
      }
    }

    // Removes the item from any other slot, so it ends up in exactly one.
    for( int i = 0; i < ITEM_MAX_SLOTS; i++ ){
      if(equippedItems[i] == item){
        UnequipConsumable(i);
      }
    }

    equippedItems[slot] = item;
    // The store item's own equip state is only updated in these three game modes.
    if(Constants.gameMode == Constants.GAME_MODE.MAIN_DEMO ||
       Constants.gameMode == Constants.GAME_MODE.MAIN_GAME ||
       Constants.gameMode == Constants.GAME_MODE.OFFICIAL_INDIE){
      equippedItems[slot].EquipItem(slot,false);
      equippedItems[slot].UpdateBuyButton();
    }
    // Accessories take effect as soon as they are equipped, while consumables wait for
    // UseConsumable.
    if(item.type == StoreItem.ItemType.Accessory){
      ActivateModifier(slot);
    }
  }

  public void AutoEquipConsumable(StoreItem item){
    int missingSlot = ITEM_MAX_SLOTS;
    // Scanning from the last slot down leaves missingSlot at the lowest empty index: with slots
    // [A, empty, empty] it ends at 1. If it stays at ITEM_MAX_SLOTS there is no empty slot, so the
    // borders glow for the player to pick one by hand.
    for(int i = ITEM_MAX_SLOTS-1;i>=0; i--){
      if(equippedItems[i] == item){
        BorderGlow(false);
        return;
      }
      if(equippedItems[i] == null)
        missingSlot = i;
    }

    if(missingSlot<ITEM_MAX_SLOTS){
      EquipConsumable(item, missingSlot);
      BorderGlow(false);
    }else{
      BorderGlow(true);
    }

  }

  public void UnequipConsumable(int slot){
    if(equippedItems[slot]==null)
      return;

    if(equippedItems[slot].type == StoreItem.ItemType.Accessory){
      RemoveModifier(slot);
    }

    equippedItems[slot].UnEquipItem(false);
    equippedItems[slot] = null;

    UpdateSlotShow();
  }

  /// <summary>
  /// selectedItem stays set after the auto-equip, so a later paused slot press can still move the
  /// item.
  /// </summary>
  public void SelectConsumable(StoreItem item){
    selectedItem = item;
    selectedItemID = selectedItem.itemID;
    globalsTarget.SendMessage("ShowItemSlots", true);
    AutoEquipConsumable(item);
  }

  #endregion

  #region Using consumables

  public void UseConsumable(int slot){
    StoreItem item = equippedItems[slot];
    // With no quantity left, nothing is used, but the display still refreshes.
    if(item.consumableCurrentQt > 0){
      // Instant items, with no duration and not whole-level, can be used again and again. Timed
      // and whole-level items are blocked while already running.
      if(item.consumableWholeLevel || item.consumableDuration > 0)
      {
        if(itemInUse[slot]){
          return;
        }else{
          itemInUse[slot] = true;
        }
      }
      ActivateModifier(slot);
      item.consumableCurrentQt --;
      if(item.consumableIsPotion){
        AchievementsManager.instance.AddToKey("PotionsUsedCount", 1, true, true);

        ChallengeManager.instance.AddCount(1, 4);


      }
      else
      {
        AchievementsManager.instance.AddToKey("ScrollRuneUsedCount", 1, true, true);

        ChallengeManager.instance.AddCount(1, 5);

      }


      PlayEvents.IncrementItemEvent((int)item.type, DemonsUtils.GetItemIndex(item.itemID), 0, 1);
      PlayerPrefs.SetInt(item.itemQtKey, item.consumableCurrentQt);
    }
    PlayerPrefs.Save();
    UpdateSlotShow();
  }

  public void ShowSlots(bool show){
    // The free gold button is looked up until it is found, but never in MAIN_DEMO or
    // OFFICIAL_INDIE, where it stays null.
    if(freeGoldButton ==null && Constants.gameMode != Constants.GAME_MODE.MAIN_DEMO && Constants.gameMode != Constants.GAME_MODE.OFFICIAL_INDIE ){
      freeGoldButton = GameObject.Find("ButtonFreeGemsGold");
    }
    if(show){
      if(freeGoldButton != null){
        freeGoldButton.SetActive(false);
      }
      itemSlotsGrid.SetActive(true);
      closeButton.SetActive(true);
      panelTween.Play(true);
    }else{
      if(freeGoldButton != null){
      freeGoldButton.SetActive(true);
      }
      panelTween.Play(false);

      BorderGlow(false);
    }

    UpdateSlotShow();
  }

  public void UpdateSlotShow(){
    for( int i = 0; i < ITEM_MAX_SLOTS; i++ ){
      // Each slot is reset to a blank black icon first, so empty slots show nothing.
      equippedItemsQtBg[i].alpha = 0.0f;
      equippedItemsQtLabel[i].text = string.Empty;
      equippedItemsIcons[i].color = colorBlack;
      if(equippedItems[i] != null){
        StoreItem item = equippedItems[i];
        equippedItemsIcons[i].spriteName = IconDictionary.consumableID_IconsDct[item.itemID];
        equippedItemsIcons[i].color = colorActive;
        if(item.type == StoreItem.ItemType.Consumable){
          equippedItemsQtBg[i].alpha = 0.7f;
          equippedItemsQtLabel[i].text = item.consumableCurrentQt.ToString();
        }

        // In game, a consumable is greyed when out of stock or active. While paused, it is greyed
        // only when active.
        if(inGame){
          if(item.type == StoreItem.ItemType.Consumable){
            if(item.consumableCurrentQt <= 0){
              equippedItemsIcons[i].color = colorGreyed;
            }
            if(itemInUse[i]){
              equippedItemsIcons[i].color = colorGreyed;
            }
          }
        }else{
          if(item.type == StoreItem.ItemType.Consumable && itemInUse[i]){
            equippedItemsIcons[i].color = colorGreyed;
          }
        }
      }
    }
    if(inGame){
      closeButton.SetActive(false);
      BorderGlow(false);
    }
  }

  #endregion
  public void ActivateModifier(int slot){
    if(equippedItems[slot].type == StoreItem.ItemType.Accessory){
      // Accessories rebuild their modifier from the item level and duration each time, while other
      // items reuse their existing modifier with Duration reset.
      equippedItems[slot].consumableModifier = equippedItems[slot].accessoryModifier.TransformToStatModifier(equippedItems[slot].itemLevel, equippedItems[slot].consumableDuration);
    }else{
      equippedItems[slot].consumableModifier.Duration = equippedItems[slot].consumableDuration;
    }
    playerStatCtrl.AddModifier(equippedItems[slot].consumableModifier);
    ActivateEffect(slot);
  }

  public void RemoveModifier(int slot){
    playerStatCtrl.RemoveModifier(equippedItems[slot].consumableModifier);
    RemoveEffect(slot);
  }

  #region Effect activation
  void ActivateEffect(int slot){
    if(equippedItems[slot].consumableEffect!=null){
      // The effect is parented to the player at the item's vertical offset, so it follows them.
      instatiatedEffect[slot] = GameObject.Instantiate(equippedItems[slot].consumableEffect) as GameObject;
      instatiatedEffect[slot].transform.parent = playerTarget.transform;
      instatiatedEffect[slot].transform.localPosition = new Vector3(
        0.0f,
        equippedItems[slot].consumableEffectOffsetY,
        0.0f
      );
      // Consumable effects are destroyed after the item's duration, or after the particle system's
      // duration for instant items. Accessory effects stay until RemoveEffect.
      if(equippedItems[slot].type == StoreItem.ItemType.Consumable){
        if(equippedItems[slot].consumableDuration > 0)
        {
          RemoveEffect(slot, equippedItems[slot].consumableDuration);
        }
        else
        {
          RemoveEffect(slot, instatiatedEffect[slot].GetComponent<ParticleSystem>().duration);
        }
      }
    }
    if(equippedItems[slot].consumableAudioEffect != null){
      GetComponent<AudioSource>().PlayOneShot(equippedItems[slot].consumableAudioEffect);
    }
  }

  void RemoveEffect(int slot){
    RemoveEffect(slot,0.0f);
  }

  /// <summary>
  /// A delay of 0 destroys the effect at the end of the frame, and a slot without an effect is
  /// skipped.
  /// </summary>
  void RemoveEffect(int slot,float timeToRemove){
    if(instatiatedEffect[slot]!=null){
      GameObject.Destroy(instatiatedEffect[slot],timeToRemove);
    }
  }
  #endregion

  #region

  public void BorderGlow(bool play){
    for(int i = 0; i < ITEM_MAX_SLOTS; i++){
      if(play){
        equippedItemsBorderTween[i].Play(true);
      }else{
        equippedItemsBorder[i].GetComponent<UISprite>().color = colorActive;
        equippedItemsBorderTween[i].enabled = false;
      }
    }
  }

  public int FindEquippedSlot(StoreItem item){
    for( int i = 0; i < ITEM_MAX_SLOTS; i++ ){
      if(equippedItems[i] == item){
        return i;
      }
    }
    return -1;
  }
  #endregion

}
