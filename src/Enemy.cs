using UnityEngine;

/// <summary>
/// On enemy and boss prefabs: readied by Init each time it is taken from a pool.
/// </summary>
public class Enemy : MonoBehaviour
{
  public bool initialized;
  public int inits;
  public bool isBoss;

  public void Init() {
    initialized = true;
    inits++;
  }

  public void SetBoss(bool boss) {
    isBoss = boss;
  }
}
