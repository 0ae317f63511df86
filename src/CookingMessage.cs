/*
 * Static event hub: handlers register and unregister OnCookingEventDelegate callbacks, and
 * PushEventMessage passes one CookingEvent to all of them, doing nothing when none are registered.
 */
using UnityEngine;

public static class  CookingMessage
{
    private static event OnCookingEventDelegate cookingEvent;

    public static void AddEventCallcak(OnCookingEventDelegate callback)
    {
        cookingEvent += callback;
    }

    public static void RemoveEventCallcak(OnCookingEventDelegate callback)
    {
        cookingEvent -= callback;
    }

    public static void PushEventMessage(CookingEvent event_msg)
    {
        if (cookingEvent == null)
        {
            return;
        }
        cookingEvent(event_msg);
    }
}
