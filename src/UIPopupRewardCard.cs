/*
 * Shows a reward card popup. SetItemCard loads the card's front texture, name and description.
 * Pressing the button grants the card, saves, sends a card flying to the deck shop and then closes
 * with OK. On opening, the popup plays a sound and fills up to five guest slots with randomly
 * chosen, jumping guests. Init runs its setup only once, guarded by _transform, so SetItemCard
 * works whether it is called before or after OnAwake.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class UIPopupRewardCard : UIPopupBase 
{
    private Transform _transform;

    private UILabel ui_name;
    private UILabel ui_desc;

    // Card
    private Transform trans_card_front;
    private UITexture ui_card_front;

    private Transform[] _guestPoses;
    private CookGuest[] _guests;

    /// <summary>
    /// Card that a click grants. It stays 0 until SetItemCard is called.
    /// </summary>
    private int item_card_id = 0;

    /// <summary>
    /// Set on the first click, so the card is granted and the close sequence started only once.
    /// </summary>
    private bool _isClick = false;

    protected override void OnAwake()
    {
        base.OnAwake();
        Init();
    }

    private void Init()
    {
        if(_transform != null)
        {
            return;
        }

        _transform = transform;

        ui_name = _transform.Find("ui_bg/ui_name").GetComponent<UILabel>();
        ui_desc = _transform.Find("ui_bg/ui_desc").GetComponent<UILabel>();
        trans_card_front = _transform.Find("ItemCard/Front");
        ui_card_front = trans_card_front.GetComponent<UITexture>();

        _isClick = false;

        SetGuest();
    }

    public void SetItemCard(int card_id)
    {
        Init();
        item_card_id = card_id;
        // The front image is loaded from CardShop/<id>_SHOP_F, for example CardShop/12_SHOP_F for
        // id 12.
        ui_card_front.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}_SHOP_F", item_card_id));

        ui_name.text = UnitySingleton<DataManager>.Instance.GetCardName(item_card_id);
        ui_desc.text = UnitySingleton<DataManager>.Instance.GetCardDesc(item_card_id);
    }
    
    public void OnClickBtn()
    {
        if(_isClick)
        {
            return;
        }

        _isClick = true;

        UnitySingleton<AppManager>.Instance.PurchaseCardDeckId(item_card_id, true);
        UnitySingleton<AppManager>.Instance.UserInfoSave();
        StartCoroutine(DelayClose());
    }

    /// <summary>
    /// Spawns the flying card at the card front, headed for the deck shop position; its callback
    /// destroys it on arrival. The popup closes after 0.5 seconds without waiting for the flight to
    /// end.
    /// </summary>
    private IEnumerator DelayClose()
    {
        //Fx

        FlyingWelcomeCard _welcomeCard = GameObject.Instantiate<GameObject>(ResourceHelper.LoadResource<GameObject>("Prefab/ObjectPool/FlyingWelcome")).GetComponent<FlyingWelcomeCard>();
        Vector3 end = UnitySingleton<BotUI>.Instance._deckShopPos;;
        _welcomeCard.Init(trans_card_front, end, () => {
            GameObject.Destroy(_welcomeCard.gameObject);
            _welcomeCard = null;
        });
        _welcomeCard.SetCardId(item_card_id);

        yield return new WaitForSeconds(0.5f);

        OnPopupOk();
    }

    /// <summary>
    /// The back key claims the card just like the button does, then returns false.
    /// </summary>
    public override bool OnKeyBack()
    {
        OnClickBtn();

        return false;
    }

    /// <summary>
    /// Draws guests at random without repeats, because each drawn entry is removed from the list.
    /// An entry whose prefab fails to load is dropped and another is drawn. If the list runs out,
    /// the remaining slots stay empty.
    /// </summary>
    private void SetGuest()
    {
        UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.MENUOPEN_YEAH, 1f);

        List<ExportCookGuest> arr_guests = UnitySingleton<DataManager>.Instance.GetLuckyCookGuestList();

        if (_guests == null)
            _guests = new CookGuest[5];

        if (_guestPoses == null)
            _guestPoses = new Transform[5];

        int rndNum = 0;
        ExportCookGuest guestData = null;
        GameObject guestPrefab = null;

        for (int i = 0; i < _guestPoses.Length; ++i)
        {
            _guestPoses[i] = _transform.Find(string.Format("Guest/{0}", i));

            guestPrefab = null;
            while (null == guestPrefab && arr_guests.Count > 0)
            {
                rndNum = UnityEngine.Random.Range(0, arr_guests.Count);
                guestData = arr_guests[rndNum];

                guestPrefab = ResourceHelper.LoadResource<GameObject>(string.Format("Prefab/Guest/{0}", guestData.res));

                arr_guests.RemoveAt(rndNum);
            }

            if (null != guestPrefab)
            {
                _guests[i] = GameObject.Instantiate(guestPrefab).GetComponent<CookGuest>();
                _guests[i].Init();
                _guests[i].SetSpeed(1);

                // Each guest is parented to its slot and reset to the slot's origin at unit scale.
                _guests[i].transCache.parent = _guestPoses[i];
                _guests[i].transCache.localPosition = Vector3.zero;
                _guests[i].transCache.localScale = Vector3.one;

                _guests[i].SetAniState(CookGuest.AnimationState.Jump);
            }
        }
    }
}
