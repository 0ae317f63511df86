using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The player's items. Coins are kept per tower theme (0 = normal, event themes have their own
/// coins); stars and the hint, undo and shuffle counts are shared. Deck and table ids are sids of
/// ExportCardDeck and ExportTable.
/// </summary>
[Serializable]
public class UserItemData
{
    public const int DEFAULT_CARD_DECK = 1; // 기본 카드덱
    public const int DEFAULT_TABLE = 1;     // 기본 테이블

    [JsonProperty("I1")] public Dictionary<int, int> coin = new Dictionary<int, int>(); // 테마별 코인
    [JsonProperty("I2")] public int star;
    [JsonProperty("I3")] public int hint;
    [JsonProperty("I4")] public int undo;
    [JsonProperty("I5")] public int shuffle;
    [JsonProperty("I6")] public List<int> cardOwnDeck = new List<int>();
    [JsonProperty("I7")] public List<int> tableOwn = new List<int>();
    [JsonProperty("I8")] public int currentCardDeck = DEFAULT_CARD_DECK;
    [JsonProperty("I9")] public int currentTable = DEFAULT_TABLE;
    [JsonProperty("I10")] public List<int> viewCardDeck = new List<int>(); // 상점에서 확인한 카드덱
    [JsonProperty("I11")] public List<int> viewTable = new List<int>();    // 상점에서 확인한 테이블

    #region VERSION UP
    /// <summary>
    /// Recreates missing fields and makes sure the default deck and table are owned.
    /// </summary>
    public void VersionCheck()
    {
        if (coin == null) coin = new Dictionary<int, int>();
        if (cardOwnDeck == null) cardOwnDeck = new List<int>();
        if (tableOwn == null) tableOwn = new List<int>();
        if (viewCardDeck == null) viewCardDeck = new List<int>();
        if (viewTable == null) viewTable = new List<int>();

        if (!cardOwnDeck.Contains(DEFAULT_CARD_DECK)) cardOwnDeck.Insert(0, DEFAULT_CARD_DECK);
        if (!tableOwn.Contains(DEFAULT_TABLE)) tableOwn.Insert(0, DEFAULT_TABLE);
        if (!cardOwnDeck.Contains(currentCardDeck)) currentCardDeck = DEFAULT_CARD_DECK;
        if (!tableOwn.Contains(currentTable)) currentTable = DEFAULT_TABLE;
    }
    #endregion

    #region COIN
    public int GetCoin(int theme_id)
    {
        int count;
        if (coin != null && coin.TryGetValue(theme_id, out count))
        {
            return count;
        }
        return 0;
    }

    /// <summary>
    /// Adds to the coins of one theme; the total never goes below zero.
    /// </summary>
    public void AddCoin(int theme_id, int add)
    {
        coin[theme_id] = Math.Max(0, GetCoin(theme_id) + add);
    }

    /// <summary>
    /// Makes sure the normal theme and every event theme of the table have a coin entry.
    /// </summary>
    public void InitEventCoin()
    {
        if (coin == null) coin = new Dictionary<int, int>();
        if (!coin.ContainsKey(0)) coin.Add(0, 0);

        List<ExportCookTheme> themes = UnitySingleton<DataManager>.Instance.GetCookThemeList();
        if (themes == null)
            return;

        for (int i = 0; i < themes.Count; i++)
        {
            if (themes[i].type == ThemeType.Event && !coin.ContainsKey(themes[i].theme_id))
            {
                coin.Add(themes[i].theme_id, 0);
            }
        }
    }
    #endregion

    #region CARD / TABLE
    public int CardDeckOwnCount()
    {
        return cardOwnDeck.Count;
    }

    public bool IsCardDeckOwn(int sid)
    {
        return cardOwnDeck.Contains(sid);
    }

    public bool IsTableOwnID(int sid)
    {
        return tableOwn.Contains(sid);
    }

    public void AddCardDeck(int sid)
    {
        if (!cardOwnDeck.Contains(sid))
        {
            cardOwnDeck.Add(sid);
        }
    }

    public void AddTable(int sid)
    {
        if (!tableOwn.Contains(sid))
        {
            tableOwn.Add(sid);
        }
    }
    #endregion
}
