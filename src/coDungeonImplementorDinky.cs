using UnityEngine;

/// <summary>
/// The dungeon generator's room builder; here it holds the exit and boss room prefabs that
/// DungeonManager picks.
/// </summary>
public class coDungeonImplementorDinky : MonoBehaviour
{
	public GameObject Exit;
	public GameObject BossRoom;
}
