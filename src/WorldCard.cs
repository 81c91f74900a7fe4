/*
 * Shows one world's level card. Each level button is labelled and unlocked when the previous level
 * has at least one saved star, with star counts read from DungeonManager, and the world's total is
 * written to PlayerPrefs. Start resolves the world index and the child grid before the first
 * PopulateGrid, and Update repeats PopulateGrid every frame.
 */
using UnityEngine;

public class WorldCard : MonoBehaviour {

	public GameObject buttonUnlocked;
	public GameObject buttonLocked;
	public UIScrollView draggablePanel;
	public UIGrid levelGrid;
	public UILabel worldName;
	public UISprite lockedSprite;
	public DungeonManager dungeonMgr;

	public GameObject dungeon;
	public int worldCount;
	public int dungeonCount;
	public int totalStars;
	public int worldIndex;
	
	// Use this for initialization
	void Start () {

		draggablePanel = gameObject.transform.parent.parent.GetComponent<UIScrollView>();
		dungeon = GameObject.Find("Dungeon");
		dungeonMgr = dungeon.GetComponent<DungeonManager>();
		worldCount = dungeon.GetComponent<DungeonManager>().worldsTextAsset.Length;
		// The world index is the second character of the object name minus one, so a name whose
		// second character is 3 gives index 2; a non-digit there makes int.Parse throw.
		worldIndex = (int.Parse(gameObject.name.Substring(1,1))-1);
		levelGrid = transform.FindChild("Card").FindChild("Grid_level").GetComponent<UIGrid>();
		UpdateWorldInfo();
		PopulateGrid();
	
	}
	
	// Update is called once per frame
	void Update () {
		PopulateGrid();
	}

	void OnEnable()
	{
	}

	/// <summary>
	/// Sums the saved stars of every level in this world and also keeps the sum in totalStars.
	/// </summary>
	public int GetTotalWorldStars(){	
		totalStars = 0;
		for (int i = 0; i < Constants.MAX_LEVELS; i++)
		{
			totalStars += dungeon.GetComponent<DungeonManager>().GetLevelSave(i, worldIndex);
		}

		return totalStars;
	}

	/// <summary>
	/// Level 1 is always active; level i+1 unlocks only when level i has more than 0 saved stars.
	/// Children are found by name, e.g. i = 2 looks for 03.levelButton_03.
	/// </summary>
	public void PopulateGrid()
	{
		for (int i = 0; i < Constants.MAX_LEVELS; i++)
		{
			if (i == 0)
			{
				levelGrid.transform.FindChild("0"+(i+1) +".levelButton_0" + (i+1)).FindChild("Label").GetComponent<UILabel>().text = "0" + (i+1);
				levelGrid.transform.FindChild("0"+(i+1) +".levelButton_0" + (i+1)).GetComponent<LevelButton>().SetButtonActive();
				levelGrid.transform.FindChild("0"+(i+1) +".levelButton_0" + (i+1)).GetComponent<LevelButton>().AddStars(dungeon.GetComponent<DungeonManager>().GetLevelSave(i, worldIndex));
			}

			if (i>0){
			if ( dungeon.GetComponent<DungeonManager>().GetLevelSave(i-1, worldIndex) > 0){ //se  estiver salvo com stars maior que 0
					levelGrid.transform.FindChild("0"+(i+1) +".levelButton_0" + (i+1)).FindChild("Label").GetComponent<UILabel>().text = "0" + (i+1);
					levelGrid.transform.FindChild("0"+(i+1) +".levelButton_0" + (i+1)).GetComponent<LevelButton>().SetButtonActive();
					levelGrid.transform.FindChild("0"+(i+1) +".levelButton_0" + (i+1)).GetComponent<LevelButton>().AddStars(dungeon.GetComponent<DungeonManager>().GetLevelSave(i, worldIndex));
				}
				else {
					levelGrid.transform.FindChild("0"+(i+1) +".levelButton_0" + (i+1)).GetComponent<LevelButton>().SetButtonInactive();
				}
			}
		}
		PlayerPrefs.SetInt("world"+worldIndex+"_stars", GetTotalWorldStars());

		PlayerPrefs.Save();
		// The format pads to two digits and appends a literal /24, so 7 stars shows as 07/24.
		transform.FindChild("Card").FindChild("label_level_stars").GetComponent<UILabel>().text = GetTotalWorldStars().ToString("00/24");
	}

	void UpdateWorldInfo(){
		
		worldName = transform.FindChild("Card").FindChild("label_world_name").GetComponent<UILabel>();
		worldName.text = dungeon.GetComponent<DungeonManager>().GetWorldName(worldIndex);
	}
}
