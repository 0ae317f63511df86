/*
 * Adds a touch effect component if the scene lacks one and handles the Escape (back) key. The key
 * is ignored during the tutorial until its end popup is showing. Otherwise the topmost popup gets
 * the key; with no popup open, the game status decides between pausing gameplay, asking to exit
 * from the lobby, or running the result screen's escape action.
 */
using UnityEngine;

public class MainScene : MonoBehaviour
{
	static PopupMessage backPopupMsg;

	void Awake()
	{
		if (GetComponent<UITouchEffect>() == null)
		{
			gameObject.AddComponent<UITouchEffect>();
		}
	}

	void Update()
    {
		if (Input.GetKeyUp(KeyCode.Escape))
		{
            if (CardManager.Instance._tutorialManager._isTutorialOn && !CardManager.Instance._tutorialManager._tutorialEndPopupOn)
                return;

            UIPopupBase curPopup = UIPopupBase.CurrentPopup();
			if (curPopup != null)
			{
				curPopup.OnKeyBack();
			}
			else
			{
				OnBackKey();
			}
		}
	}

    void OnBackKey()
    {
        var stageManager = FindObjectOfType<StageManager>();

        switch ((GAME_STATUS)stageManager.CurrentState)
        {
            case GAME_STATUS.GAMEPLAY:
                {
                    UnitySingleton<TopUI>.Instance.OnClickPause();
                }
                break;
            case GAME_STATUS.LOBBY:
                {
                    UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);

                    popup.PopupTitle = null;
                    popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("game_exit_msg");

                    popup.onPopupMessage = (popupBase) =>
                    {
                        // The popup is closed before its answer is checked. On Ok, notifications
                        // are registered and user data saved before the app quits.
                        UIPopupBase.Pop(popupBase);

                        if (popupBase.popupParam.msg == UIPopupMsg.Ok)
                        {
                            UnitySingleton<AppManager>.Instance.RegisterNotification();
                            UnitySingleton<AppManager>.Instance.UserInfoSave();

                            Application.Quit();
                        }
                    };
                }
                break;
            case GAME_STATUS.RESULT:
                {
                    UnitySingleton<UIResult>.Instance.ClickEscOkButton();
                }
                break;
        }
    }
}
