/*
 * Shows the detail popup for one in-app package card. InitPackageDetail looks up the card from the
 * in-app id, caches the child widgets, and fills the title, ability, price and both card textures.
 * Tapping the card runs the Rotation coroutine, which flips the card and toggles _stat between
 * front and back. GiveItmeToUser grants card 12 or 25 for the two limited kinds, then marks this
 * popup's button as bought through RefreshPrice and refreshes any open shop popup.
 * InitPackageDetail must run before any click handler, because every widget field is set only
 * there.
 */
using UnityEngine;
using System.Collections;
using ApiProtocol;
using ApiProtocol.GameLogic;
using ApiProtocol.GameLogicJson;

public class UIPopupPackage : UIPopupBase
{
	/// <summary>
	/// These are the end points of the flip. The card turns from 0 to 180 degrees about Y, its
	/// parent rises from _down to _up, the shadow moves from _shadowDown to _shadowUp, and the
	/// scale doubles.
	/// </summary>
	static Vector3 _forward = Vector3.zero, _back = new Vector3(0f, 180f, 0f);
	static Vector3 _up = new Vector3(-20f, 20f, 0f), _down = Vector3.zero;
	static Vector3 _shadowUp = new Vector3(5f, -18f, 0f), _shadowDown = new Vector3(-13.6f, 0.9f, 0f);
	static Vector3 _baseScale = Vector3.one, _bigScale = _baseScale * 2f;

	Transform _transform;
	UILabel _titleLabel;

	GameObject _cardParent;
	Transform _cardTr_F_Parent;
	Transform _cardTr_F;
	UITexture _cardSpr_F;
	UITexture _cardSpr_B;

	Transform _shadowTr_F;
	UISprite _shadowSpr_B;
	UISprite _shadowSpr;
	
	/// <summary>
	/// Index 0 is the buyable button colour and index 1 is the greyed colour that RefreshPrice
	/// applies after purchase.
	/// </summary>
	Color[] _btnColors = new Color[]{new Color(78F / 255F, 60 / 255F, 142 / 255F, 255 / 255F), new Color(105 / 255F, 105 / 255F, 105 / 255F, 255 / 255F)};	

    GameObject _abilityObj;
    UILabel _abilityName;
    UILabel _abilityValue;
    UISprite _abilityIcon;

    UILabel _contentLabel;

    BoxCollider2D _purchaseCollider;
    UISprite _priceSpr;
    UILabel _priceLabel;
    UISprite _priceStar;
	
	/// <summary>
	/// Holds the face that is shown. InitPackageDetail resets it to FRONT, and Rotation toggles it
	/// at the start of each flip.
	/// </summary>
	private CARD_STATUS _stat;
	private int _cardId;
	/// <summary>
	/// The integer is reused directly as a PURCHASE_KIND, both for the price lookup and for the
	/// purchase call.
	/// </summary>
	private int _iabId;
	private ExportCardDeck _data;

	protected override void OnAwake() {
		base.OnAwake();
    }

