using System.Collections;
using UnityEngine;
using Stage = StageInfo.StageInfo;

/// <summary>
/// Class that creates shadows to indicate the top and the bottom when applying the drag event animation to the cards
/// 카드에 드래그 이벤트 애니메이션 적용시 카드 상하단을 알리는 그림자를 생성 하는 클래스
/// </summary>
public class Shadow : CObject
{
    public bool _isShadowProcessing     { get; private set; }

    static AppManager   _appManager;

    /// <summary>
    /// Shadow size, height adjusted according to the number of cards
    /// 그림자 크기, 카드 수에 따라 높이 조정
    /// </summary>

    Dimension           _dimension  = new Dimension(110, 150);

    /// <summary>
    /// Shadow position value setting
    /// 그림자 위치 값 설정
    /// 
    /// _start = Animation's first position of the shadow
    ///         그림자의 애니메이션 시작 위치
    ///    
    /// _end = Animation's end position of the shadow
    ///         그림자의 애니메이션 끝 위치
    /// </summary>
    Vector3             _start      = new Vector3(0.0f, 73.0f, 0.0f);
    Vector3             _end        = new Vector3(13.0f, 63.0f, 0.0f);
    
    
    // Variable for processing coroutine
    // 코루틴 처리를 위한 변수
    System.Collections.IEnumerator  _moveProc;
    System.Collections.IEnumerator  _endMoveProc;

    // Transform to move shadow
    // 그림자 이동을 시키기 위한 Transform
    Transform   _shadowTr;
    UISprite    _shadow;

    // Property to keep track of which cards are being manipulated
    // 어떤 카드가 조작 중인지 추적하기 위한 속성
    CCard       _parentCard;
    
    // Shadow on / off animation speed
    // 쉐도우 on / off 애니메이션 스피드
    float       _speed;
    public static string _shadowName = "cardshadow";
    
    public override void Awake()
    {
        base.Awake();

        _shadowTr = _transform.Find("Sprite");
        _shadow = _shadowTr.GetComponent<UISprite>();

        // Static and shared by every shadow, so it is fetched once.
        if(null == _appManager)
        {
            _appManager = AppManager.Instance;
        }
    }

    /// <summary>
    /// A function that synchronizes the temporary cards created by touch events with the original ones, loads shadow sprites per card and sets the dept, dimensions, and position values of shadows.
    /// 터치 이벤트로 만들어진 임시 카드를 원본 카드와 동기화 시키고 카드 당 그림자 스프라이트를 로드 하고 그림자의 뎁스, 크기, 위치 값을 설정하는 함수
    /// </summary>
    /// <param name="card">Temporary cards created by touch events 터치 이벤트로 만들어진 임시 카드</param>
    /// <param name="cardCount">Number of cards that the card variable holds  card 변수가 가진 카드의 수</param>
    /// <param name="depth">Card's object depth 카드의 오브젝트 깊이</param>
    public override CObject SetPosition(CCard card, int cardCount, int depth)
    {
        // The atlas reloads only when it is missing or named differently from the current deck, so
        // a pooled shadow picks up a deck change on reuse.
        if((null == _shadow.atlas) || (_shadow.atlas.name.Equals(_appManager.UserItem.currentCardDeck.ToString())) == false)
        {
            UIAtlas cardAtlas = ResourceHelper.LoadResource<UIAtlas>(string.Format("Cards/{0}", _appManager.UserItem.currentCardDeck));
            _shadow.atlas = cardAtlas;
        }

        if(string.IsNullOrEmpty(_shadow.spriteName) == true)
        {
            _shadow.spriteName = _shadowName;
        }

        _parentCard = card;
        // At 15 each slide takes about 1/15 s, roughly 0.067 s, at a steady frame rate.
        _speed = 15.0F;
        _isShadowProcessing = false;
        
        // Local position and scale are reset after reparenting because assigning parent keeps
        // world values.
        _transform.parent = card._transform;
        _transform.localPosition = Vector3.zero;
        _transform.localScale = Vector3.one;

        _shadowTr.localPosition = _start;
        _shadow.depth = depth;

        // Height grows 35 per card: 1 card gives 185 and 3 cards give 255. Width stays 110.
        _dimension.y = 150 + 35 * cardCount;
        _shadow.SetDimensions(_dimension.x, _dimension.y);

        // Lets NGUI widgets find their panel again after the reparent.
        NGUITools.MarkParentAsChanged(_gameobject);

        ObjectOn();

        return this;
    }

