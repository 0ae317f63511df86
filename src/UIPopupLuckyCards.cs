/*
 * Runs the lucky cards popup: a card reel and a bonus value reel spun together, buttons for a free
 * spin, a star-priced retry or closing, and five random guest figures that animate with the state.
 * A spin goes through PlaySpinProc, which picks both target indices, starts both reels and stores
 * the reward at once. OnSpinValueFinish stores the reward again from the centered rows, saves and
 * redraws the buttons. UIRefreshButton chooses the free, retry or closed layout from the user's
 * lucky card state. Closing after a free spin may open the shop for the won card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPopupLuckyCards : UIPopupBase
{
  private Transform transCache;

  private UISprite btn_ok;
  private UISprite btn_spin;
  private UISprite btn_retry;
  private UILabel btn_ok_label;
  private UILabel ui_retry_count;

  private UILuckyCardSpin ui_spin_card;
  private UILuckyValueSpin ui_spin_value;
  private GameObject _closeObj;
  private GameObject _fxObj;
  private UILabel _titlelabel;

  public Color ButtonColorEnable = new Color(0.654902f, 0.84313726f, 0.007843138f);
  public Color ButtonColorDisable = new Color(0.39215687f, 0.39215687f, 0.39215687f);

  /// <summary>
  /// Copied to each reel's speedStart before every spin. Speeds are per frame, and run times cover
  /// only the constant-speed phase before the slowdown.
  /// </summary>
  [SerializeField]
  private float SpinCardSpeed = -100f;
  [SerializeField]
  private float SpinCardRunTime = 3.5f;

  [SerializeField]
  private float SpinValueSpeed = 50f;
  [SerializeField]
  private float SpinValueRunTime = 6f;
  /// <summary>
  /// Also the wait in CheckSoundPlay, so the tick sound switches reels when the value reel starts
  /// moving.
  /// </summary>
  [SerializeField]
  private float SpinValueDelay = 1f;

  private AppManager appManager;

  private Transform[] _guestPoses;
  private CookGuest[] _guests;

  /// <summary>
  /// Set only by the spin button; ShowPopupCardSetting acts only when it is true.
  /// </summary>
  private bool _isPlaySpin;
  
  private IngameUIController _ingameUIController;

  public bool IsSpinPlaying
  {
    get
    {
      return ui_spin_card.IsPlaying || ui_spin_value.IsPlaying;
    }
  }

  #region InheritMethods

  protected override void OnAwake()
  {
    Init();
    UIRefreshButton(true);
  }

  public override bool OnKeyBack()
  {
    // Back is refused during a spin, and also while a free spin is available with the close button
    // hidden, so the user has to spin first.
    if (IsSpinPlaying || (appManager.UserLuckyCard.IsLuckySpinFree() && _closeObj.activeSelf == false))
    {
      return false;
    }

    // Passing nulls clears the label and callback that UIRefreshButton registered with the in-game
    // controller.
    _ingameUIController.SetLuckyPopupLabel(null, null);

    return base.OnKeyBack();
  }

  public override void OnCloseComplete()
  {
    ShowPopupCardSetting();
  }

  #endregion

  #region Init

  public void Init()
  {
    // transCache doubles as the done flag, so later calls return at once.
    if (transCache != null)
    {
      return;
    }

    _ingameUIController = GameObject.Find("UI Root/IngameUI").GetComponent<IngameUIController>();

    _isPlaySpin = false;

    appManager = UnitySingleton<AppManager>.Instance;
    transCache = base.transform;
    _titlelabel = transCache.Find("ui_bg/ui_title").GetComponent<UILabel>();
    _titlelabel.text = string.Format("★{0}★", UnitySingleton<DataManager>.Instance.GetGameText("luckycards"));
    btn_ok = transCache.Find("btn_group/btn_ok").GetComponent<UISprite>();
    btn_spin = transCache.Find("btn_group/btn_spin").GetComponent<UISprite>();
    btn_retry = transCache.Find("btn_group/btn_retry").GetComponent<UISprite>();
    btn_ok_label = btn_ok.transform.Find("Label").GetComponent<UILabel>();
    ui_retry_count = btn_retry.transform.Find("ui_count").GetComponent<UILabel>();
    ui_retry_count.text = string.Format("{0:N0}", UserLuckyCardData.LUCKY_STAR_COST);
    UIButtonEvent.Get(btn_ok.gameObject).onClick = OnClickBtnOK;
    UIButtonEvent.Get(btn_spin.gameObject).onClick = OnClickBtnSpin;
    UIButtonEvent.Get(btn_retry.gameObject).onClick = OnClickBtnRetry;

    ui_spin_card = transCache.Find("ui_spin_card").gameObject.AddComponent<UILuckyCardSpin>();
    ui_spin_card.Init();
    ui_spin_card.onFinish = OnSpinCardFinish;

    ui_spin_value = transCache.Find("ui_spin_value").gameObject.AddComponent<UILuckyValueSpin>();
    ui_spin_value.Init();
    ui_spin_value.onFinish = OnSpinValueFinish;

    _fxObj = transCache.Find("ui_spin_card/FxObj").gameObject;
    _closeObj = transCache.Find("btn_close").gameObject;

    // The close button and effect start visible only while a lucky card is already applying.
    if (appManager.UserLuckyCard.IsLuckyCardApplying())
    {
      _closeObj.SetActive(true);
      _fxObj.SetActive(true);
    }
    else
    {
      _closeObj.SetActive(false);
      _fxObj.SetActive(false);
    }

    SetGuest();
  }

  /// <summary>
  /// Opens the card shop for the card won by the spin
  /// </summary>
  private bool ShowPopupCardSetting()
  {
    var isOpen = false;

    if (_isPlaySpin)
    {
      // cardID is read as a deck kind. ALICE and OZ open the shop only when the card is owned; any
      // other card always opens it.
      switch ((CARD_DECK_KIND)appManager.UserLuckyCard.cardID)
      {
        case CARD_DECK_KIND.ALICE:
        case CARD_DECK_KIND.OZ:
          isOpen = appManager.IsOwnCard(appManager.UserLuckyCard.cardID);
          break;
        default:
          isOpen = true;
          break;
      }

      if (isOpen)
      {
        var popup = UIPopupBase.Push("ui_popup_shop", true) as UIPopupShop;
        popup.CanPurchaseCardOpden(appManager.UserLuckyCard.cardID);
        popup.onPopupMessage = (popupBase) =>
        {
          UIPopupBase.Pop(popupBase);
        };
      }
    }

    return isOpen;
  }

  private void SetGuest()
  {
    // The list is consumed below: each picked entry is removed, so no guest appears twice.
    var guests = UnitySingleton<DataManager>.Instance.GetLuckyCookGuestList();

    if (_guests == null)
    {
      _guests = new CookGuest[5];
    }

    if (_guestPoses == null)
    {
      _guestPoses = new Transform[5];
    }

    int rnd = 0;
    ExportCookGuest luckyGuest = null;
    GameObject obj = null;

    for (int i = 0; i < _guestPoses.Length; i++)
    {
      _guestPoses[i] = transCache.Find(string.Format("Guest/{0}", i));
      obj = null;
      // Retries with another random guest while the prefab fails to load. Once the list runs out,
      // the slot stays null, and SetGuestStatus skips null slots.
      while (null == obj && guests.Count > 0)
      {
        rnd = UnityEngine.Random.Range(0, guests.Count);
        luckyGuest = guests[rnd];

        obj = ResourceHelper.LoadResource<GameObject>(string.Format("Prefab/Guest/{0}", luckyGuest.res));

        guests.RemoveAt(rnd);
      }

      if (null != obj)
      {
        _guests[i] = UnityEngine.Object.Instantiate(obj).GetComponent<CookGuest>();
        _guests[i].Init();
        _guests[i].SetSpeed(1f);

        // Parented to the slot marker with zero local position and unit scale, so the guest sits
        // exactly on it.
        _guests[i].transCache.parent = _guestPoses[i];
        _guests[i].transCache.localPosition = Vector3.zero;
        _guests[i].transCache.localScale = Vector3.one;
      }
    }
  }
	
  private void SetGuestStatus(CookGuest.AnimationState aniState)
  {
    for (int i = 0; i < _guests.Length; i++)
    {
      if (_guests[i] != null)
      {
        _guests[i].SetAniState(aniState);
      }
    }
  }

  #endregion

  #region Button

  private void UIRefreshButton(bool is_start = false)
  {
    // Free spin layout: only the centered spin button shows, and the close button shows only if a
    // card is applying.
    if (appManager.UserLuckyCard.IsLuckySpinFree())
    {
      _closeObj.SetActive(appManager.UserLuckyCard.IsLuckyCardApplying());
      btn_ok.gameObject.SetActive(false);
      btn_spin.gameObject.SetActive(true);
      btn_retry.gameObject.SetActive(false);

      btn_spin.transform.SetLocalPosition(0f, 0f, 0f);

      SetButtionEnable(btn_spin, true);
      SetGuestStatus(CookGuest.AnimationState.Greeting);

      btn_ok_label.text = UnitySingleton<DataManager>.Instance.GetGameText("ok");
    }
    else if (is_start == false && appManager.UserLuckyCard.IsLuckySpinCharge())
    {
      btn_ok.gameObject.SetActive(true);
      btn_spin.gameObject.SetActive(false);
      btn_retry.gameObject.SetActive(true);

      btn_ok.transform.SetLocalPosition(-140f, 0f, 0f);
      btn_retry.transform.SetLocalPosition(140f, 0f, 0f);

      SetButtionEnable(btn_ok, true);
      SetButtionEnable(btn_retry, true);
      SetGuestStatus(CookGuest.AnimationState.Jump);

      btn_ok_label.text = UnitySingleton<DataManager>.Instance.GetGameText("ok");
    }
    else
    {
      btn_ok.gameObject.SetActive(true);
      btn_spin.gameObject.SetActive(false);
      btn_retry.gameObject.SetActive(false);

      btn_ok.transform.SetLocalPosition(0f, 0f, 0f);

      SetButtionEnable(btn_ok, true);
      SetGuestStatus(CookGuest.AnimationState.Idle);

      btn_ok_label.text = _ingameUIController.GetLuckyTimeString;

      _ingameUIController.SetLuckyPopupLabel(btn_ok_label, EndLuckyTime);
    }

    _ingameUIController.StopLuckyTimeProc();
    _ingameUIController.SetLuckyLabel();
  }

  public void EndLuckyTime()
  {
    btn_ok_label.text = UnitySingleton<DataManager>.Instance.GetGameText("ok");
  }
	
  private void SetButtionEnable(UISprite btn, bool is_enable)
  {
    // The sprite must carry a BoxCollider2D. Disabling the collider is what blocks clicks; the
    // color only shows the state.
    var collider = btn.GetComponent<BoxCollider2D>();

    btn.color = (is_enable == true) ? ButtonColorEnable : ButtonColorDisable;
    collider.enabled = is_enable;
  }

  private void OnClickBtnCancel()
  {
    PlaySoundBtnClick();
  }

  private void OnClickBtnOK()
  {
    _ingameUIController.SetLuckyPopupLabel(null, null);

    PlaySoundBtnClick();
    OnPopupCancel();

    UnitySingleton<TopUI>.Instance.StopMenuPurchaseParticle();
  }

  private void OnClickBtnSpin()
  {
    PlaySoundBtnClick();

    // PlaySpinProc returns false while either reel runs, so repeated taps do nothing.
    if (PlaySpinProc())
    {
      _isPlaySpin = true;
      _closeObj.SetActive(false);
      SetButtionEnable(btn_spin, false);
      SetGuestStatus(CookGuest.AnimationState.Idle);

      UnitySingleton<AppsFlyerManager>.Instance.SendEvent(APPSFLYER_EVENT.LUCKY_SPIN_PLAY);
    }
  }

  private void OnClickBtnRetry()
  {
    PlaySoundBtnClick();

    UIPopupItemValue popup = UIPopupBase.Push("ui_popup_itemvalue", true) as UIPopupItemValue;
    popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
    popup.PopupText = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("luckyretry"), UserLuckyCardData.LUCKY_STAR_COST);
    popup.ItemValue = string.Format("{0:N0}", UserLuckyCardData.LUCKY_STAR_COST);
    popup.onPopupMessage = (popupBase) =>
    {
      UIPopupBase.Pop(popupBase);

      if (popupBase.popupParam.msg == POPUP_MESSAGE.OK)
      {
        // Stars are checked only after confirmation; the shortfall passed on is the cost minus the
        // current stars.
        if (appManager.UserItem.star < UserLuckyCardData.LUCKY_STAR_COST)
        {
          ShowPopupStarLack(UserLuckyCardData.LUCKY_STAR_COST - appManager.UserItem.star);
          UnitySingleton<TopUI>.Instance.StopMenuPurchaseParticle();
        }
        else if (PlaySpinProc())
        {
          // Stars are charged only after PlaySpinProc has started the reels, so a refused spin
          // costs nothing.
          appManager.SetStarAdd(-UserLuckyCardData.LUCKY_STAR_COST, true);

          SetButtionEnable(btn_ok, false);
          SetButtionEnable(btn_retry, false);
          SetGuestStatus(CookGuest.AnimationState.Idle);
          _fxObj.SetActive(false);

          UnitySingleton<TopUI>.Instance.StopMenuPurchaseParticle();

          UnitySingleton<AppsFlyerManager>.Instance.SendEvent(APPSFLYER_EVENT.LUCKY_SPIN_PLAY_STAR);
        }
      }
    };
  }

  #endregion

  /// <summary>
  /// 별이 부족한 경우, 상점(별) 포팝업으로 이동 
  /// </summary>
  private void ShowPopupStarLack(int lack_count)
  {
    UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
    popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
    popup.PopupText = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("starnotenough"), lack_count);
    // Any message from the OK popup leads on to the shop, opened on the item tab and scrolled to
    // stars.
    popup.onPopupMessage = (popupBase) =>
    {
      UIPopupBase.Pop(popupBase);

      UIPopupShop shop_popup = UIPopupBase.Push("ui_popup_shop", true) as UIPopupShop;
      shop_popup.SetShopKind(SHOP_KIND.ITEM, true);
      shop_popup.FocusItemScroll(ITEM_SCROLL_FOCUS.STAR);
      shop_popup.onPopupMessage = (popupBase2) =>
      {
        UIPopupBase.Pop(popupBase2);
      };
    };
  }

  /// <summary>
  /// OnFinished 카드 스핀 애니 끝나고 호출
  /// </summary>
  private void OnSpinCardFinish(UILuckySpin spin)
  {
    // Runs when the card reel stops; the reward is recorded again only when the value reel
    // finishes.
    var item = ui_spin_card.SelectItem as UILuckyCardSpin.UILuckyCardItem;
    item.PlayAni();

    if (!appManager.IsOwnCard(item.cardDeckData.sid))
    {
      UnitySingleton<AppsFlyerManager>.Instance.SendEvent(APPSFLYER_EVENT.LUCKY_NO_CARD);
    }
  }

  /// <summary>
  /// OnFinished 벨류 스핀 애니 끝나고 호출
  /// </summary>
  private void OnSpinValueFinish(UILuckySpin spin)
  {
    var card_item = ui_spin_card.SelectItem as UILuckyCardSpin.UILuckyCardItem;
    var value_item = ui_spin_value.SelectItem as UILuckyValueSpin.UILuckyValueItem;

    // Stores the reward from the rows actually centered, replacing what PlaySpinProc stored from
    // the chosen indices.
    appManager.UserLuckyCard.SetLuckyCardItem(card_item.cardDeckData.sid, value_item.luckyBonusData.item, value_item.luckyBonusData.count);
    appManager.UserInfoSave();

    // false allows the retry layout when a charged spin is available.
    UIRefreshButton(false);
    SetGuestStatus(CookGuest.AnimationState.Jump);
    UnitySingleton<TopUI>.Instance.PlayMenuPurchaseParticle(true);
    _fxObj.SetActive(true);

    value_item.PlayAni();
  }
	
  private bool PlaySpinProc()
  {
    if (ui_spin_card.IsPlaying || ui_spin_value.IsPlaying)
    {
      return false;
    }

    // Stops the win animations of the previous result before the rows move again.
    if (null != ui_spin_card.SelectItem)
    {
      (ui_spin_card.SelectItem as UILuckyCardSpin.UILuckyCardItem).StopAni();
    }

    if (null != ui_spin_value.SelectItem)
    {
      (ui_spin_value.SelectItem as UILuckyValueSpin.UILuckyValueItem).StopAni();
    }

    StartCoroutine(CheckSoundPlay());

    ui_spin_card.speedStart = SpinCardSpeed;
    ui_spin_card.SetSpinRandomIndex();
    ui_spin_card.PlaySpin(SpinCardRunTime);

    ui_spin_value.speedStart = SpinValueSpeed;
    ui_spin_value.SetSpinRandomIndex();
    ui_spin_value.PlaySpin(SpinValueRunTime, SpinValueDelay);

    // Read after SetSpinRandomIndex, because the card reel reshuffles its list there and
    // SelectIndex refers to the new order.
    var card_deck = ui_spin_card.cardDesckList[ui_spin_card.SelectIndex];
    var luckBonus = ui_spin_value.luckyBonusList[ui_spin_value.SelectIndex];

    // The reward is saved as soon as the reels start, before either animation ends.
    appManager.UserLuckyCard.SetLuckyCardItem(card_deck.sid, luckBonus.item, luckBonus.count);
    appManager.UserInfoSave();

    return true;
  }

  private IEnumerator CheckSoundPlay()
  {
    // Only one reel ticks at a time: the card reel for the first SpinValueDelay seconds, then the
    // value reel, matching the value reel's start delay.
    ui_spin_card._canPlaySound = true;
    ui_spin_value._canPlaySound = false;

    yield return new WaitForSeconds(SpinValueDelay);

    ui_spin_card._canPlaySound = false;
    ui_spin_value._canPlaySound = true;
  }
}
