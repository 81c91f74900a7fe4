/*
 * Runs a timed free-chest screen. Display shows it only while the "freeChest" game timer holds a
 * charge. The first tap in OpenChest spends one charge, rolls every reward, credits them all at
 * once and plays the chest's open animation. Each later tap steps through the rolled rewards one
 * at a time until none are left, and then the screen hides. m_rewards holds the roll between
 * payout and display, with m_dropIndex marking the next entry to show, while m_opened and
 * m_rewardInTween decide whether a tap opens, advances or is ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Yoonity.Game;
using Yoonity;

/// <summary>
/// Free chest UI.
/// </summary>
public class FreeChestUI : Singleton<FreeChestUI>
{
    #region Behaviour

    /// <summary>
    /// The chest animator.
    /// </summary>
    [SerializeField]
    private Animator m_chestAnimator;

    /// <summary>
    /// The tap label.
    /// </summary>
    [SerializeField]
    private UILabel m_tapLabel;

    #endregion

    #region Reward 

    /// <summary>
    /// NextReward restarts the first three tweens for every reward it shows, while hiding resets
    /// only the first two, so the array needs at least three entries.
    /// </summary>
    [SerializeField, Header("Reward")]
    private UITweener[] m_rewardTweens;

    /// <summary>
    /// The reward label.
    /// </summary>
    [SerializeField]
    private UILabel m_rewardLabel;

    /// <summary>
    /// The double.
    /// </summary>
    [SerializeField]
    private UILabel m_double;

    /// <summary>
    /// The reward counter label.
    /// </summary>
    [SerializeField]
    private UILabel m_rewardCounterLabel;

    /// <summary>
    /// The reward sprite.
    /// </summary>
    [SerializeField]
    private UISprite m_rewardSprite;

    #endregion

    #region Sound

    /// <summary>
    /// The clips.
    /// </summary>
    [SerializeField, Header("Sound")]
    private AudioClip[] m_clips;
     
    #endregion

    /// <summary>
    /// The rewards.
    /// </summary>
    private Dictionary<string, int> m_rewards = new Dictionary<string, int>();

    /// <summary>
    /// The timer.
    /// </summary>
    private GameTimer m_timer;

    /// <summary>
    /// The source.
    /// </summary>
    private AudioSource m_source;

    /// <summary>
    /// The in screen.
    /// </summary>
    private bool m_inScreen;

    /// <summary>
    /// The opened.
    /// </summary>
    private bool m_opened;

    /// <summary>
    /// The reward in tween.
    /// </summary>
    private bool m_rewardInTween;

    /// <summary>
    /// The interval.
    /// </summary>
    private float m_interval;

    /// <summary>
    /// Gets a value indicating whether this instance is visible.
    /// </summary>
    /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
    public bool inScreen
    {
        get
        {
            return m_inScreen;
        }
    }

    /// <summary>
    /// The drops.
    /// </summary>
    private FreeChestDropData.FreeChestDrop[] m_drops;

    /// <summary>
    /// The index of the drop.
    /// </summary>
    private byte m_dropIndex;
 
    /// <summary>
    /// The video watched.
    /// </summary>
    public bool videoWatched;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake ()
    {
        InitSinglenton(false);

        m_tapLabel.text = Localization.Get("STR_TAP_TO_OPEN");
        m_source = GetComponent<AudioSource>();
        // NextReward plays this source once per reward shown, so the first clip is the reward
        // sound and m_clips must not be empty.
        m_source.clip = m_clips[0];
        // The screen starts hidden, and only Display(true) activates it again.
        gameObject.SetActive(false);
        m_double.text = Localization.Get("STR_DOUBLEREWARDS");
    }

    /// <summary>
    /// Raises the reward tween end event.
    /// </summary>
    public void OnRewardTweenEnd()
    {
        // Until this runs, OpenChest ignores taps, so it must be called for the next reward to
        // appear; the label ends fully opaque whatever alpha the tween left.
        m_rewardInTween = false;
        m_rewardLabel.alpha = 1f;
    }

    /// <summary>
    /// Plaies the animation.
    /// </summary>
    /// <returns>The animation.</returns>
    /// <param name="anim">Animator.</param>
    /// <param name="animName">Name.</param>
    /// <param name="onComplete">On complete.</param>
    private IEnumerator PlayAnimation(Animator anim, string animName, System.Action onComplete)
    {
        anim.Play(animName);
        // The animator reports a newly played state only after an update, so the checks start a
        // frame later.
        yield return null;

        // Waits until the requested state is current on layer 0, since a transition may still be
        // leaving the previous state.
        while (!anim.GetCurrentAnimatorStateInfo(0).IsName(animName))
        {
            yield return null;
        }

        // normalizedTime reaches 1 at the end of the clip's first loop, so this waits for one full
        // play.
        while (anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        // If the animator is mid-transition at that moment, the callback is skipped and never
        // runs.
        if (onComplete != null && !anim.IsInTransition(0))
        {
            onComplete.Fire();
        }
    }

    /// <summary>
    /// Display the specified visible.
    /// </summary>
    /// <param name="visible">If set to <c>true</c> visible.</param>
    public void Display(bool visible)
    {
        // The timer is looked up again on every call and kept for OpenChest, which does nothing
        // while it is null.
        m_timer = GameTimerManager.instance.GetTimer("freeChest");
        // Nothing changes when the screen is already in the requested state, when the timer is
        // missing, or when showing is asked for with no charge left; hiding needs no charge.
        if (inScreen == visible || m_timer == null || (visible && m_timer.value <= 0))
        {
            return;
        }

        m_inScreen = visible;
        gameObject.SetActive(m_inScreen);
        if (!visible)
        {
            // Hiding rewinds the chest and the first two reward tweens, so the next showing starts
            // from the closed pose.
            m_chestAnimator.Play("idle");
            m_rewardTweens[0].ResetToBeginning();
            m_rewardTweens[1].ResetToBeginning();
        }
        else
        {
            m_chestAnimator.Play("idle");

            m_tapLabel.gameObject.SetActive(true);
            // The double-rewards button appears only when Constants.ADS_BUTTON is true.
            m_double.transform.parent.gameObject.SetActive(Constants.ADS_BUTTON);
            m_rewardLabel.alpha = 0f;
            m_rewardCounterLabel.text = string.Empty;

            // Each showing starts unopened and undoubled, so a video must be watched after
            // Display(true) and before the first tap for its doubling to apply.
            m_opened = videoWatched = false;
        }
    }

    /// <summary>
    /// Opens the chest.
    /// </summary>
    public void OpenChest()
    {
        if (m_timer != null)
        {
            // This branch needs an unopened chest and at least one charge; any other tap goes to
            // stepping through rewards.
            if (m_opened == false && m_timer.value >= 1)
            {
                // The chest counts as opened from this tap, so a second tap during the open
                // animation neither spends another charge nor pays out again.
                m_opened = m_rewardInTween = true;
                m_timer.Add(-1);

                var m_database = GameDataManager.GetDataBase<FreeChestDropData>();
                // Rewards from an earlier opening are dropped before the new roll.
                m_rewards.Clear();

                byte m_tierIndex = 0;
                var m_index = 0;
                // amount is the number of rewards to grant; the loop ends only when that many have
                // been granted.
                var m_dropsAmount = m_database.amount;
                while (m_index < m_dropsAmount)
                {
                    // m_tierIndex counts loop passes: pass 0 tries gold, pass 1 tries gems and
                    // every later pass tries a store drop, so gold and gems can each drop at most
                    // once.
                    if (m_tierIndex == 0)
                    {
                        var m_goldDrop = m_database.data[m_tierIndex];
                        // Weights the drop's rate against its complement, e.g. rate 30 gives {30,
                        // 70}, and a rate over 100 gives {rate, 0}.
                        var m_goldDropComboRate = new float[]
                        {
                            m_goldDrop.rate,
                            Mathf.Clamp(100 - m_goldDrop.rate, 0, 100)
                        };

                        // A result of 0 means the first weight, the drop itself, was picked; a
                        // miss grants nothing and the pass is spent.
                        if (Loot.LootMath.GetDropRate(1000, m_goldDropComboRate) == 0)
                        {
                            // Random.Range with ints excludes max, so the roll runs from min to
                            // max - 1 and is doubled after a video; the amount is credited to the
                            // profile at once.
                            m_rewards.Add("gold", Random.Range((int)m_goldDrop.min, (int)m_goldDrop.max) * (videoWatched ? 2 : 1));// Dropped Gold
                            Profile.AddGold(m_rewards["gold"], true, false);
                            ++m_index;
                        }
                    }
                    else if (m_tierIndex == 1)
                    {
                        var m_gemDrop = m_database.data[m_tierIndex];
                        var m_gemDropComboRate = new float[]
                        {
                            m_gemDrop.rate,
                            Mathf.Clamp(100 - m_gemDrop.rate, 0, 100)
                        };

                        if (Loot.LootMath.GetDropRate(1000, m_gemDropComboRate) == 0)
                        {
                            // The same roll and credit as gold, for gems.
                            m_rewards.Add("gem", Random.Range((int)m_gemDrop.min, (int)m_gemDrop.max) * (videoWatched ? 2 : 1));// Dropped Gems
                            Profile.AddGem(m_rewards["gem"], true, false);
                            ++m_index;
                        }
                    }
                    else
                    {
                        // Store Drop
                        var m_roundrobin = new float[m_database.data.Length - 2];
                        // Store drops are weighted by the rates of every data entry after the
                        // first two.
                        for (int i = 0, count = m_database.data.Length - 2; i < count; i++)
                        {
                            m_roundrobin[i] = m_database.data[i + 2].rate;
                        }

                        // the first to indexes are from gold and gem
                        var m_storeDropIndex = Loot.LootMath.GetDropRate(1000, m_roundrobin) + 2;
                        // The picked index is shifted by 2 back into data, e.g. a pick of 0 is
                        // data[2].
                        var m_Drop = m_database.data[m_storeDropIndex];
                        // Only type 1 entries that resolve to a store item count toward amount;
                        // any other pick is a wasted pass.
                        if (m_database.data[m_storeDropIndex].type == 1)
                        {

                            StoreItem m_storeItem = StoreItem.GetItem(m_Drop.id);
                            if (m_storeItem != null)
                            {
                                var m_amount = Random.Range((int)m_Drop.min, (int)m_Drop.max) * (videoWatched ? 2 : 1);
                                // The same store item can be picked on several passes, so its
                                // amounts are summed under one key.
                                if (m_rewards.ContainsKey(m_Drop.id))
                                {
                                    m_rewards[m_Drop.id] += m_amount;
                                }
                                else
                                {
                                    m_rewards.Add(m_Drop.id, m_amount);
                                }

                                switch (m_storeItem.type)
                                {
                                    case StoreItem.ItemType.Consumable:
                                        // Consumable counts live in PlayerPrefs under the item's
                                        // key and reach disk through the Save after the loop.
                                        var m_playerPrefsPower = PlayerPrefs.GetInt(m_storeItem.itemQtKey) + m_amount;
                                        PlayerPrefs.SetInt(m_storeItem.itemQtKey, m_playerPrefsPower);

                                        m_storeItem.UpdateQtLabels();
                                        break;
                                    case StoreItem.ItemType.ForgeStone:
                                        Profile.AddMaterial(m_storeItem.forgeStoneType, m_amount);
                                        Profile.SaveMaterial();
                                        m_storeItem.UpdateQtLabels();
                                        break;
                                }

                                ++m_index;
                            }
                        }
                    }

                    ++m_tierIndex;
                }

                PlayerPrefs.Save();

                // The double button and tap hint stay hidden for the rest of this showing.
                m_double.transform.parent.gameObject.SetActive(false);
                m_tapLabel.gameObject.SetActive(false);
                StartCoroutine(
                    PlayAnimation(
                        m_chestAnimator,
                        "open",
                        delegate()
                        {
                            // RequireReceiver makes Unity log an error if nothing on the found
                            // object handles UpdateGoldUI.
                            GameObject m_gameObject = GameObject.Find("_Main Camera");
                            if (m_gameObject != null)
                            {
                                m_gameObject.SendMessage("UpdateGoldUI", SendMessageOptions.RequireReceiver);
                            }
                            m_opened = true;
                            // Shows the first reward; later ones appear on further taps.
                            m_dropIndex = 0;
                            NextReward();
                        }
                    )
                );
            }
            else
            {
                // m_rewardInTween was set when the chest opened, so taps are ignored until
                // OnRewardTweenEnd clears it.
                if (m_rewardInTween)
                {
                    return;
                }

                // After the last reward has been shown, the next tap hides the screen and clears
                // the list.
                if (!NextReward())
                {
                    Display(false);
                    m_rewards.Clear();
                }
            }
        }
    }

    /// <summary>
    /// The double rewards button: a watched video doubles the drops of the next opening.
    /// </summary>
    public void DoubleRewards()
    {
        AdsManager.ShowRewardedAds();
    }

    /// <summary>
    /// Nexts the reward.
    /// </summary>
    /// <returns><c>true</c>, if reward was nexted, <c>false</c> otherwise.</returns>
    private bool NextReward()
    {
        // Returns false once m_dropIndex has passed the last reward, which also covers an empty
        // list.
        if (m_dropIndex < 0 || m_dropIndex > m_rewards.Count - 1)
        {
            return false;
        }

        m_source.Play();
        m_rewardInTween = true;

        m_rewardTweens[0].ResetToBeginning();
        m_rewardTweens[0].PlayForward();

        m_rewardTweens[1].ResetToBeginning();
        m_rewardTweens[1].PlayForward();

        m_rewardTweens[2].ResetToBeginning();
        m_rewardTweens[2].PlayForward();

        // Shows how many rewards remain after this one, e.g. with 3 rewards the first shows "2x"
        // and the last "0x".
        m_rewardCounterLabel.text = (m_rewards.Count - m_dropIndex - 1).ToString() + "x";
        m_rewardLabel.alpha = 0f;

        // Key and value are taken at the same position, so they pair as one entry.
        string m_currentKey = m_rewards.Keys.ElementAt(m_dropIndex);
        int m_currentValue = m_rewards.Values.ElementAt(m_dropIndex);

        if (m_currentKey.Equals("gold"))
        {
            m_rewardSprite.spriteName = "icon_coin";
            // After a video every stored amount is even, so halving splits it exactly into base
            // and bonus, e.g. 100 gold shows "+50 (+50)" with the bonus in green NGUI color
            // markup.
            m_rewardLabel.text = "+" + (!videoWatched ? m_currentValue.ToString() : ((m_currentValue / 2).ToString()+ " [00ff00](+" + (m_currentValue / 2) + ")[-]")) + "  " + Localization.Get("STR_IAP_GOLD_GENERAL");
        }
        else if (m_currentKey.Equals("gem"))
        {
            m_rewardSprite.spriteName = "icon_gem";
            m_rewardLabel.text = "+" + (!videoWatched ? m_currentValue.ToString() : ((m_currentValue / 2).ToString() + " [00ff00] (+" + (m_currentValue / 2) + ")[-]")) + "  " + Localization.Get("STR_IAP_GEMS_GENERAL");

        }
        else
        {
            var m_item = StoreItem.GetItem(m_currentKey);
            // Store items take their icon by id from IconDictionary and their name from the store
            // item's label.
            m_rewardSprite.spriteName = IconDictionary.consumableID_IconsDct[m_currentKey];
            m_rewardLabel.text = "+" + (!videoWatched ? m_currentValue.ToString() : ((m_currentValue / 2).ToString() + " [00ff00] (+" + (m_currentValue / 2) + ")[-]")) + "  " + m_item.itemNameTarget.text;
        }

        // Moves on to the reward for the following tap.
        ++m_dropIndex;

        return true;
    }
}