    public override void ObjectOn()
    {
        _gameobject.SetActive(true);

        _moveProc = MoveProc();
        StartCoroutine(_moveProc);
    }

    /// <summary>
    /// Shadow on Processing animation handling
    /// 그림자 On시 애니메이션 처리
    /// </summary>
    IEnumerator MoveProc()
    {
        _isShadowProcessing = true;

        float   fs = 0.0f;

        while (fs < 1.0f)
        {
            // Vector3.Lerp clamps t, so an overshoot on the last frame still lands on _end.
            fs += Time.smoothDeltaTime * _speed;
            
            _shadowTr.localPosition = Vector3.Lerp(_start, _end, fs);

            yield return null;
        }

        _shadowTr.localPosition = _end;
        _moveProc = null;
        _isShadowProcessing = false;
    }

    /// <summary>
    /// Shadow off processing animation handling
    /// 그림자 Off시 애니메이션 처리
    /// </summary>
    IEnumerator EndMoveProc()
    {
        _isShadowProcessing = true;

        // Slides back from wherever the shadow is, so turning it off mid-slide starts partway.
        Vector3     currentPos = _shadowTr.localPosition;
        float       fs = 0.0f;

        while (fs < 1.0f)
        {
            fs += Time.smoothDeltaTime * _speed;

            _shadowTr.localPosition = Vector3.Lerp(currentPos, _start, fs);

            yield return null;
        }

        _endMoveProc = null;

        _transform.parent = null;
        _isShadowProcessing = false;

        // The card is told the shadow ended before the shadow goes back to the pool.
        if (null != _parentCard)
        {
            _parentCard.ShadowEnd(false);
        }

        ObjectPool.Instance.ReturnObject(POOL_NAME.SHADOW, this);
    }

    public override void SetShadowDepth(int depth)
    {
        // One below the given depth, so the shadow draws under a card at that depth.
        _shadow.depth = depth - 1;
    }

    public override void ObjectOff()
    {
        // The on-slide is stopped so only the off-slide writes localPosition.
        if (_moveProc != null)
        {
            StopCoroutine(_moveProc);
            _moveProc = null;
        }
        _endMoveProc = EndMoveProc();
        StartCoroutine(_endMoveProc);
    }

    /// <summary>
    /// Exits immediately without processing the full ObjectOff process.
    /// ObjectOff 전체 프로세스를 처리하지 않고 즉시 종료합니다.
    /// </summary>
    public void OffNow()
    {
        // Both slides are stopped so neither later returns this object a second time.
        if (_moveProc != null)
        {
            StopCoroutine(_moveProc);
            _moveProc = null;
        }
        if (_endMoveProc != null)
        {
            StopCoroutine(_endMoveProc);
            _endMoveProc = null;
        }
        _isShadowProcessing = false;

        _transform.parent = null;
        if (null != _parentCard)
        {
            _parentCard.ShadowEnd(false);
            _parentCard = null;
        }
        ObjectPool.Instance.ReturnObject(POOL_NAME.SHADOW, this);
    }

    /// <summary>
    /// Same as OffNow, but the card is not told via ShadowEnd.
    /// </summary>
    public void OffOnNewGmae()
    {
        if (_moveProc != null)
        {
            StopCoroutine(_moveProc);
            _moveProc = null;
        }
        if (_endMoveProc != null)
        {
            StopCoroutine(_endMoveProc);
            _endMoveProc = null;
        }
        _isShadowProcessing = false;

        _transform.parent = null;
        _parentCard = null;
        ObjectPool.Instance.ReturnObject(POOL_NAME.SHADOW, this);
    }
}
