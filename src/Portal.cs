using UnityEngine;

/// <summary>
/// On "_portal" and in the boss room: keeps the level's goals and whether the exit is open.
/// </summary>
public class Portal : MonoBehaviour
{
  public bool open;
  public int completionTime;
  public int enemiesToKill;

  public void SetPortalOpen() {
    open = true;
  }

  public void LevelCompletionTimeReceiver(int seconds) {
    completionTime = seconds;
  }

  public void LevelEnemiesToKillReceiver(int count) {
    enemiesToKill = count;
  }
}
