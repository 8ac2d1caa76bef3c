/*
 * Plays the button sound whenever Unity sends OnClick to this object.
 */
using UnityEngine;

public class UiButton : MonoBehaviour
{
    void OnClick()
    {
        SoundManager.Instance.PlayShot("uw_button");
    }
}
