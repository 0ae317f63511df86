/*
 * Shows one table item in the shop and handles its button. Init caches the child widgets on its
 * first call, then sets the title, sprite and new badge and reads ownership from the user's
 * owned-table list. The button look depends on whether the table is owned and in use, or otherwise
 * on its cost kind. OnClickBtn equips an owned table through the current shop popup. For an
 * unowned star table it asks for purchase confirmation when the user has enough stars, or else
 * reports the shortfall and moves the shop to its star items.
 */
using UnityEngine;

public class CTable : MonoBehaviour {

    #region Command
    /// <summary>
    /// Index 0 (blue) is used for unowned star and event buttons, index 1 (green) for the table in
    /// use.
    /// </summary>
    static  Color[] _btnSprColor    = new Color[2]
        { new Color(0.207f, 0.427f, 0.721f, 1f), new Color(0.654f, 0.843f, 0.007f, 1f) };
    /// <summary>
    /// Index 0 goes with the in-use, star and event states; index 1 with the use, free and paid
    /// states.
    /// </summary>
    static  string[] _btnSprNames   = new string[2]
        { "card_bt1", "card_bt2" };
    /// <summary>
    /// Index 0 colors the in-use label; index 1 (white) is used for every other label state.
    /// </summary>
    static Color[] _useLabelColor = new Color[2]
        { new Color(0.294f, 0.537f, 0.862f, 1f), Color.white };
    #endregion

    Transform _transform;           // 게임오브젝트 트랜스폼
    UISprite _tableSpr;             // 테이블 이미지
    UILabel _title;                 // 테이블 명

    GameObject _own;                // 테이블을 소유했을 때 활성화된다.
    GameObject _noOwn;              // 테이블이 존재하지 않을 때 활성화된다.
    UISprite _btnSpr;               // 사용/구매 버튼
    UILabel _priceLabel;            // 스타의 갯수
    UILabel _useLabel;              // 사용중인지
    Animation _btnAni;              // 버튼 애니메이션
    UISprite _newSpr;               // new sprite

    /// <summary>
    /// Set by SetComponent so the child lookups run only on the first Init.
    /// </summary>
    bool _isInit;                   // 초기화되었는지
    bool _isOwn;                    // 소유중인지의 여부

    #region Property
    // 테이블 데이터
    public ExportTable _tableData { get; private set; }
    #endregion


    #region PrivateFunctions
    void SetComponent()
    {
        _transform      = transform;
        _tableSpr       = _transform.Find("Table").GetComponent<UISprite>();
        _btnSpr         = _transform.Find("Btn").GetComponent<UISprite>();
        _btnAni         = _btnSpr.GetComponent<Animation>();
        _title          = _transform.Find("Title").GetComponent<UILabel>();
        _own            = _transform.Find("Btn/Own").gameObject;
        _useLabel       = _own.transform.Find("Label").GetComponent<UILabel>();
        _noOwn          = _transform.Find("Btn/NoOwn").gameObject;
        _priceLabel     = _noOwn.transform.Find("Label").GetComponent<UILabel>();
        _newSpr         = _transform.Find("new").GetComponent<UISprite>();

        _isInit         = true;
    }
    #endregion

    #region PublicFunctions

