/*
 * Controls one card in a dragged world list and fills a shared level grid, found by the name
 * LevelGrid, while this card is the selected world. A world counts as unlocked when WorldGrid's
 * star total reaches DungeonManager's stars-needed value; Update checks this again every frame and
 * restyles the card only when the answer changes. Clicking an unlocked card saves it as the last
 * world, and Start selects that world again next time, scrolling the list to it and restoring the
 * last level.
 */
using UnityEngine;

public class WorldCard2 : MonoBehaviour {

	public UIScrollView draggablePanel;
	public UIGrid levelGrid;
	public UILabel worldName;
	public UILabel totalStarsLabel;
	public WorldGrid worldGrid;
	public DungeonManager dungeonMgr;
	public GameObject dungeon;
	public int worldCount;
	public int dungeonCount;
	public int totalStars;
	public int worldIndex;
	public GameObject border;
	public GameObject background;
	public UISprite lockedSprite;
	public UILabel lockedText;
	public UISprite starSprite;
	public UISprite lockedBar;
	/// <summary>
	/// Mirrors the last SetWorldUnlocked call, so Update can act only when the lock state changes.
	/// </summary>
	public bool worldUnlocked;
	public int starsNeeded;
	public int totalStarsOwned;
	bool worldSelected;
	public int levelsUnlocked;
	
	// Use this for initialization
	void Start () {

		draggablePanel = gameObject.transform.parent.parent.GetComponent<UIScrollView>();
		dungeon = GameObject.Find("Dungeon");
		dungeonMgr = dungeon.GetComponent<DungeonManager>();
		worldCount = ((dungeon.GetComponent<DungeonManager>().worldsTextAsset.Length) -1);
		worldIndex = (int.Parse(gameObject.name.Substring(1,1))-1);
		worldGrid = gameObject.transform.parent.GetComponent<WorldGrid>();
		levelGrid = GameObject.Find("LevelGrid").GetComponent<UIGrid>();
		if (dungeon.GetComponent<DungeonManager>().GetStarsNeeded(worldIndex) <= worldGrid.totalStars)
		{
			SetWorldUnlocked(true);
		}
		else
		{
			SetWorldUnlocked(false);
		}
		background.GetComponent<UISprite>().spriteName = "world" + (worldIndex + 1);
		UpdateWorldInfo();


		// The card whose index matches the saved lastWorldIndex (0 if none is saved) selects
		// itself on start.
		int worldToSelect = PlayerPrefs.GetInt("lastWorldIndex", 0);

		if (worldIndex == worldToSelect)
		{
			SelectedCard();
		}
		
	}

	/// <summary>
	/// Unlocked cards show their star total and get button scaling; locked cards dim border and
	/// background, raise the lock sprite and bar above the rest, and show how many stars are
	/// missing.
	/// </summary>
	void SetWorldUnlocked(bool unlocked){
		if (unlocked)
		{
			worldUnlocked = true;
			lockedSprite.depth = 0;
			lockedText.text = string.Empty;
			totalStarsLabel.GetComponent<UILabel>().text = GetTotalWorldStars().ToString("00/24");
			starSprite.depth = 7;
			lockedBar.depth = 0;
			GetComponent<UIButtonScale>().enabled = true;
		}
		else
		{
			
			lockedBar.depth = 6;

			worldUnlocked = false;
			lockedSprite.depth = 7;

			// Missing stars are the requirement minus the owned total: needing 10 with 7 owned
			// gives 3 and the plural key, while 1 or less uses the singular key.
			int starsNeeded = dungeon.GetComponent<DungeonManager>().GetStarsNeeded(worldIndex) - worldGrid.totalStars;
			string key = (starsNeeded <= 1 ? "STR_LOCKED_STAR" : "STR_LOCKED_STARS");
			lockedText.text = string.Format(Localization.Get(key), starsNeeded);
			totalStarsLabel.text = string.Empty;
			starSprite.depth = 0;
			border.GetComponent<UISprite>().color = new Color(0.16f,0.16f,0.16f,1);
			background.GetComponent<UISprite>().color = new Color(0.4f,0.4f,0.4f,1);

			GetComponent<UIButtonScale>().enabled = false;

		}
	}
	
	// Update is called once per frame
	void Update () {
		if (dungeon.GetComponent<DungeonManager>().GetStarsNeeded(worldIndex) <= worldGrid.totalStars)
		{
			if (!worldUnlocked)
				SetWorldUnlocked(true);
		}
		else
		{
			if (worldUnlocked)
				SetWorldUnlocked(false);
		}

		// Only the selected card fills the level grid each frame; unlocked cards that are not
		// selected are dimmed.
		if (worldGrid.selectedWorldIndex != worldIndex)
		{
			if (worldUnlocked)
			{
				border.GetComponent<UISprite>().color = new Color(0.6f, 0.6f, 0.6f, 1);
				background.GetComponent<UISprite>().color = new Color(0.4f, 0.4f, 0.4f, 1);
			}
		}
		else
		{
			PopulateGrid();
		}
	}
	
