/*
 * Forwards a click on this object to CardManager.ResetAppearCard.
 */
using UnityEngine;

public class AppearCard : MonoBehaviour
{
    void OnClick()
    {
        UnitySingleton<CardManager>.Instance.ResetAppearCard();
    }
}