	/// <summary>
	/// Child widgets are found by fixed hierarchy paths, so these strings must match the prefab
	/// exactly.
	/// </summary>
	public void InitPackageDetail(int inappId) {
		_iabId = inappId;
		_cardId = UnitySingleton<DataManager>.Instance.GetIabInfoData(_iabId).cardid;
		_data = UnitySingleton<DataManager>.Instance.GetCardDeckData(_cardId);
		_stat = CARD_STATUS.FRONT;

		_transform = transform;

		_cardParent = _transform.Find("Bg/PackageDetail/DetailObj/DetailCard/CardParent").gameObject;
        _cardTr_F_Parent = _cardParent.transform.Find("Card_F_Parent");
        _cardTr_F = _cardTr_F_Parent.transform.Find("Card_F");
		_cardSpr_F = _cardTr_F.GetComponent<UITexture>();
        _cardSpr_B = _cardParent.transform.Find("Card_B").GetComponent<UITexture>();
		_shadowSpr_B = _cardSpr_B.transform.Find("Shadow").GetComponent<UISprite>();
		_shadowTr_F = _cardParent.transform.Find("Shadow");
		_shadowSpr = _shadowTr_F.GetComponent<UISprite>();

        _purchaseCollider = _transform.Find("Bg/PackageDetail/DetailObj/Btn").GetComponent<BoxCollider2D>();
        _priceSpr = _purchaseCollider.GetComponent<UISprite>();

        // A tap on the card both starts the flip and plays the click sound.
        UIButtonEvent card = UIButtonEvent.Get(_transform.Find("Bg/PackageDetail/DetailObj/DetailCard").gameObject);
        card.AddClickEvent(OnClickCard);
        card.AddClickEvent(card.PlaySoundClick);

        _abilityObj = _transform.Find("Bg/PackageDetail/DetailObj/AbilityObj").gameObject;
        _abilityName = _transform.Find("Bg/PackageDetail/DetailObj/AbilityObj/AbilityName").GetComponent<UILabel>();
        _abilityValue = _transform.Find("Bg/PackageDetail/DetailObj/AbilityObj/AbilityValue").GetComponent<UILabel>();
        _abilityIcon = _abilityValue.transform.Find("Sprite").GetComponent<UISprite>();

        _titleLabel = _transform.Find("Bg/PackageDetail/Title").GetComponent<UILabel>();
        _contentLabel = _transform.Find("Bg/PackageDetail/DetailObj/Content").GetComponent<UILabel>();
        _priceLabel = _transform.Find("Bg/PackageDetail/DetailObj/Btn/NoOwn/Label").GetComponent<UILabel>();
        _priceStar = _transform.Find("Bg/PackageDetail/DetailObj/Btn/NoOwn/Sprite").GetComponent<UISprite>();

        _priceStar.enabled = false;

        _titleLabel.text = UnitySingleton<DataManager>.Instance.GetCardName(_cardId);

        // The caption always uses the same text key, whatever the effect kind is.
        _abilityName.text = UnitySingleton<DataManager>.Instance.GetGameText("abilitycoin");
        // Only COIN and STAR set an icon; every other kind keeps the sprite the prefab already
        // has.
        switch (_data.kind) {
            case CARD_EFFECT_KIND.NONE:
                break;
            case CARD_EFFECT_KIND.COIN:
                _abilityIcon.spriteName = "resultCoin";
                break;
            case CARD_EFFECT_KIND.STAR:
                _abilityIcon.spriteName = "resultStar";
                break;
            case CARD_EFFECT_KIND.HINT:
                break;
            case CARD_EFFECT_KIND.UNDO:
                break;
            case CARD_EFFECT_KIND.SHUFFLE:
                break;
            case CARD_EFFECT_KIND.BALLOON_X2:
                break;
        }
        // Adds a leading plus and groups thousands, so an effect of 12500 shows as +12,500.
        _abilityValue.text = string.Format("+{0:#,##0}", _data.effect);

        // The store price is preferred. If InappManager is initialized and returns product info,
        // that price string is shown; otherwise DataManager's price string is used.
        PURCHASE_KIND id = (PURCHASE_KIND)_iabId;
        if (UnitySingleton<InappManager>.Instance.IsInitialized())
        {
            PRODUCT_INFO pInfo = UnitySingleton<InappManager>.Instance.LogMetaData(id);
            if (pInfo != null)
            {
                _priceLabel.text = pInfo._priceString;
            }
            else
            {
                _priceLabel.text = UnitySingleton<DataManager>.Instance.GetPriceString(id);
            }
        }      
        else
        {
            _priceLabel.text = UnitySingleton<DataManager>.Instance.GetPriceString(id);
        }        

        _contentLabel.text = UnitySingleton<DataManager>.Instance.GetCardDesc(_cardId);
        // Both textures come from CardShop/<text_id>_B and _F, and only the front one is swapped
        // later by Rotation.
        _cardSpr_B.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}_B", _data.text_id));

