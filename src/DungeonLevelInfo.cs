using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The current level's enemy prefabs, one array per stage, filled by DungeonManager.
/// </summary>
public static class DungeonLevelInfo
{
	public static List<GameObject[]> enemiesPrefabs = new List<GameObject[]>();
}
