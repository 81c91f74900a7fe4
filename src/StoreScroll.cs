/*
 * Moves a store scroll panel so that a chosen category section comes into view, by springing the
 * panel to a stored horizontal offset. Awake reads the offsets for five categories from named
 * scene objects, while the gold and gem offsets are looked up each time they are requested.
 * SnapToSequence steps through a list of transforms using a counter kept in PlayerPrefs. It
 * springs to the chosen transform after a delay, running time at scale 1 during the wait and
 * setting it to 0 afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoreScroll : MonoBehaviour {
    
	UIScrollView panel;
	Vector3 position = new Vector3(-8165.266f, 0, -47.86f);
	float hardness = 5f;
    /// <summary>
    /// Slots 0 (gold) and 1 (gem) are filled by their snap methods; slots 2 to 6 are filled in
    /// Awake.
    /// </summary>
    float[] snapPositions = new float[7];
	bool updated = false;
	public GameObject lastItem;
    public GameObject[] iapCards;
	public Transform[] snapSequentialItemsPositions = new Transform[6];

	// Use this for initialization
	void Awake () {
		panel = this.gameObject.GetComponent<UIScrollView>();
        // The offset is -(x - 5), so an item at local x 1205 gives -1200, shifting the panel left
        // by that amount.
        snapPositions[2] = (GameObject.Find("000Consumable01").transform.localPosition.x-5)*-1;
        snapPositions[3] = (GameObject.Find("000Material01").transform.localPosition.x-5)*-1;
        snapPositions[4] = (GameObject.Find("02Accessory01").transform.localPosition.x-5)*-1;
        snapPositions[5] = (GameObject.Find("00Weapon00").transform.localPosition.x-5)*-1;
        snapPositions[6] = (GameObject.Find("01Armor01").transform.localPosition.x-5)*-1;

        // In VERSION3 every entry of iapCards is hidden.
        if (Constants.IAP_VERSION == Constants.IAP_VERSIONS.VERSION3)
        {
            for (int i = 0; i < iapCards.Length; i++)
            {
                iapCards[i].SetActive(false);
            }
        }
	}
	
    public void SnapToGold () {
        // The gold target depends on the IAP version, so it is found at call time and not cached
        // in Awake.
        snapPositions[0] = (Constants.IAP_VERSION == Constants.IAP_VERSIONS.VERSION3) ? (GameObject.Find("04GoldForGems01").transform.localPosition.x - 5) * -1 : (GameObject.Find("04Gold01").transform.localPosition.x - 5) * -1;
        position = new Vector3(snapPositions[0], -240, -47.86f);
        SpringPanel.Begin (this.panel.gameObject, position, hardness);
    }

    public void SnapToGem () {
        snapPositions[1] = (GameObject.Find("05Gems01").transform.localPosition.x-5)*-1;
        position = new Vector3(snapPositions[1], -240, -47.86f);
        SpringPanel.Begin (this.panel.gameObject, position, hardness);
    }

    public void SnapToPotions () {
        position = new Vector3(snapPositions[2], -240, -47.86f);
        SpringPanel.Begin (this.panel.gameObject, position, hardness);
    }

    public void SnapToElements () {
        position = new Vector3(snapPositions[3], -240, -47.86f);
        SpringPanel.Begin (this.panel.gameObject, position, hardness);
    }

    public void SnapToPermanentItems () {
        position = new Vector3(snapPositions[4], -240, -47.86f);
        SpringPanel.Begin (this.panel.gameObject, position, hardness);
    }

    public void SnapToWeapons () {
        position = new Vector3(snapPositions[5], -240, -47.86f);
        SpringPanel.Begin (this.panel.gameObject, position, hardness);
    }

    public void SnapToArmor () {
        position = new Vector3(snapPositions[6], -240, -47.86f);
        SpringPanel.Begin (this.panel.gameObject, position, hardness);
    }

	public void SnapToSequence (bool fromGame) {
		SEQUENCES sequence = fromGame ? SEQUENCES.fromGame : SEQUENCES.fromStore;
        int focusSequence = PlayerPrefs.GetInt(sequence + "Sequence", 0);
        // The enum value sets the cycle length: fromStore (5) gives 0,1,2,3,4,0…, while fromGame
        // (1) never passes 0 <= 0 - 1 and always stays at 0.
        int newFocus = focusSequence + 1 <= ((int)sequence)-1 ? focusSequence + 1 : 0;
        PlayerPrefs.SetInt(sequence + "Sequence", newFocus);

		// The index is the value read before the increment, so the first call uses entry 0.
		position = new Vector3(-(snapSequentialItemsPositions[focusSequence].localPosition.x - 5), -240, -47.86f);
		StartCoroutine(SnapWithDelay(position, (sequence == SEQUENCES.fromStore) ? 0.25f : 0f));
	}

	/// <summary>
	/// WaitForSeconds counts scaled time, so timeScale is forced to 1 for the wait to finish; the
	/// scene is paused again once the spring starts.
	/// </summary>
	public IEnumerator SnapWithDelay (Vector3 position, float delay) {
		Time.timeScale = 1f;
		yield return new WaitForSeconds(delay);
        SpringPanel.Begin (this.gameObject, position, hardness);
		Time.timeScale = 0f;
	}

	public enum SEQUENCES {
		fromStore = 5,
		fromGame = 1
	}
}
