/*
 * A pooled combo timer overlay that attaches to a CCard and drains a fill over about ten seconds
 * of counted play, with _isExistComboTime true while it runs. InitComboCard parents it to the card
 * and starts the timer through ObjectOn. ObjectOff stops the timer, detaches the overlay and
 * returns it to the COMBOCARD pool.
 */
using UnityEngine;
using System.Collections;

public class CComboCard : CObject
{
    private static Color[] _colors = new Color[] {new Color(0.282f, 1.000f, 0.000f, 0.6f), new Color(0.282f, 1f, 0f, 0.3f)};

    private UISprite _sprite;
    private IEnumerator _comboTimeCheckProc;
    private CCard _targetCard;
    private Animation _ani;

    public bool _isExistComboTime { get; private set; }

    /// <summary>
    /// Static, so it is resolved by the first Awake and shared by every combo card after that.
    /// </summary>
    private static IngameUIController _ingameController;
    private CardManager _cardManager;
    private static StageManager _stageManager;

    public override void Awake()
    {
        base.Awake();
        _ani = _transform.Find("Card").GetComponent<Animation>();
        _sprite = _transform.Find("Card/Sprite").GetComponent<UISprite>();
        if (null == _ingameController)
        {
            _ingameController = GameObject.Find("UI Root/IngameUI").GetComponent<IngameUIController>();
        }

        if (null == _cardManager)
        {
            _cardManager = UnitySingleton<CardManager>.Instance;
        }

        if (null == _stageManager)
        {
            _stageManager = FindObjectOfType<StageManager>();
        }
    }

    public void InitComboCard(CCard card)
    {
        _targetCard = card;
        _transform.parent = _targetCard._transform;
        _transform.localScale = Vector3.one;
        _transform.localPosition = Vector3.zero;
        _sprite.fillAmount = 1f;

        ObjectOn();
    }

    public void Shake()
    {
        _ani.Play();
    }

    public override void ObjectOn()
    {
        UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.COMBO_START, 1f);
        UnitySingleton<SoundManager>.Instance.TickTockPlay();
        _gameobject.SetActive(true);
        _comboTimeCheckProc = ComboTimeCheck();
        StartCoroutine(_comboTimeCheckProc);
    }

    private IEnumerator ComboTimeCheck()
    {
        float fs = 0F;
        _isExistComboTime = true;
        _sprite.depth = _targetCard._depth + 2;
        _sprite.fillAmount = 1f;
        // fs grows by a tenth of the frame time, so the fill goes from 1 to 0 in about ten
        // seconds; at 60 fps that is about 0.00167 per frame. Time does not count while the
        // tutorial is on, while card clicks are blocked, or while the ads balloon reports
        // complete.
        while (fs < 1f)
        {
            if (!_cardManager._tutorialManager._isTutorialOn && CardManager._canCardClick && !_stageManager._adsBalloon._isAdsBalloonComplete)
            {
                fs += Time.deltaTime * 0.1f;
                // The depth is read again each frame, so the overlay stays two above the card if
                // the card's depth changes.
                _sprite.depth = _targetCard._depth + 2;
                _sprite.fillAmount = Mathf.Lerp(1, 0, fs);
            }
            yield return null;
        }

        _sprite.fillAmount = 0;
        _isExistComboTime = false;
        _comboTimeCheckProc = null;
    }

    public override void ObjectOff()
    {
        if (null != _comboTimeCheckProc)
        {
            StopCoroutine(_comboTimeCheckProc);
            _comboTimeCheckProc = null;
        }
        // Detach before returning to the pool so the overlay no longer follows the card.
        _transform.parent = null;
        _targetCard = null;

        UnitySingleton<ObjectPool>.Instance.ReturnObject(POOL_NAME.COMBOCARD, this);
    }
}
