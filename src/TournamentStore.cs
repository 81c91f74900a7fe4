using System.Collections;
using UnityEngine;

/// <summary>
/// The screen before a survival or tournament run: the rewards tab, the equipment draw tab, and the
/// play button that appears once items are drawn.
/// </summary>
public class TournamentStore : MonoBehaviour
{
	public enum TOURNAMENT_STORE_TABS
	{
		Rewards,
		EquipDraw
	}

	public RewardsScreen rewardsScreen;
	public EquipDraw equipDraw;
	public GameObject rewardsTab;
	public GameObject equipDrawTab;
	public GameObject playButton;
	public GameObject loadingUI;

	/// <summary>
	/// A draw locked from an earlier session is kept (EquipDraw.Init restores it and shows the
	/// play button); otherwise a fresh draw is prepared. The prepared screen is shown.
	/// </summary>
	public void Init()
	{
		rewardsScreen.Init();
		playButton.SetActive(false);
		loadingUI.SetActive(false);
		if (PlayerPrefs.GetInt(Constants.TOURNAMENT_DRAW_LOCKED_KEY, 0) != 1)
		{
			equipDraw.PrepareDraw();
		}
		equipDraw.Init();
		gameObject.SetActive(true);
	}

	public void ShowTournamentStoreTab(TOURNAMENT_STORE_TABS tab)
	{
		rewardsTab.SetActive(tab == TOURNAMENT_STORE_TABS.Rewards);
		equipDrawTab.SetActive(tab == TOURNAMENT_STORE_TABS.EquipDraw);
	}

	public void ActivatePlayButton()
	{
		playButton.SetActive(true);
	}

	/// <summary>
	/// Shows the loading UI for a frame, equips the drawn items, and starts the run. The store is
	/// hidden first: TournamentStart calls Replay, which starts this again, while it is active.
	/// </summary>
	public IEnumerator EquipDrawAndPlay()
	{
		loadingUI.SetActive(true);
		yield return null;
		equipDraw.EquipDrawnItems();
		gameObject.SetActive(false);
		GameObject.Find("Tournament").GetComponent<TournamentManager>().TournamentStart();
	}
}
