/*
 * On the first LateUpdate after each enable, turns the referenced object off and on once, so that
 * it runs its enable logic again.
 */
using UnityEngine;

public class TextCorrectorapFont : MonoBehaviour
{
    void OnEnable()
    {
        updated = false;
    }
    void LateUpdate()
    {
        if (updated)
        {
            return;
        }
        updated = true;
        go.SetActive(false);
        go.SetActive(true);
    }

    bool updated = false;

    [SerializeField]
    private GameObject go;
}
