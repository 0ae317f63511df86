using UnityEngine;

/// <summary>
/// Asks whether to buy a card and shows the coins or stars held next to the value shown for after
/// the purchase.
/// </summary>
public class UIPopupPurchase : UIPopupBase {

    UILabel _title;
    UILabel _content;
    
    GameObject _infoObj;                //보유한 커피, 별의 값을 출력.
    UILabel _ownValue;                  //현재 보유한 값 출력.
    UILabel _purchaseValue;             //구매 하고 나서 보유할 값 출력.
    UISprite _ownIcon;                  //보유한 커피,별에 대한 아이콘
    UISprite _purchaseIcon;             //구매하고 나서 보유할 커피,별에 대한 아이콘

    string[] _iconName = new string[2] { "resultCoin", "resultStar" };   //보유한 숫자별 아이콘 이름.

    protected override void OnAwake()
    {
        base.OnAwake();

        _title = transform.Find("ui_title").GetComponent<UILabel>();
        _content = transform.Find("ui_text").GetComponent<UILabel>();
        
        _infoObj = transform.Find("InfoObj").gameObject;
        _ownValue = _infoObj.transform.Find("value1").GetComponent<UILabel>();
        _purchaseValue = _infoObj.transform.Find("value2").GetComponent<UILabel>();
        _ownIcon = _infoObj.transform.Find("icon1").GetComponent<UISprite>();
        _purchaseIcon = _infoObj.transform.Find("icon2").GetComponent<UISprite>();
    }

    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="data"></param>
    public void Init(ExportCardDeck data)
    {
        //구매할 것인지 질문..(커피, 별 몇개를 주고 카드가 무엇인지)
        _content.text = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("cardpurchase"), data.cost, UnitySingleton<DataManager>.Instance.GetCardName(data.sid)); 

        //지금 소유한 커피 or 별
        //살때 지불할 커피 or 별
        int hasValue = 0;       //현재 보유한 값
        int priceValue = 0;     //구매할 때 드는 값
        switch (data.kind)
        {
            case CARD_EFFECT_KIND.COIN:
                hasValue = UnitySingleton<AppManager>.Instance.GetResultCardEffect()._coin;
                // For coins the second value is the deck effect itself, while for stars it is the
                // amount held plus the effect.
                priceValue = UnitySingleton<DataManager>.Instance.GetCardDeckData(data.sid).effect;
                _ownIcon.spriteName = _iconName[0];
                _purchaseIcon.spriteName = _iconName[0];
            break;
            case CARD_EFFECT_KIND.STAR:
                hasValue = UnitySingleton<AppManager>.Instance.GetResultCardEffect()._star;
                priceValue = hasValue + UnitySingleton<DataManager>.Instance.GetCardDeckData(data.sid).effect;
                _ownIcon.spriteName = _iconName[1];
                _purchaseIcon.spriteName = _iconName[1];
            break;
        }

        _ownValue.text = string.Format("{0:#,##0}", hasValue);
        // The second label never shows less than the held amount: holding 500 with a second value
        // of 300 shows 500 twice.
        if (hasValue > priceValue)
        {
            _purchaseValue.text = string.Format("{0:#,##0}", hasValue);
        }
        else
        {
            _purchaseValue.text = string.Format("{0:#,##0}", priceValue);
        }
    }

    /// <summary>
    /// 질문창 : 아니오.
    /// </summary>
    public void OnClickNo()
    {
        base.OnPopupCancel();
    }

    /// <summary>
    /// 질문창 : 예.
    /// </summary>
    public void OnClickYes() 
    {
        base.OnPopupOk();
    }
}
