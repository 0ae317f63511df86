using System.Collections.Generic;
using System.Text;

/// <summary>
/// One deal read from a deal file. The text is 52 comma-separated cards, each a suit letter
/// (H heart, S spade, D diamond, C clover) and a number 1..13, e.g. "H1,S13,D10,...". Spaces
/// around a card are ignored. Cards 0..27 are the tableau row by row, 28..51 the stock (51 on
/// top). A token that is not a card is skipped.
/// </summary>
public class CompleteCardDeckList
{
    public List<PreShuffleInfo> _dataList = new List<PreShuffleInfo>(52);

    public CompleteCardDeckList()
    {
    }

    public CompleteCardDeckList(StringBuilder sb)
    {
        string[] tokens = sb.ToString().Split(',');
        for (int i = 0; i < tokens.Length; i++)
        {
            string token = tokens[i].Trim();
            if (token.Length < 2)
                continue;

            int num;
            if (!int.TryParse(token.Substring(1), out num) || num < 1 || num > 13)
                continue;

            PreShuffleInfo info = new PreShuffleInfo();
            info._cardNum = num;
            switch (char.ToUpperInvariant(token[0]))
            {
                case 'H': info._poolName = POOL_NAME.HEART; break;
                case 'S': info._poolName = POOL_NAME.SPADE; break;
                case 'D': info._poolName = POOL_NAME.DIAMOND; break;
                case 'C': info._poolName = POOL_NAME.CLOVER; break;
                default: continue;
            }
            _dataList.Add(info);
        }
    }
}
