/*
 * Sends the stairs-discovered and stairs-closed play events at most once each per instance, and
 * only while the tutorial is on. A call made with the tutorial off does not use up the one send.
 */
using UnityEngine;

public class StairsExit2 : MonoBehaviour {
  bool m_sendDiscoveredEvent = true;
  bool m_sendClosedEvent = true;

  void SendEventStairs(bool opened){
    if( !TutorialController.tutorialOn ) return;
    if( opened )
    {
      if( m_sendDiscoveredEvent )
      {
        PlayEvents.IncrementEvent("YOUR_PLAY_EVENT_ID_STAIRS_DISCOVERED");
        m_sendDiscoveredEvent = false;
      }
    }
    else
    {
      if( m_sendClosedEvent )
      {
        PlayEvents.IncrementEvent("YOUR_PLAY_EVENT_ID_STAIRS_CLOSED");
        m_sendClosedEvent = false;
      }
    }
  }

}
