using UnityEngine;

/// <summary>
/// The dungeon generator beside DungeonManager. Only its settings' kinds are used here: a dungeon's
/// size and how much its corridors turn.
/// </summary>
public class coDungeonGenerator : MonoBehaviour
{
	public enum enDungeonSize
	{
		Tiny,
		Small,
		Medium,
		Large,
		Huge
	}

	public enum enTwists
	{
		Straight,
		Minor,
		Major
	}
}