        // 카드 그림 초기화
        _cardTr_F.localRotation = Quaternion.identity;
        _cardSpr_F.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}_F", _data.text_id));

        _priceSpr.color = _btnColors[0];

        // Lays out the ability row again after its text and icon changed, if the row has a
        // UITable.
        UITable uiTable = _abilityObj.GetComponent<UITable>();
        if (uiTable != null)
        {
            uiTable.Reposition();
        }

        
    }

    private void OnClickCard() {
		StartCoroutine(Rotation());
	}

	/// <summary>
	/// fs advances by ten times the frame time, so a flip lasts about a tenth of a second; at 60
	/// fps it grows by about 0.167 per frame and ends in six frames.
	/// </summary>
	private IEnumerator Rotation() {  
        float fs = 0;
        bool turnComplete = false;
        string spritename = string.Empty;

        Vector3 start = _forward; 
        Vector3 end = _back;
        Vector3 up = _up;
        Vector3 down = _down;
        Vector3 shadowUp = _shadowUp;
        Vector3 shadowDown = _shadowDown;
        Vector3 startScale = _baseScale;
        Vector3 endScale = _bigScale;

        // The stored side is toggled first, and the texture chosen is the one for the side that
        // shows once the flip ends: FRONT picks <text_id>_B and BACK picks <text_id>_F.
        switch (this._stat) {
            case CARD_STATUS.BACK:
                this._stat = CARD_STATUS.FRONT;
                spritename = string.Format("{0}_F", _data.text_id);
                break;
            case CARD_STATUS.FRONT:
                this._stat = CARD_STATUS.BACK;
                spritename = string.Format("{0}_B", _data.text_id);
                break;
        }     

        while (fs < 1F) { 
            fs += Time.deltaTime * 10.0F;  
            _cardTr_F.localRotation = Quaternion.Euler(Vector3.Lerp(start, end, fs));  
			_cardTr_F.localScale = Vector3.Lerp(startScale, endScale, fs);
            _cardTr_F_Parent.localPosition = Vector3.Lerp(down, up, fs);
			_shadowTr_F.localPosition = Vector3.Lerp(shadowDown, shadowUp, fs);
            // At the midpoint the card is edge-on at 90 degrees, so the texture swap is hidden.
            // Swapping every start and end lets the still-rising fs drive each value back, because
            // Lerp(a,b,0.5) equals Lerp(b,a,0.5). Rotation therefore goes 0, 90, 0 and scale goes
            // 1, 1.5, 1 with no jump.
            if (fs > 0.5 && !turnComplete) {   
                _cardSpr_F.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}", spritename));                
                start = _back;                
                end = _forward;
                up = _down;
                down = _up;
                shadowUp = _shadowDown;
                shadowDown = _shadowUp;
                startScale = _bigScale;
                endScale = _baseScale;               
                turnComplete = true;
            }
            yield return null;
        } 

        // Snaps the card to the exact rest pose: flat, at base scale and lowered.
        _cardTr_F.localRotation = Quaternion.identity;
		_cardTr_F.localScale = _baseScale;
        _cardTr_F_Parent.localPosition = _down;
		_shadowTr_F.localPosition = _shadowDown;
	}

    public void OnClickPurchase()
    {
        UnitySingleton<InappManager>.Instance.InappPurchase((PURCHASE_KIND)_iabId);
    }

    /// <summary>
    /// This is the star-priced path. With fewer stars than the price, an Ok popup shows the
    /// shortfall, so a price of 300 with 120 stars shows 180; otherwise an OkCancel popup asks for
    /// confirmation.
    /// </summary>
    void PurchaseItem(PURCHASE_KIND kind)
    {
        int price = UnitySingleton<DataManager>.Instance.GetPriceHatch(kind);
        if (UnitySingleton<AppManager>.Instance.UserItem.star < price)
        {
            UIPopupBase p = UIPopupBase.Push(UIPopupPrefab.Ok);
            p.popupTween = UIPopupTween.Tween;
            p.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
            p.PopupText = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("starnotenough"), price - UnitySingleton<AppManager>.Instance.UserItem.star);
            p.onPopupMessage = (popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
            };
        }
        else
        {
            UIPopupBase p = UIPopupBase.Push(UIPopupPrefab.OkCancel);
            p.popupTween = UIPopupTween.Tween;
            p.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
            p.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("purchase_check");
            p.onPopupMessage = (popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
                // Only Ok grants the item and then deducts the price as a negative star delta;
                // Cancel just closes.
                if (popupBase.popupParam.msg == UIPopupMsg.Ok)
                {
                    GiveItmeToUser(kind);
                    UnitySingleton<AppManager>.Instance.SetStarAdd(-price, true);
                }
            };
        }
    }

    /// <summary>
    /// Limited01 grants card 12 and Limited02 grants card 25, and each also adds the no-ads option
    /// if it is missing. Any other kind only reaches the final save.
    /// </summary>
    private void GiveItmeToUser(PURCHASE_KIND _kind)
    {
        UIPopupShop uipopupshop = (UIPopupShop)UIPopupBase.GetPopupTagName("ui_popup_shop");
        UIPopupSupersale uipopupsupersale = (UIPopupSupersale)UIPopupBase.GetPopupTagName("ui_popup_supersale");
        UIPopupChristmassale uipopupchristmassale = (UIPopupChristmassale)UIPopupBase.GetPopupTagName("ui_popup_christmassale");

        switch (_kind)
        {
            case PURCHASE_KIND.Limited01:
                //카드 있는지 체크
                if (UnitySingleton<AppManager>.Instance.IsOwnCard(12))
                {
                    // If the card is already owned, the method saves and stops without granting
                    // anything or showing a popup.
                    _kind = PURCHASE_KIND.NONE;
                    UnitySingleton<AppManager>.Instance.UserInfoSave();
                    return;
                }

                //광고제거가 없으면 광고제거도 추가.
                if (!UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem)
                {
                    UnitySingleton<AppManager>.Instance.SetNoAdsItem(true);
                }
                //카드를 새로 추가
                UnitySingleton<AppManager>.Instance.PurchaseCardDeckId(12, true);
                //구매완료 팝업
                UIPopupBase popupInfo = UIPopupBase.Push(UIPopupPrefab.Ok);
                popupInfo.popupTween = UIPopupTween.Tween;
                popupInfo.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
                popupInfo.PopupText = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("limited01purchase"));
                popupInfo.onPopupMessage = (popupBase) =>
                {
                    UIPopupBase.Pop(popupBase);
                };

                // Marks an open package popup as bought so its button stops taking taps.
                UIPopupPackage pPage = (UIPopupPackage)UIPopupBase.GetPopupTagName("ui_popup_package");
                if (null != pPage)
                {
                    pPage.RefreshPrice();
                }
                
                // Refreshes an open shop popup for the new card and the no-ads state.
                if(null != uipopupshop)
                {
                    //새로운 카드가 생기가 되기 때문에 위치 재조정
                    uipopupshop.CheckItemPos();

                    //광고제거, 누누리스트 버튼만 교체된다.
                    uipopupshop.RefreshNoneConsumeBtns();
                    
                    //매인 카드리스트 뷰 체크
                    uipopupshop.LoadUserViewCardList();

                    //Limited01 표시부분 업데이트
                    uipopupshop.RefreshLimited01CardGrid();
                }
                
                break;
            case PURCHASE_KIND.Limited02:
                //카드 있는지 체크
                if (UnitySingleton<AppManager>.Instance.IsOwnCard(25))
                {
                    _kind = PURCHASE_KIND.NONE;
                    UnitySingleton<AppManager>.Instance.UserInfoSave();
                    return;
                }
                //광고제거가 없으면 광고제거도 추가.
                if (!UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem)
                {
                    UnitySingleton<AppManager>.Instance.SetNoAdsItem(true);
                }
                //카드를 새로 추가
                UnitySingleton<AppManager>.Instance.PurchaseCardDeckId(25, true);
                //구매완료 팝업
                UIPopupBase popupInfo02 = UIPopupBase.Push(UIPopupPrefab.Ok);
                popupInfo02.popupTween = UIPopupTween.Tween;
                popupInfo02.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
                popupInfo02.PopupText = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("limited02purchase"));
                popupInfo02.onPopupMessage = (popupBase) =>
                {
                    UIPopupBase.Pop(popupBase);
                };
                UIPopupPackage pPage02 = (UIPopupPackage)UIPopupBase.GetPopupTagName("ui_popup_package");
                if (null != pPage02)
                {
                    pPage02.RefreshPrice();
                }

                if (null != uipopupshop)
                {
                    //새로운 카드가 생기가 되기 때문에 위치 재조정
                    uipopupshop.CheckItemPos();

                    //광고제거, 누누리스트 버튼만 교체된다.
                    uipopupshop.RefreshNoneConsumeBtns();

                    //매인 카드리스트 뷰 체크
                    uipopupshop.LoadUserViewCardList();

                    //Limited01 표시부분 업데이트
                    uipopupshop.RefreshLimited01CardGrid();
                }
                break;
        }
        UnitySingleton<AppManager>.Instance.UserInfoSave();
    }

    /// <summary>
    /// Replaces the price with the purchase-complete text, disables the collider so the button
    /// ignores taps, and greys the button with colour index 1.
    /// </summary>
    public void RefreshPrice()
    {
        _priceLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("purchasecomplete");
        _purchaseCollider.enabled = false;
        _priceSpr.color = _btnColors[1];
    }

    /// <summary>
    /// The back key closes the popup the same way the close button does.
    /// </summary>
    public override bool OnKeyBack() {
        OnClickClose();
        return IsKeyBackUsed;
    }

    public void OnClickClose() {
        OnPopupCustom();
    }
}