    /// <summary>
    /// 데이터 초기화
    /// </summary>
    /// <param name="data"></param>
    public void Init(ExportTable data)
    {
        // Init may be called again on the same entry with new data; only the first call looks up
        // the children.
        if (_isInit == false)
            SetComponent();
        
        _tableData = data;
        // Resets the scale, since the entry may have been left scaled by earlier use.
        _transform.localScale = Vector3.one;

        // 테이블 명칭
        _title.text = UnitySingleton<DataManager>.Instance.GetTableName(data.sid);

        // 소유 여부(임시)
        _isOwn = UnitySingleton<AppManager>.Instance.UserItem.tableOwn.Contains(data.sid);

        // 버튼 애니메이션 중지
        _btnAni.Stop();

        // 테이블 이미지
        _tableSpr.spriteName = string.Format("{0}_bg", _tableData.sid);

        // new 활성화 여부
        _newSpr.enabled = UnitySingleton<AppManager>.Instance.IsNewTable(_tableData.sid);
        // The badge state is read before the table is reported as viewed, so this display still
        // shows it as new.
        UnitySingleton<AppManager>.Instance.ViewNewTable(_tableData.sid);
        
        if (_isOwn)
        {
            // 버튼 딱히 시키지 마
            _btnSpr.gameObject.SetActive(true);

            // 사용중 노사용중 체크
            _own.SetActive(true);
            _noOwn.SetActive(false);

            // 현재 선택중인 테이블과 같으면
            if (_tableData.sid == UnitySingleton<AppManager>.Instance.UserItem.currentTable)
            {
                _btnSpr.color           = _btnSprColor[1];
                _btnSpr.spriteName      = _btnSprNames[0];
                _useLabel.color         = _useLabelColor[0];
                _useLabel.text          = UnitySingleton<DataManager>.Instance.GetGameText("inuse");
            }
            else
            {
                _btnSpr.color           = Color.white;
                _btnSpr.spriteName      = _btnSprNames[1];
                _useLabel.color         = _useLabelColor[1];
                _useLabel.text          = UnitySingleton<DataManager>.Instance.GetGameText("use");
            }
        }
        else
        {
            switch(_tableData.costkind)
            {
                case CARD_COST_KIND.STAR:  // 스타
                    // 상점에 데이터가 없으면 버튼과 라벨을 끈다.
                    _own.SetActive(false);
                    _noOwn.SetActive(true);

                    // 버튼 애니메이션
                    _btnSpr.spriteName      = _btnSprNames[0];
                    // The button pulses only when the user has enough stars: cost 300 with 500
                    // stars plays it, cost 300 with 120 does not.
                    _btnSpr.color           = _btnSprColor[0];

                    // 스타 닐
                    _priceLabel.text        = string.Format("{0:#,##0}", _tableData.cost);

                    // Same test as OnClickBtn (star at least cost), so the pulse matches whether a
                    // click offers a purchase.
                    if (_tableData.cost <= UnitySingleton<AppManager>.Instance.UserItem.star)
                        _btnAni.Play();
                    break;
                case CARD_COST_KIND.FREE:  // 무료
                    _own.SetActive(true);
                    _noOwn.SetActive(false);
                    _btnSpr.color       = Color.white;
                    _btnSpr.spriteName  = _btnSprNames[1];
                    _useLabel.color     = _useLabelColor[1];
                    _useLabel.text      = UnitySingleton<DataManager>.Instance.GetGameText("use");

                    _btnAni.Play();
                    break;
                case CARD_COST_KIND.IAB:  // 유료            
                    // 상점에 데이터가 없으면 버튼과 라벨을 끈다.
                    _own.SetActive(false);
                    _noOwn.SetActive(false);
                    _btnSpr.color       = Color.white;
                    _btnSpr.spriteName  = _btnSprNames[1];
                    _useLabel.color     = _useLabelColor[1];

                    _btnAni.Play();
                    break;
                // Event tables get the star-style blue button but the owned-state label, showing
                // the attendance text instead of a price.
                case CARD_COST_KIND.EVENT:  // 출첵 이벤트 팩
                    _own.SetActive(true);
                    _noOwn.SetActive(false);
                    _btnSpr.spriteName      = _btnSprNames[0];
                    _btnSpr.color           = _btnSprColor[0];

                    _useLabel.color         = _useLabelColor[1];
                    _useLabel.text          = UnitySingleton<DataManager>.Instance.GetGameText("buyattend");
                    break;
            }
        }        
    }
    #endregion

    #region MessageFunctions
    public void OnClickBtn()
    {
        if(!_isOwn)
        {
            switch (_tableData.costkind)
            {
                case CARD_COST_KIND.STAR:
                    if (UnitySingleton<AppManager>.Instance.UserItem.star >= _tableData.cost)
                    {
                        var popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
                        popup.popupTween    = UIPopupTween.Tween;
                        popup.PopupTitle    = UnitySingleton<DataManager>.Instance.GetGameText("notice");
                        popup.PopupText     = string.Format(
                                                UnitySingleton<DataManager>.Instance.GetGameText("tablepurchase"), 
                                                _tableData.cost, 
                                                UnitySingleton<DataManager>.Instance.GetTableName(_tableData.sid));
                        // Both handlers close the popup first, then act only when the popup
                        // reports OK.
                        popup.onPopupMessage    = delegate (UIPopupBase popupBase) {
                            UIPopupBase.Pop(popupBase);

                            // Buys through the shop popup found by its tag; the second argument is
                            // passed as false.
                            if (popup.popupParam.msg == UIPopupMsg.OK)
                            {
                                ((UIPopupShop)UIPopupBase.GetPopupTagName("ui_popup_shop")).PurchaseTable(_tableData, false);
                            }
                        };
                    }
                    else
                    {
                        var popup           = UIPopupBase.Push(UIPopupPrefab.Ok);
                        popup.popupTween    = UIPopupTween.Tween;
                        popup.PopupTitle    = UnitySingleton<DataManager>.Instance.GetGameText("notice");
                        // Tells the user how many stars are missing: cost 300 with 120 stars shows
                        // 180.
                        popup.PopupText     = string.Format(
                                            UnitySingleton<DataManager>.Instance.GetGameText("starnotenough"), 
                                            _tableData.cost - UnitySingleton<AppManager>.Instance.UserItem.star);
                        popup.onPopupMessage = delegate (UIPopupBase popupBase) {
                            UIPopupBase.Pop(popupBase);

                            // On OK the shop is switched to its item view and scrolled to the star
                            // items.
                            if (popup.popupParam.msg == UIPopupMsg.OK)
                            {
                                ((UIPopupShop)UIPopupBase.GetPopupTagName("ui_popup_shop")).OnClickItemButton();
                                ((UIPopupShop)UIPopupBase.GetPopupTagName("ui_popup_shop")).FocusItemScroll(ITEM_SCROLL_FOCUS.STAR);
                            }
                        };
                    }
                    break;
                case CARD_COST_KIND.FREE:
                    break;
            }
        }
        else
        {
            ((UIPopupShop)UIPopupBase.CurrentPopup()).EquipTable(_tableData.sid, false);
        }
    }

    // 버튼을 누르면 바로 뜨는데 문제가 발생할 소지가 있어서 코루틴으로 대기한다.
    System.Collections.IEnumerator DelayCardPurchase()
    {
        // Waits until the end of the frame before asking the shop popup to buy the table.
        yield return new WaitForEndOfFrame();
        ((UIPopupShop)UIPopupBase.GetPopupTagName("ui_popup_shop")).PurchaseTable(_tableData, false);
    }
    #endregion
}
