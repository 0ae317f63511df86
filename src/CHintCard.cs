/*
 * Shows a pooled hint card that copies a played card's look and glides from a start point to an
 * end point while fading out. InitHintCard copies the card's number and front sprites, builds the
 * suit sprite name, and sets draw depths. It then walks the card's _childCard chain, taking one
 * hint per child from the object pool and stacking each one below its parent. Only the root hint
 * runs the HintProc coroutine; children are parented to the root's transform. When the move ends,
 * ObjectOff returns the children and then the root to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ApiProtocol;

public class CHintCard : CObject
{
    /// <summary>
    /// Pool key passed to ReturnObject. It must name the pool this instance was taken from.
    /// </summary>
    public POOL_NAME _poolName;

    /// <summary>
    /// Local offset of the first child hint under its parent. Each further child in the chain goes
    /// another 35 units lower.
    /// </summary>
    private static readonly Vector3 _localPos = new Vector3(0, -35, 0);
    private static readonly Color[] _labelColor = new Color[] { new Color(0.8f, 0.067f, 0.2f, 1f),
                                                                      new Color(0.133f, 0.2f, 0.2f, 1f) };

    UIWidget _widget;
    Vector3 _startPos;
    Vector3 _endPos;


    UISprite _numberSpr;
    UISprite _numberSpr2;
    UISprite _frontSpr;
    UISprite _sprite;
    
    /// <summary>
    /// True for hints created by InitHintChildCard. ObjectOn starts no coroutine for these, so the
    /// root's move drives them.
    /// </summary>
    private bool _isChild;
    private CCard _child;
    private CHintCard _childHint;
    private Vector3 _calcLocalPos;
    private bool _isTwoNumber;
    private bool _isAcard;
    /// <summary>
    /// Shared by all hint cards and set on the first Awake.
    /// </summary>
    private static ObjectPool _objectPool;



    /// <summary>
    /// Child hints this root borrowed from the pool. ObjectOff releases them and clears the list.
    /// </summary>
    List<CHintCard> _hintCard = new List<CHintCard>(13);

    /// <summary>
    /// Reused for each sprite name. It is cleared before each build so earlier names do not carry
    /// over.
    /// </summary>
    StringBuilder _sb = new StringBuilder();


    public override void Awake()
    {
        base.Awake();

        _widget = _transform.GetComponent<UIWidget>();


        _numberSpr = _transform.Find(string.Format("Number")).GetComponent<UISprite>();
        _numberSpr2 = _transform.Find(string.Format("Number2")).GetComponent<UISprite>();

        _frontSpr = _transform.Find(string.Format("Front")).GetComponent<UISprite>();
        _sprite = _transform.Find(string.Format("Sprite")).GetComponent<UISprite>();

        if (null == _objectPool)
            _objectPool = ObjectPool.Instance;
    }

    /// <summary>
    /// Loads the atlas for the given deck id from Cards/{id}. All four sprites use it, so sprite
    /// names built later must exist in that deck's atlas.
    /// </summary>
    void SetAtlas(int id)
    {
        UIAtlas atlas = ResourceHelper.LoadResource<UIAtlas>(string.Format("Cards/{0}", id));

        _numberSpr.atlas = atlas;
        _numberSpr2.atlas = atlas;
        _frontSpr.atlas = atlas;
        _sprite.atlas = atlas;
    }

    /// <summary>
    /// Sets up a root hint from a card. It reads the user's current deck id, copies the card's
    /// sprites and flags, and picks the suit sprite and number colour. It positions this hint in
    /// world space under CardManager, spawns child hints for every chained card, then starts the
    /// glide towards endPos.
    /// </summary>
    public override CObject InitHintCard(CCard card, Vector3 startPos, Vector3 endPos, int depth)
    {
        var userCardDeck = AppManager.Instance.UserItem.currentCardDeck;

        SetAtlas(userCardDeck);

        _widget.alpha = 1;

        _endPos = endPos;

        // The parent is set before the world position, so startPos is kept as given.
        _transform.parent = CardManager.Instance._transform;
        _transform.position = startPos;
        _transform.localScale = Vector3.one;

        _numberSpr.spriteName = card._numberSpr.spriteName;
        _numberSpr.SetDimensions(card._numberDimension.x, card._numberDimension.y);
        _isTwoNumber = card._isTwoNumber;
        _isAcard = card._isAcard;

        // The second number sprite is shown only for two-number cards. It copies the first
        // number's sprite and size.
        if (_isTwoNumber)
        {
            _numberSpr2.enabled = true;
            _numberSpr2.spriteName = card._numberSpr.spriteName;
            _numberSpr2.SetDimensions(card._numberDimension.x, card._numberDimension.y);
        }
        else
            _numberSpr2.enabled = false;

        _frontSpr.spriteName = card._frontSpr.spriteName;
        
        _sb.Length = 0;

        // Cards above 10 use a per-rank picture unless _isNoJQK is set. With deck 3, a spade 12
        // becomes "3_S_12", or "3_S" when _isNoJQK is set. Spades and clubs get the deck's black
        // number colour, and diamonds and hearts get the red one.
        if (card._cardNum > 10)
        {
            switch (card._poolName)
            {
                case POOL_NAME.SPADE:
                    _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.BLACK);
                    if (card._isNoJQK)
                    {
                        _sb.AppendFormat("{0}_S", userCardDeck);
                    }
                    else
                    {
                        _sb.AppendFormat("{0}_S_{1}", userCardDeck, card._cardNum);
                    }
                    break;

                case POOL_NAME.DIAMOND:
                    _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.RED);
                    if (card._isNoJQK)
                    {
                        _sb.AppendFormat("{0}_D", userCardDeck);
                    }
                    else
                    {
                        _sb.AppendFormat("{0}_D_{1}", userCardDeck, card._cardNum);
                    }
                    break;

                case POOL_NAME.CLOVER:
                    _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.BLACK);
                    if (card._isNoJQK)
                    {
                        _sb.AppendFormat("{0}_C", userCardDeck);
                    }
                    else
                    {
                        _sb.AppendFormat("{0}_C_{1}", userCardDeck, card._cardNum);
                    }
                    break;

                case POOL_NAME.HEART:
                    _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.RED);
                    if (card._isNoJQK)
                    {
                        _sb.AppendFormat("{0}_H", userCardDeck);
                    }
                    else
                    {
                        _sb.AppendFormat("{0}_H_{1}", userCardDeck, card._cardNum);
                    }
                    break;
            }
        }
        else
        {
            // An ace uses "{deck}_S_1" only when _isAcard is set. Otherwise it falls back to the
            // plain suit picture, as ranks 2 to 10 do below.
            if (card._cardNum == 1)
            {
                switch (card._poolName)
                {
                    case POOL_NAME.SPADE:
                        _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.BLACK);
                        if (_isAcard)
                        {
                            _sb.AppendFormat("{0}_S_1", userCardDeck);
                        }
                        else
                        {
                            _sb.AppendFormat("{0}_S", userCardDeck);
                        }
                        break;

                    case POOL_NAME.DIAMOND:
                        _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.RED);
                        if (_isAcard)
                        {
                            _sb.AppendFormat("{0}_D_1", userCardDeck);
                        }
                        else
                        {
                            _sb.AppendFormat("{0}_D", userCardDeck);
                        }
                        break;

                    case POOL_NAME.CLOVER:
                        _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.BLACK);
                        if (_isAcard)
                        {
                            _sb.AppendFormat("{0}_C_1", userCardDeck);
                        }
                        else
                        {
                            _sb.AppendFormat("{0}_C", userCardDeck);
                        }
                        break;

                    case POOL_NAME.HEART:
                        _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.RED);
                        if (_isAcard)
                        {
                            _sb.AppendFormat("{0}_H_1", userCardDeck);
                        }
                        else
                        {
                            _sb.AppendFormat("{0}_H", userCardDeck);
                        }
                        break;
                }
            }
            else
            {
                switch (card._poolName)
                {
                    case POOL_NAME.SPADE:
                        _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.BLACK);
                        _sb.AppendFormat("{0}_S", userCardDeck);
                        break;

                    case POOL_NAME.DIAMOND:
                        _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.RED);
                        _sb.AppendFormat("{0}_D", userCardDeck);
                        break;

                    case POOL_NAME.CLOVER:
                        _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.BLACK);
                        _sb.AppendFormat("{0}_C", userCardDeck);
                        break;

                    case POOL_NAME.HEART:
                        _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.RED);
                        _sb.AppendFormat("{0}_H", userCardDeck);
                        break;
                }
            }

        }

        // A 10 has its own number positions, presumably because its two digits need different
        // placement.
        if (card._cardNum == 10)
            _numberSpr.transform.localPosition = card._numberTenPos;
        else
            _numberSpr.transform.localPosition = card._numberPos;

        // This runs after the suit switch so that the second number copies the colour just chosen.
        if (_isTwoNumber)
        {
            _numberSpr2.color = _numberSpr.color;
            if(card._cardNum == 10)
                _numberSpr2.transform.localPosition = card._underNumberTenPos;
            else
                _numberSpr2.transform.localPosition = card._underNumberPos;
        }

        // Layers within one card: widget at depth, front +1, suit picture +2, both numbers +3.
        // Each child adds 6, so a root at depth 10 has its first child at 16 to 19, which draws
        // above the root.
        _sprite.spriteName = _sb.ToString();
        _widget.depth = depth;
        _frontSpr.depth = depth + 1;
        _sprite.depth = depth + 2;
        _numberSpr2.depth = _numberSpr.depth = depth + 3;

        _isChild = false;

        // Walks the linked chain of child cards. The first child sits at y -35 and the second at y
        // -70 relative to this hint.
        _calcLocalPos = _localPos;
        _child = card._childCard;
        while (_child != null)
        {
            depth += 6;
            // Each child's suit selects the matching hint pool, so every child comes back as the
            // right prefab.
            switch (_child._poolName)
            {
                case POOL_NAME.SPADE:
                    _childHint = _objectPool.GetObject<CHintCard>(POOL_NAME.SPADEHINT);
                    break;
                case POOL_NAME.DIAMOND:
                    _childHint = _objectPool.GetObject<CHintCard>(POOL_NAME.DIAMONDHINT);
                    break;
                case POOL_NAME.CLOVER:
                    _childHint = _objectPool.GetObject<CHintCard>(POOL_NAME.CLOVERHINT);
                    break;
                case POOL_NAME.HEART:
                    _childHint = _objectPool.GetObject<CHintCard>(POOL_NAME.HEARTHINT);
                    break;
            }

            // The child is parented to this hint and added to _hintCard. ObjectOff can then return
            // it with the root.
            _childHint.InitHintChildCard(this, _child, _calcLocalPos, depth);
            _hintCard.Add(_childHint);
            _child = _child._childCard;
            _calcLocalPos.y -= 35f;

        }

        ObjectOn();

        return this;
    }

    /// <summary>
    /// Sets up a chained child hint under its parent hint's transform at localPos. The two-number
    /// and ace flags come from the parent hint card. The sprites, rank and suit come from the child
    /// CCard. The suit picture naming follows the same rules as InitHintCard.
    /// </summary>
    public override void InitHintChildCard(CHintCard card, CCard child, Vector3 localPos, int depth)
    {
        var userCardDeck = AppManager.Instance.UserItem.currentCardDeck;

        SetAtlas(userCardDeck);

        _isChild = true;
        _isTwoNumber = card._isTwoNumber;
        _isAcard = card._isAcard;

        _widget.alpha = 1;

        // As a child of the root's transform, this hint moves with the root during HintProc.
        _transform.parent = card._transform;
        _transform.localScale = Vector3.one;
        _transform.localPosition = localPos;

        _numberSpr.spriteName = child._numberSpr.spriteName;
        _numberSpr.SetDimensions(child._numberDimension.x, child._numberDimension.y);

        if (_isTwoNumber)
        {
            _numberSpr2.enabled = true;
            _numberSpr2.spriteName = child._numberSpr.spriteName;
            _numberSpr2.SetDimensions(child._numberDimension.x, child._numberDimension.y);
        }
        else
            _numberSpr2.enabled = false;

        _frontSpr.spriteName = child._frontSpr.spriteName;

        _sb.Length = 0;

        if (child._cardNum > 10)
        {
            switch (child._poolName)
            {
                case POOL_NAME.SPADE:
                    _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.BLACK);
                    if (child._isNoJQK)
                    {
                        _sb.AppendFormat("{0}_S", userCardDeck);
                    }
                    else
                    {
                        _sb.AppendFormat("{0}_S_{1}", userCardDeck, child._cardNum);
                    }
                    break;

                case POOL_NAME.DIAMOND:
                    _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.RED);
                    if (child._isNoJQK)
                    {
                        _sb.AppendFormat("{0}_D", userCardDeck);
                    }
                    else
                    {
                        _sb.AppendFormat("{0}_D_{1}", userCardDeck, child._cardNum);
                    }
                    break;

                case POOL_NAME.CLOVER:
                    _numberSpr.color =DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.BLACK);
                    if (child._isNoJQK)
                    {
                        _sb.AppendFormat("{0}_C", userCardDeck);
                    }
                    else
                    {
                        _sb.AppendFormat("{0}_C_{1}", userCardDeck, child._cardNum);
                    }
                    break;

                case POOL_NAME.HEART:
                    _numberSpr.color =DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.RED);
                    if (child._isNoJQK)
                    {
                        _sb.AppendFormat("{0}_H", userCardDeck);
                    }
                    else
                    {
                        _sb.AppendFormat("{0}_H_{1}", userCardDeck, child._cardNum);
                    }
                    break;
            }
        }
        else
        {
            if (child._cardNum == 1)
            {
                switch (child._poolName)
                {
                    case POOL_NAME.SPADE:
                        _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.BLACK);
                        if (_isAcard)
                        {
                            _sb.AppendFormat("{0}_S_1", userCardDeck);
                        }
                        else
                        {
                            _sb.AppendFormat("{0}_S", userCardDeck);
                        }
                        break;

                    case POOL_NAME.DIAMOND:
                        _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.RED);
                        if (_isAcard)
                        {
                            _sb.AppendFormat("{0}_D_1", userCardDeck);
                        }
                        else
                        {
                            _sb.AppendFormat("{0}_D", userCardDeck);
                        }
                        break;

                    case POOL_NAME.CLOVER:
                        _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.BLACK);
                        if (_isAcard)
                        {
                            _sb.AppendFormat("{0}_C_1", userCardDeck);
                        }
                        else
                        {
                            _sb.AppendFormat("{0}_C", userCardDeck);
                        }
                        break;

                    case POOL_NAME.HEART:
                        _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.RED);
                        if (_isAcard)
                        {
                            _sb.AppendFormat("{0}_H_1", userCardDeck);
                        }
                        else
                        {
                            _sb.AppendFormat("{0}_H", userCardDeck);
                        }
                        break;
                }
            }
            else
            {
                switch (child._poolName)
                {
                    case POOL_NAME.SPADE:
                        _numberSpr.color =DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.BLACK);
                        _sb.AppendFormat("{0}_S", userCardDeck);
                        break;

                    case POOL_NAME.DIAMOND:
                        _numberSpr.color =DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.RED);
                        _sb.AppendFormat("{0}_D", userCardDeck);
                        break;

                    case POOL_NAME.CLOVER:
                        _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.BLACK);
                        _sb.AppendFormat("{0}_C", userCardDeck);
                        break;

                    case POOL_NAME.HEART:
                        _numberSpr.color = DataManager.Instance.GetCardColor(userCardDeck, CARD_NUMBER_COLOR.RED);
                        _sb.AppendFormat("{0}_H", userCardDeck);
                        break;
                }
            }
        }

        _sprite.spriteName =  _sb.ToString();

        // Number positions follow the same 10-versus-other rule as the root, using the child
        // card's offsets.
        if (child._cardNum == 10)
            _numberSpr.transform.localPosition = child._numberTenPos;
        else
            _numberSpr.transform.localPosition = child._numberPos;

        if (_isTwoNumber)
        {
            _numberSpr2.color = _numberSpr.color;
            if (child._cardNum == 10)
                _numberSpr2.transform.localPosition = child._underNumberTenPos;
            else
                _numberSpr2.transform.localPosition = child._underNumberPos;
        }

        // The depth passed in already includes the parent's +6 step.
        _widget.depth = depth;
        _frontSpr.depth = depth+1;
        _sprite.depth = depth + 2;
        _numberSpr2.depth = _numberSpr.depth = depth+3;

        ObjectOn();
    }
    
    

    /// <summary>
    /// Activates the object, but only a root starts HintProc. The enumerator is stored so that
    /// ObjectOff can stop it early.
    /// </summary>
    public override void ObjectOn()
    {
        _gameobject.SetActive(true);

        if(!_isChild)
        {
            _hintProc = HintProc();
            StartCoroutine(_hintProc);
        }
    }

    IEnumerator _hintProc;
    /// <summary>
    /// Moves from the current position to _endPos in about one second of smoothed frame time. Alpha
    /// falls along the way; for example, fs 0.5 gives alpha 0.85. At the end the hint snaps to
    /// _endPos and releases itself.
    /// </summary>
    IEnumerator HintProc()
    {
        _startPos = _transform.position;
        float fs = 0;
        while(fs < 1.0f)
        {
            fs += Time.smoothDeltaTime;
            _transform.position = Vector3.Lerp(_startPos, _endPos, fs);
            _widget.alpha = Mathf.Lerp(1.5f, 0.2f, fs);
            yield return null;
        }

        _transform.position = _endPos;
        // Clearing the reference first stops ObjectOff from calling StopCoroutine on the coroutine
        // that is calling it.
        _hintProc = null;
        ObjectOff();
    }

    /// <summary>
    /// Stops any running glide and detaches from the parent. It then releases child hints before
    /// returning this one to its pool. Clearing the list means a reused instance starts with no
    /// children and cannot release the old ones twice.
    /// </summary>
    public override void ObjectOff()
    {
        if (_hintProc != null)
        {
            StopCoroutine(_hintProc);
            _hintProc = null;
        }

        _transform.parent = null;
        for (int i = 0; i < _hintCard.Count; i++)
            _hintCard[i].ObjectOff();
        _hintCard.Clear();
        _objectPool.ReturnObject(_poolName, this);
    }
    
}