	/// <summary>
	/// Saves the choice and resets the level to the first one, so the next Start opens this world
	/// at level 0.
	/// </summary>
	void OnClick(){
		if (worldUnlocked)
		{
			PlayerPrefs.SetInt("lastWorldIndex", worldIndex);
			PlayerPrefs.SetInt("lastLevelIndex", 0);
			PlayerPrefs.Save();
		}
	}
	
	void OnEnable()
	{
	}
	
	public int GetTotalWorldStars(){
		totalStars = 0;
		for (int i = 0; i < Constants.MAX_LEVELS; i++)
		{
			totalStars += dungeon.GetComponent<DungeonManager>().GetLevelSave(i, worldIndex);
		}

		return totalStars;
	}
	
	/// <summary>
	/// Level 1 is always active and each later level needs stars on the one before; the number of
	/// active buttons is saved together with the star total.
	/// </summary>
	public void PopulateGrid()
	{
			levelsUnlocked = 0;
		for (int i = 0; i < Constants.MAX_LEVELS; i++)
		{
			if (i == 0)
			{
				levelGrid.transform.FindChild("0"+(i+1) +".levelButton_0" + (i+1)).FindChild("Button").GetComponent<LevelButton2>().SetButtonActive();
				levelGrid.transform.FindChild("0"+(i+1) +".levelButton_0" + (i+1)).FindChild("Button").GetComponent<LevelButton2>().AddStars(dungeon.GetComponent<DungeonManager>().GetLevelSave(i, worldIndex));

				levelsUnlocked++;
			}
			if (i>0){
				if ( dungeon.GetComponent<DungeonManager>().GetLevelSave(i-1, worldIndex) > 0){ //se  estiver salvo com stars maior que 0
					levelGrid.transform.FindChild("0"+(i+1) +".levelButton_0" + (i+1)).FindChild("Button").GetComponent<LevelButton2>().SetButtonActive();
					levelGrid.transform.FindChild("0"+(i+1) +".levelButton_0" + (i+1)).FindChild("Button").GetComponent<LevelButton2>().AddStars(dungeon.GetComponent<DungeonManager>().GetLevelSave(i, worldIndex));

					levelsUnlocked++;
				}
				else {
					levelGrid.transform.FindChild("0"+(i+1) +".levelButton_0" + (i+1)).FindChild("Button").GetComponent<LevelButton2>().SetButtonInactive();
				}

			}
		}
		PlayerPrefs.SetInt("world"+worldIndex+"_levelsUnlocked", levelsUnlocked);
		PlayerPrefs.SetInt("world"+worldIndex+"_stars", GetTotalWorldStars());

		PlayerPrefs.Save();
	}

	void UpdateWorldInfo(){
		worldName = transform.FindChild("Card").FindChild("label_world_name").GetComponent<UILabel>();
		if (worldUnlocked)
		{
			totalStarsLabel.GetComponent<UILabel>().text = GetTotalWorldStars().ToString("00/24");
		}
		worldName.text = string.Empty;
	}

	void SelectedCard(){
		if (worldUnlocked)
		{
			// A world can pass the star test and still be locked by WorldGrid; in that case the
			// unlock popup is shown and the card is not selected.
			if (worldGrid.IsLockedWorld(worldIndex)) {
				worldGrid.ShowUnlockPopup();
				return;
			}

			worldSelected = true;
			border.GetComponent<UISprite>().color = Color.white;
			background.GetComponent<UISprite>().color = Color.white;
			worldGrid.SelectWorld(worldIndex);
			// The scroll target x is -localX + Screen.width/4, clamped to [-530, 5]: a card at x
			// 400 on a 1000-pixel screen gives -150, and one at 1000 on an 800-pixel screen gives
			// -800, clamped to -530. The y position is fixed at -112.
			SpringPanel.Begin(draggablePanel.gameObject, new Vector3(Mathf.Clamp(-(transform.localPosition.x) + Screen.width/4f, -530, 5), -112 , draggablePanel.transform.localPosition.z), 5);
			
			worldGrid.selectedWorldName.text = Localization.Get("STR_WORLD_NAME_0" + worldIndex);
			PopulateGrid();
			// The saved level is selected again only after PopulateGrid has set which buttons are
			// active.
			int lastLevelSelected = PlayerPrefs.GetInt("lastLevelIndex", 0);
			worldGrid.SelectLevel(lastLevelSelected);
		}
	}
}
