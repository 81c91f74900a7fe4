/*
 * Fades the screen out when the player enters this trigger, moves the player to the boss room's
 * PlayerSpawnPoint child, drops the map camera to height zero, tells the main camera
 * BossRoomEnter, fades back in and then shows tutorial 4. The boss room is read from
 * DungeonManager.instance only once, in Start, so later changes there are not seen.
 */
using UnityEngine;
using System.Collections;

public class BossTeleport : MonoBehaviour {

  GameObject globalsTarget;
  GameObject mapCamera;
  GameObject thePlayer;
  TutorialController tutorialCtrl;
  public GameObject screenFade;
  UITweener fadeTweener;
  Collider myCollider;
  GameObject bossRoom;

  void Start () {
    globalsTarget = GameObject.Find("_Main Camera");
    mapCamera = GameObject.Find("_MapCamera");
    thePlayer = GameObject.FindWithTag("Player");
    tutorialCtrl = GameObject.Find("Tutorial").GetComponent<TutorialController>();

    screenFade = GameObject.Find("ScreenFade");
    fadeTweener = screenFade.GetComponent<UITweener>();

    if(myCollider == null)
      myCollider = GetComponent<Collider>();


    bossRoom = DungeonManager.instance.bossRoom;
  }

  void OnTriggerEnter ( Collider other ){
    if(other.gameObject == thePlayer)
    {
      StartCoroutine(TeleportToBossRoom());
    }
  }

  public IEnumerator TeleportToBossRoom(){
    screenFade.SetActive(true);
    fadeTweener.Play(true);
    // Waiting the tween's duration lets the fade finish before the player is moved, which hides
    // the jump.
    yield return new WaitForSeconds(fadeTweener.duration);
    thePlayer.transform.position = bossRoom.transform.Find("PlayerSpawnPoint").position;
    mapCamera.transform.position = new Vector3(mapCamera.transform.position.x, 0.0f, mapCamera.transform.position.z);
    globalsTarget.SendMessage("BossRoomEnter");
    fadeTweener.Play(false);
    yield return new WaitForSeconds(fadeTweener.duration);
    tutorialCtrl.ShowTutorial(4);
  }
}
