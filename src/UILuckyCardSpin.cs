/*
 * Drives the card reel of the lucky spin. It builds six reusable rows under the inherited wrap
 * container and loads the user's lucky card deck list in random order. Each row is filled with the
 * card at its wrapped index. Before a spin, SetSpinRandomIndex reshuffles the list and picks the
 * target index, favoring owned or unowned cards by a rate looked up from the share of owned cards.
 * The base class then steers the reel onto that index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILuckyCardSpin : UILuckySpin
{
  /// <summary>
  /// Row component. Init is guarded by transCache so the child lookups run once, and SetData needs
  /// Init first because it writes to the textures and label found there.
  /// </summary>
  public class UILuckyCardItem : UILuckySpinItem
  {
    private UITexture ui_front;
    private UITexture ui_back;
    private UILabel ui_name;
    public ExportCardDeck cardDeckData;
    public Animation _ani;

    public override void Init()
    {
      if (transCache != null)
      {
        return;
      }

      base.Init();

      ui_front = transCache.Find("ui_card/ui_front").GetComponent<UITexture>();
      ui_back = transCache.Find("ui_card/ui_back").GetComponent<UITexture>();
      ui_name = transCache.Find("ui_name").GetComponent<UILabel>();

      _ani = transCache.GetComponent<Animation>();
    }

    public void SetData(ExportCardDeck data)
    {
      cardDeckData = data;
      // Front and back textures share the card's text_id and differ only by the _F and _B suffix.
      ui_front.mainTexture = ResourceHelper.LoadAssetTexture(string.Format("CardShop/{0}_F", cardDeckData.text_id));
      ui_back.mainTexture = ResourceHelper.LoadAssetTexture(string.Format("CardShop/{0}_B", cardDeckData.text_id));
      ui_name.text = UnitySingleton<DataManager>.Instance.GetCardName(cardDeckData.sid);
    }

    /// <summary>
    /// 카드 보상 에니
    /// </summary>
    public void PlayAni()
    {
      _ani.Play();
    }

    public void StopAni()
    {
      _ani.Stop();
    }
  }
  
  private GameObject prefab;

  [SerializeField]
  public List<ExportCardDeck> cardDesckList;

  public override void Init()
  {
    base.Init();

    prefab = transCache.Find("ui_item").gameObject;
    // The template is active only while it is cloned, so the six copies start active; it is
    // switched off afterwards so the template itself never shows as a row.
    prefab.SetActive(true);

    // Existing rows are removed first, so each call leaves exactly six.
    UtilityTools.DestroyChild(ui_wrap.transform);

    for (int i = 0; i < 6; ++i)
    {
      GameObject obj = NGUITools.AddChild(ui_wrap.gameObject, prefab);
      obj.name = (string.Format("item{0}", i));
      obj.transform.localPosition = new Vector3(i, 0);
      obj.AddComponent<UILuckyCardItem>().Init();
    }

    prefab.SetActive(false);

    cardDesckList = UnitySingleton<DataManager>.Instance.GetUserLuckCardDeckList();
    cardDesckList.Shuffle();

    // ItemCount is the list length, not the six rows; the base class wraps row indices modulo this
    // count.
    ItemCount = cardDesckList.Count;

    var app_manager = UnitySingleton<AppManager>.Instance;
    ExportCardDeck last_use_card = null;
    if (app_manager.UserLuckyCard.cardID > 0)
    {
      last_use_card = UnitySingleton<DataManager>.Instance.GetCardDeckData(app_manager.UserLuckyCard.cardID);
    }
    else
    {
      last_use_card = UnitySingleton<DataManager>.Instance.GetCardDeckData(app_manager.UserItem.currentCardDeck);
    }

    // The last applied card (or, when there is no lucky card id, the current deck) moves to index
    // 0 only if it is in the list, since Remove returns false otherwise.
    if (last_use_card != null && cardDesckList.Remove(last_use_card) == true)
    {
      cardDesckList.Insert(0, last_use_card);
    }
  }

  public override void SetSpinRandomIndex()
  {
    // 새로 갱신
    cardDesckList.Shuffle();

    var app_manager = UnitySingleton<AppManager>.Instance;
    var data_manager = UnitySingleton<DataManager>.Instance;

    // 소유카드비율로 획득 비율 체크
    var own_card_count = app_manager.UserItem.CardDeckOwnCount();
    var total_card_count = cardDesckList.Count;
    // Example: 3 owned out of 12 listed gives 25, which selects the first rate row whose card_rate
    // is 25 or more. If no row qualifies, the win rate stays 0.
    var own_card_percent = Mathf.FloorToInt((float)own_card_count / (float)total_card_count * 100);
    var own_card_win_rate = 0;

    var luckCardRateList = data_manager.GetLuckyCardRateList();
    for (int i = 0; i < luckCardRateList.Count; ++i)
    {
      if (own_card_percent <= luckCardRateList[i].card_rate)
      {
        own_card_win_rate = luckCardRateList[i].win_rate;
        break;
      }
    }

    // Paid spins get a 20% higher chance of an owned card
    if (app_manager.UserLuckyCard.IsLuckySpinFree() == false)
    {
      own_card_win_rate += 20;
    }

    // 추가 가능성비율에 들어오는 경우 이벤트 정상 처리
    // 아닌경우 미보유 처리로 확인
    var rnd = UnityEngine.Random.Range(1, 100);
    if (rnd <= own_card_win_rate)
    {
      SelectIndex = GetUserOwnCardRandomIndex();
    }
    else
    {
      SelectIndex = GetUserNotOwnCardRandomIndex();
    }
  }

  /// <summary>
  /// 사용자가 소유한 카드에 대한 랜덤 인덱스 획득
  /// </summary>
  private int GetUserOwnCardRandomIndex()
  {
    // Draws from the user's owned ids, then maps the id to its position in the current shuffled
    // list. FindIndex gives -1 when the id is not listed.
    var cont_card_own_deck = UnitySingleton<AppManager>.Instance.UserItem.cardOwnDeck;
    int rnd = UnityEngine.Random.Range(0, cont_card_own_deck.Count);
    int random_card_id = cont_card_own_deck[rnd];

    return cardDesckList.FindIndex((a) =>
    {
      return a.sid == random_card_id;
    });
  }

  private int GetUserNotOwnCardRandomIndex()
  {
    var cont_card_no_own_deck = cardDesckList.FindAll((a) =>
    {
      return a.IsUserOwnCardDeck() == false;
    });

    // When every listed card is owned, selection falls back to an owned card.
    if (null == cont_card_no_own_deck || cont_card_no_own_deck.Count == 0)
    {
      return GetUserOwnCardRandomIndex();
    }

    // Max 70% 별을 사용하여 카드 덱을 구매할 수 있도록 한다
    if (UnityEngine.Random.Range(1, 100) <= 70)
    {
      var cont_card_no_own_deck_star = cont_card_no_own_deck.FindAll((a) =>
      {
        return a.costkind == CARD_COST_KIND.STAR;
      });

      // 별 구매 카드가 있으면 처리
      if (null != cont_card_no_own_deck_star && cont_card_no_own_deck_star.Count > 0)
      {
        // 구매 가격이 낮은 순서대로 정렬을 한다 (정렬)
        cont_card_no_own_deck_star.Sort((a, b) => { return a.cost.CompareTo(b.cost); });

        // 별 구매 리스트 중 가장 낮은 가격 반환
        var sid_value = cont_card_no_own_deck_star[0].sid;

        return cardDesckList.FindIndex((a) =>
        {
          return a.sid == sid_value;
        });
      }
    }

    int rnd = UnityEngine.Random.Range(0, cont_card_no_own_deck.Count);
    int random_card_id = cont_card_no_own_deck[rnd].sid;

    return cardDesckList.FindIndex((a) =>
    {
      return a.sid == random_card_id;
    });
  }

  protected override void UpdateItem(UILuckySpinItem item)
  {
    var spin_item = item as UILuckyCardItem;

    // The base callback has already reduced item.index into 0..ItemCount-1, so it indexes the list
    // directly.
    spin_item.SetData(cardDesckList[item.index]);
  }
}
