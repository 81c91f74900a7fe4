using UnityEngine;

/// <summary>
/// Reports stairs-discovered and stairs-closed events during the tutorial, each at most once per
/// instance.
/// </summary>
public class StairsExit2 : MonoBehaviour {
  bool m_sendEventA = true;
  bool m_sendEventB = true;

  void SendEventStairs(bool opened){
    if( !TutorialController.tutorialOn ) return;
    if( opened )
    {
      if( m_sendEventA )
      {
        PlayEvents.IncrementEvent("YOUR_PLAY_EVENT_ID_STAIRS_DISCOVERED");
        m_sendEventA = false;
      }
    }
    else
    {
      if( m_sendEventB )
      {
        PlayEvents.IncrementEvent("YOUR_PLAY_EVENT_ID_STAIRS_CLOSED");
        m_sendEventB = false;
      }
    }
  }

}
