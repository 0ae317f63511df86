/**
 * 푸쉬 메세지에 따른 아이템 지급 정보창.
 */

using UnityEngine;
using System.Text;

public class UIPopupPushMessage : UIPopupBase
{
    Transform[] _itemTrs;       //프리팹 Items > 보상에 대한 bg
    UISprite[] _icons;          //보상에 대한 아이콘
    UILabel _countText;         //받는 보상 리스트.
    
    Transform _cardTrs;         //카드
    UITexture _cardFront;       //카드 앞면 이미지
    UITexture _cardBack;        //카드 뒷면 이미지
    UIGrid _gridItems;          //보상 리스트 그리드.

    Color _itemColor = new Color(0.145f, 0.713f, 0.976f, 1f);       //아이템 색상

    protected override void OnAwake()
    {
        base.OnAwake();

    }

    /// <summary>
    /// The back key claims the reward the same way the button does.
    /// </summary>
    public override bool OnKeyBack()
    {
        OnClickReward();
        return false;
    }

    /// <summary>
    /// 연출 초기화
    /// </summary>
    /// <param name="item">푸쉬에서 받은 보상 정보</param>
    public void Init(CRecieveItem item)
    {
        // Rebuilds the whole display from the pushed reward: it hides the card and all five slots,
        // then shows only the rewards that have a positive amount and writes one text line for
        // each.
        var trans = base.transform;

        //connet topui 상단 메뉴에 있는 상점 버튼에 파티클을 출력.
        UnitySingleton<TopUI>.Instance.PlayMenuPurchaseParticle(true, false, false);

        //그리드.
        _gridItems = trans.Find("Bg/Items").GetComponent<UIGrid>();

        //카드 이미지
        _cardTrs = trans.Find("Bg/Items/itemCard");
        // The card uses its own node, not one of the five slots, and stays hidden unless _cardId
        // is positive.
        _cardFront = _cardTrs.Find("ui_front").GetComponent<UITexture>();
        _cardBack = _cardTrs.Find("ui_back").GetComponent<UITexture>();
        _cardTrs.gameObject.SetActive(false);

        //프리팹 등록
        _itemTrs = new Transform[5];
        // Five slots cover the five counted reward kinds (coin, star, shuffle, hint, undo), so
        // itemCount never goes past the array.
        _icons = new UISprite[5];
        _countText = trans.Find("Bg/CountText").GetComponent<UILabel>();
        for (int ii = 0; ii < _itemTrs.Length; ii++)
        {
            _itemTrs[ii] = trans.Find(string.Format("Bg/Items/item{0}", ii + 1));
            _icons[ii] = _itemTrs[ii].Find("Icon").GetComponent<UISprite>();
            _itemTrs[ii].gameObject.SetActive(false);
        }

        int itemCount = 0;
        StringBuilder builder = new StringBuilder();
        
        if (item._cardId > 0)
        {
            // Front and back textures are loaded by card ID from CardShop/{id}_SHOP_F and
            // CardShop/{id}_SHOP_B.
            _cardFront.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}_SHOP_F", item._cardId));
            _cardBack.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}_SHOP_B", item._cardId));
            _cardTrs.gameObject.SetActive(true);

            // The card is always listed as a count of 1 and comes first in the text.
            builder.AppendLine(string.Format("{0} x {1:N0}", UnitySingleton<DataManager>.Instance.GetGameText("card"), 1));
        }

        //카운팅과 스프라이트로 출력.
        if (item._coin > 0)
        {
            // Slots fill in order without gaps; for example, coin 0, star 3 and hint 2 puts star
            // in item1 and hint in item2.
            _itemTrs[itemCount].gameObject.SetActive(true);
            _icons[itemCount].spriteName = "resultCoin";
            builder.AppendLine(string.Format("{0} x {1:N0}", UnitySingleton<DataManager>.Instance.GetGameText("coin"), item._coin));
            itemCount++;
        }

        if (item._star > 0) 
        {
            _itemTrs[itemCount].gameObject.SetActive(true);
            _icons[itemCount].spriteName = "star_effect";
            builder.AppendLine(string.Format("{0} x {1:N0}", UnitySingleton<DataManager>.Instance.GetGameText("star"), item._star));
            itemCount++;
        }
        
        if (item._shuffle > 0)
        {
            _itemTrs[itemCount].gameObject.SetActive(true);
            _icons[itemCount].spriteName = "shuffle";
            // Shuffle, hint and undo icons get the _itemColor tint; coin and star icons keep their
            // existing color.
            _icons[itemCount].color = _itemColor;
            builder.AppendLine(string.Format("{0} x {1:N0}", UnitySingleton<DataManager>.Instance.GetGameText("shuffle"), item._shuffle));
            itemCount++;
        }

        if (item._hint > 0)
        {
            _itemTrs[itemCount].gameObject.SetActive(true);
            _icons[itemCount].spriteName = "hint";
            _icons[itemCount].color = _itemColor;
            builder.AppendLine(string.Format("{0} x {1:N0}", UnitySingleton<DataManager>.Instance.GetGameText("hint"), item._hint));
            itemCount++;
        }

        if (item._undo > 0)
        {
            _itemTrs[itemCount].gameObject.SetActive(true);
            _icons[itemCount].spriteName = "undo";
            _icons[itemCount].color = _itemColor;
            builder.AppendLine(string.Format("{0} x {1:N0}", UnitySingleton<DataManager>.Instance.GetGameText("undo"), item._undo));
            itemCount++;
        }

        // The text lists each reward on its own line, in the same order as the slots.
        _countText.text = builder.ToString();

        // Called after all the show and hide changes, so the grid lays out the final set of items.
        _gridItems.Reposition();
    }

    /// <summary>
    /// 버튼:보상받기
    /// </summary>
    public void OnClickReward()
    {
        // Stops the shop-button particle started in Init before closing.
        UnitySingleton<TopUI>.Instance.StopMenuPurchaseParticle();
        // The value 1 is stored in popupParam.param before the custom close.
        popupParam.param = 1;       //1이면 뭔가 있다.
        base.OnPopupCustom();
    }
}
