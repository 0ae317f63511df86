/*
 * Runs one pooled playing card for a solitaire-style board. It builds the card's sprites from the
 * player's chosen deck and tracks where the card sits: the TOP draw/appear area, the BOTTOM
 * columns or the RESULT piles. It moves the card by drag, click, automatic moves, undo, dealing
 * and shuffling. Cards form a chain through _parentCard and _childCard, and depth, press lift,
 * release, shake and the line-aware SetStatus all walk down that chain. Every completed move fills
 * a MOVE_INFO snapshot, detaches the card from its old holder, attaches it to the new one, updates
 * CardManager's line counts and ends with SetCardProcessing(false); UndoCard replays those
 * snapshots backwards. Awake must run before SetPosition or SetSavedData, which both finish by
 * calling ObjectOn to rebuild the visuals, and ObjectOff clears links and coroutines before
 * returning the card to the pool.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System;
using Random = UnityEngine.Random;

/// <summary>
/// 카드 오브젝트
/// </summary>
public class CCard : CObject {

    /// <summary>
    /// Suit pool of this card. It picks black (SPADE, CLOVER) or red (DIAMOND, HEART) number
    /// colours, the suit letter in sprite names and the suffix in GetNumberSprName.
    /// OnTriggerEnter2D compares it between cards to decide whether a drop onto a result pile is
    /// allowed.
    /// </summary>
    [HideInInspector]
    public POOL_NAME _poolName;

    /// <summary>
    /// Label Color
    /// </summary>
    private static Color[] _labelColor = { new Color(0.8f, 0.067f, 0.2f, 1f), new Color(0.133f, 0.2f, 0.2f, 1f) }; 

    /// <summary>
    /// 카드 스케일
    /// </summary>
    private static Vector3 _localScale = new Vector3(1f, 1f, 1f);

    #region Vector Public
    /// <summary>
    /// 카드 자식의 기본 포지션
    /// </summary>
    private static Vector3 _childPosition = new Vector3(0f, -35f, 0f);

    /// <summary>
    /// 뒤집어진 카드의 자식의 기본 포지션
    /// </summary>
    private static Vector3 _childBackPosition = new Vector3(0f, -15f, 0f);

    /// <summary>
    /// 카드 뒷면 로테이션
    /// </summary>
    private static Vector3 _forwardRot = Vector3.zero;

    /// <summary>
    /// 카드 앞면 로테이션
    /// </summary>
    private static Vector3 _backRot = new Vector3(0f, 180f, 0f);

    /// <summary>
    /// Face-up pose. Every flip animation in this class lerps from _backwardQuaternion to this
    /// rotation, and most moves snap the card to it before they start.
    /// </summary>
    private static Quaternion _forwardQuaternion = Quaternion.identity;

    /// <summary>
    /// A half turn about Y, built from _backRot. C# runs static field initializers in textual
    /// order, so _backRot already holds (0,180,0) when this line executes.
    /// </summary>
    private static Quaternion _backwardQuaternion = Quaternion.Euler(_backRot);

    /// <summary>
    /// 카드의 카드 숫자 색상
    /// </summary>
    public Color _numSprStartColor
    {
        get;
        private set;
    }
    #endregion

    #region UISprite Public
    /// <summary>
    /// 카드 숫자 UISprite
    /// </summary>
    public UISprite _numberSpr {
        get;
        private set;
    }

    /// <summary>
    /// 카드 숫자 UISprite2
    /// </summary>
    public UISprite _numberSpr2 {
        get;
        private set;
    }

    /// <summary>
    /// 카드 UISprite
    /// </summary>
    public UISprite _cardSpr {
        get;
        private set;
    }


    /// <summary>
    /// 카드 앞면 UISprite
    /// </summary>
    public UISprite _frontSpr {
        get;
        private set;
    }

    /// <summary>
    /// 카드 뒷면 UISprite
    /// </summary>
    public UISprite _backSpr {
        get;
        private set;
    }
    #endregion

    #region Card Int/Enum
    /// <summary>
    /// 카드가 뒷면인지 앞면인지
    /// </summary>
    public CARD_STATUS _status {
        // FRONT or BACK. SetDepth reads it to decide whether the back sprite is drawn below
        // everything (FRONT, depth+0) or above everything (BACK, depth+5). Because of that,
        // changing it without calling SetDepth leaves the picture out of step.
        get;
        private set;
    }

    /// <summary>
    /// 카드 위치
    /// </summary>
    public CARD_POSITION _position {
        get;
        private set;
    }
    /// <summary>
    /// 카드 라인 (하단에 있을때 필요)
    /// </summary>
    public CARD_LINE _cardLine {
        get;
        private set;
    }

    /// <summary>
    /// 카드 인덱스값
    /// </summary>
    public int _index {
        get;
        // Identity of this card in CardManager: it is compared with _currentClickCardIndex and
        // _clickCardIndex, passed to MoveCardList and stored as _myIndex in every MOVE_INFO used
        // by undo.
        private set;
    }

    /// <summary>
    /// 카드 깊이(앞 뒤 겹침 순서)
    /// </summary>
    public int _depth {
        // Base NGUI depth of the card. The five sprites are laid out at fixed offsets above it,
        // and a child card sits CardManager._cardAddDepth above its parent.
        get;
        private set;
    }

    /// <summary>
    /// 카드 숫자
    /// </summary>
    public int _cardNum {
        get;
        private set;
    }

    /// <summary>
    /// 해당 카드가 드래그될 때 부모
    /// </summary>
    public CCard _currentParentCard
    {
        // Drop target found by OnTriggerEnter2D while the card is held. On release, OnPress
        // attaches the card to it only if the card is within 0.2 world units of it. AutoMoveToCard
        // sets it directly.
        get;
        private set;
    }

    /// <summary>
    /// 카드 이전 깊이(클릭될 때 해제를 위해 필요)
    /// </summary>
    public int _preDepth {
        // Depth before the card was lifted to 200 on press. MOVE_INFO stores it as _depth so that
        // undo and MoveBackProc can put the card back at its old layer.
        get;
        private set;
    }

    /// <summary>
    /// 해당 카드가 앞면 카드(터치가 가능한지) 확인, 처음 하단 카드를 펼칠때 필요
    /// </summary>
    public bool _isActiveCard
    {
        // Whether the card may be picked up. Only the top card of a result pile stays active, so
        // SetParent clears it on the card below, and RemoveChild sets it again once the card on
        // top leaves.
        get;
        private set;
    }
    #endregion

    #region GameObject Public
    /// <summary>
    /// Card Container;
    /// </summary>
    public GameObject _cardSprObject {
        get;
        private set;
    }
    #endregion

    #region Card Data Public
    /// <summary>
    /// 카드 콤보 카드인지
    /// </summary>
    public bool _isComboCard
    {
        get;
        private set;
    }

    /// <summary>
    /// 현재 카드구매에서 선택된 카드
    /// </summary>
    public int _currentCardId
    {
        get;
        private set;
    }

    /// <summary>
    /// 현재 카드 번호 인덱스 값(클로버, 하트, 스페이드, 다이아...)
    /// </summary>
    public int _currentCardNumIndex
    {
        get;
        private set;
    }

    /// <summary>
    /// 현재 카드 번호(위에있는)의 포지션
    /// </summary>
    public Vector3 _numberPos
    {
        get;
        private set;
    }

    /// <summary>
    /// 현재 카드 번호(밑에 있는)의 포지션
    /// </summary>
    public Vector3 _underNumberPos
    {
        // Position of the lower, mirrored number sprite. It is derived from _numberPos when the
        // card is set up, and it is used only when the card shows two numbers.
        get;
        private set;
    }

    /// <summary>
    /// 현재 카드 10번호(위에있는)의 포지션
    /// </summary>
    public Vector3 _numberTenPos
    {
        // Position of the upper number for the value 10. It shares _numberPos's y and z, but takes
        // its x from the deck data so a two-digit number fits.
        get;
        private set;
    }

    /// <summary>
    /// 현재 카드 10번호(밑에있는)의 포지션
    /// </summary>
    public Vector3 _underNumberTenPos
    {
        get;
        private set;
    }

    /// <summary>
    /// 현재 카드 번호의 너비/높이
    /// </summary>
    public Dimension _numberDimension
    {
        get;
        private set;
    }

    /// <summary>
    /// 현재 카드가 숫자가 위 아래에 두개 존재하는지
    /// </summary>
    public bool _isTwoNumber
    {
        get;
        private set;
    }

    /// <summary>
    /// 카드가 앞면이 두개인지
    /// </summary>
    public bool _isDoubleFront
    {
        get;
        private set;
    }

    /// <summary>
    /// 카드가 사칙연산이 없는 카드인지
    /// </summary>
    public bool _isNoJQK
    {
        get;
        private set;
    }

    /// <summary>
    /// 카드가 에이스 카드인지
    /// </summary>
    public bool _isAcard
    {
        get;
        private set;
    }
    #endregion

    #region Manager Static
    /// <summary>
    /// The manager references are static, so every card shares them. Awake looks each one up only
    /// while it is still null, so the lookups happen once, for the first card that wakes.
    /// </summary>
    private static AppManager _appManager;

    private static CardManager _cardManager;

    private static DataManager _dataManager;

    private static SoundManager _soundManager;

    /// <summary>
    /// Found by the scene path "UI Root/IngameUI" rather than as a singleton. OnPress and OnDrag
    /// use its GetScreenToWorld to turn the mouse position into world space.
    /// </summary>
    private static IngameUIController _ingameUIController;

    private static ObjectPool _objectPool;

    /// <summary>
    /// Not a singleton lookup: Awake copies it from _cardManager._stageManager, so it can only be
    /// filled after _cardManager.
    /// </summary>
    private static StageManager _stageManager;
    #endregion

    /// <summary>
    /// 카드의 기본 Depth
    /// </summary>
    private static int _DEFAULTDEPTH = 1;

    /// <summary>
    /// 결과에서의 현재 카드 개수(되돌리기에서 사용한다)
    /// </summary>
    private int _resultPosCount = 0;

    #region Card String Public
    /// <summary>
    /// 관련 이름 미리 생성
    /// </summary>
    private StringBuilder _sb = new StringBuilder();

    /// <summary>
    /// 관련 이름 미리 생성
    /// </summary>
    private const string CARD = "Card";

    /// <summary>
    /// 관련 이름 미리 생성
    /// </summary>
    private const string BOTBASE = "BotBase";

    /// <summary>
    /// 관련 이름 미리 생성
    /// </summary>
    private const string UPBASE = "UpBase";
    #endregion

    #region Card Private
    //카드 이동값
    private Vector3 _moveDelta;

    /// <summary>
    /// 2D collider on the card root. OnPress sets isTrigger to the pressed state, so trigger
    /// overlaps that feed OnTriggerEnter2D come while the card is held and ordinary collisions
    /// resume after release.
    /// </summary>
    private Collider2D _collider;
    #endregion

    #region CCard
    /// <summary>
    /// 카드 부모
    /// </summary>
    [HideInInspector]
    public CCard _parentCard;

    /// <summary>
    /// 카드 자식
    /// </summary>
    [HideInInspector]
    public CCard _childCard;
    #endregion

    #region CardBasePos
    /// <summary>
    /// 카드 하단의 Base
    /// </summary>
    [HideInInspector]
    public CardBasePos _cardBasePos;

    /// <summary>
    /// 카드 결과의 Base
    /// </summary>
    [HideInInspector]
    public CardBasePos _cardResultPos;
    #endregion

    #region CCard Private
    /// <summary>
    /// Auto Move Card
    /// </summary>
    private CCard _checkTriggerCard;
    #endregion

    #region CardBasePos Private
    /// <summary>
    /// Empty bottom base found under a held king (number 13), or passed in by AutoMoveToBottom. A
    /// release consumes it in OnPress, and NullTempCard clears it.
    /// </summary>
    private CardBasePos _checkBasePos;

    /// <summary>
    /// Empty result base found under a held ace (number 1), or passed in by AutoMoveToResult.
    /// OnPress tests it after the card target and the bottom base.
    /// </summary>
    private CardBasePos _checkResultBasePos;
    #endregion

    #region Vector3 Private
    /// <summary>
    /// 카드의 이전 포지션(이동 실패시 돌아갈 포지션)
    /// </summary>
    private Vector3 _prePosition;
    #endregion

    #region Card Sprite Name Public
    /// <summary>
    /// 카드 숫자 판단
    /// </summary>
    private const string _one = "1";

    /// <summary>
    /// 카드 숫자 판단
    /// </summary>
    private const string _eleven = "11";

    /// <summary>
    /// 카드 숫자 판단
    /// </summary>
    private const string _twelve = "12";

    /// <summary>
    /// 카드 숫자 판단
    /// </summary>
    private const string _thirteen = "13";
    #endregion

    #region Private
    //카드가 드래그인지 확인
    private bool _isOnDrag = false;
    #endregion

    #region Coroutine Private
    /// <summary>
    /// Running MoveBackProc, if any. A non-null value stops OnPress from starting a second
    /// snap-back. The coroutine clears it at its end, and ObjectOff stops it when the card is
    /// returned to the pool.
    /// </summary>
    private IEnumerator _moveBackProc;

    /// <summary>
    /// Child transform that carries every sprite. Press and Release move only this child by
    /// (-2,2,0), so the root transform, its collider and any drag position stay where they are.
    /// </summary>
    private Transform _pressTr;

    /// <summary>
    /// Animation on the "Card" container, restarted by Shake when a card snaps back after a refused
    /// move.
    /// </summary>
    private Animation _ani;

    /// <summary>
    /// Progress rate for spring moves. Loops add deltaTime times this to fs and stop at 1, so the
    /// default 4 takes about 0.25 s and the 10 set by SetPosition, SetSavedData and the
    /// auto-complete paths takes about 0.1 s.
    /// </summary>
    private float _speed = 4f;

    /// <summary>
    /// Strength passed to NGUIMath.SpringLerp for regular moves. The last step of each loop also
    /// snaps the card exactly onto the end point.
    /// </summary>
    private float _spring = 4f;

    /// <summary>
    /// Rate for flip animations. At 15 the flip counter reaches 1 in about 1/15 s, often before the
    /// position counter running beside it.
    /// </summary>
    private float _rotSpeed = 15f;

    /// <summary>
    /// Progress rate for the opening deal in CardFirstEvent only: 8 means each leg of the deal
    /// takes about 0.125 s.
    /// </summary>
    private float _startSpeed = 8f;

    /// <summary>
    /// SpringLerp strength for the opening deal only.
    /// </summary>
    private float _startSpring = 4f;

    /// <summary>
    /// Rate of the press lift in PressProcess: 15 gives a lift of about 67 ms.
    /// </summary>
    private float _pressSpeed = 15f;

    /// <summary>
    /// Rate of the release drop in ReleaseProcess, matching the press lift.
    /// </summary>
    private float _releaseSpeed = 15f;

    /// <summary>
    /// Pause after an automatic move before the shadow and the press lift are released.
    /// MoveBackProc waits this plus 0.2 s, 0.28 s in all, after a refused drag.
    /// </summary>
    private float _moveEndDelay = 0.08f;

    /// <summary>
    /// One frame's Time.smoothDeltaTime, read once per loop step so that two counters advanced in
    /// the same step, position and rotation, use the same value.
    /// </summary>
    private float _smoothDeltaTime;

    // Press Or Release
    private bool _isOnPress = false;

    /// <summary>
    /// Start point of the move coroutine that is currently running. Each coroutine sets it just
    /// before its loop, in world or local space depending on the move.
    /// </summary>
    private Vector3 _start;

    /// <summary>
    /// End point of the move coroutine that is currently running. Some coroutines set it first to a
    /// placeholder and then overwrite it before their loop.
    /// </summary>
    private Vector3 _end;
    #endregion

    #region Private 추가 도움 변수
    /// <summary>
    /// 현재 카드가 셔플 별, 하, 중, 상 중에서 어떤 위치인지
    /// </summary>
    private SHUFFLE_BOTTOM_CARD_INDEX _shuffleInfo;

    /// <summary>
    /// Pooled Shadow taken on press. SetDepth keeps it one below the card, OffShadow hides it, and
    /// ShadowEnd only forgets the reference.
    /// </summary>
    private Shadow _shadow;

    /// <summary>
    /// Start of the shuffle fly-in. It comes from the shuffle info for a full shuffle, or is
    /// shifted 0.15 sideways from the card for a top-only shuffle.
    /// </summary>
    private Vector3 _shuffleStart;

    /// <summary>
    /// Set by the CompleteShuffleMove callback that CShuffleCard receives. ShuffleMoveProc polls it
    /// every frame before showing the card's sprites again.
    /// </summary>
    private bool _isShuffleMoveComplete;
    #endregion

    #region Combo Private
    /// <summary>
    /// Combo event flags, each paired with the transform where its counter pops up: a face-down
    /// parent was revealed, a card reached a result pile, or a card moved onto another bottom card
    /// or base. Moves set them, and CheckComboCard turns each flag that is set into one combo step
    /// and then clears all of them.
    /// </summary>
    private bool _rotBack2FrontCheck;

    private Transform _rotBack2FrontTransform;

    /// <summary>
    /// Set when a move lands this card on a result pile, either a result card or a result base.
    /// </summary>
    private bool _isMoveResultCheck;

    private Transform _moveResultTransform;

    /// <summary>
    /// Set when the card lands on another bottom card or base, or when it leaves a column root, in
    /// which case the old line's base is stored.
    /// </summary>
    private bool _isUptoAnotherCardCheck;

    private Transform _uptoAnotherCardTransform;

    /// <summary>
    /// Pooled combo visual made by GetComboProc. Shake passes through to it, and SetIsComboCard and
    /// ObjectOff return it to its pool.
    /// </summary>
    private CComboCard _comboCard;

    /// <summary>
    /// Set when a combo card reaches a result pile. It ends GetComboProc's waiting loop with a
    /// success.
    /// </summary>
    private bool _isComboComplete;
    #endregion

    /// <summary>
    /// Wiring for the static managers, the child sprites and the direction helper. The card needs a
    /// child PressTr holding Card/Sprite, Card/Front, Card/Back, Card/Number and Card/Number2; if
    /// one is missing, Transform.Find returns null and the chained GetComponent throws.
    /// </summary>
    public override void Awake() {
        base.Awake();
        if(null == _appManager) {
            _appManager = UnitySingleton<AppManager>.Instance;
        }
        if(null == _cardManager) {
            _cardManager = UnitySingleton<CardManager>.Instance;
        }
        if(null == _dataManager) {
            _dataManager = UnitySingleton<DataManager>.Instance;
        }
        if(null == _soundManager) {
            _soundManager = UnitySingleton<SoundManager>.Instance;
        }
        if(null == _ingameUIController) {
            _ingameUIController = GameObject.Find("UI Root/IngameUI").GetComponent<IngameUIController>();
        }
        if (null == _objectPool) {
            _objectPool = UnitySingleton<ObjectPool>.Instance;
        }

        // The press child has to be found first, because every sprite lookup below starts from it.
        _pressTr = _transform.Find("PressTr");
        _cardSpr = _pressTr.Find(string.Format("Card/Sprite")).GetComponent<UISprite>();
        _frontSpr = _pressTr.Find(string.Format("Card/Front")).GetComponent<UISprite>();
        _backSpr = _pressTr.Find(string.Format("Card/Back")).GetComponent<UISprite>();
        _numberSpr = _pressTr.Find(string.Format("Card/Number")).GetComponent<UISprite>();
        _numberSpr2 = _pressTr.Find(string.Format("Card/Number2")).GetComponent<UISprite>();
        _cardSprObject = _pressTr.Find(CARD).gameObject;
        _ani = _cardSprObject.GetComponent<Animation>();

        _collider = _transform.GetComponent<Collider2D>();

        // This must come after the CardManager lookup, since the stage manager is read from it.
        if(null == _stageManager) {
            _stageManager = _cardManager._stageManager;
        }

        // Added only when this card has none yet, so a pooled card whose Awake runs again keeps
        // its single CardDirect.
        if(null == _direct) {
            _direct = gameObject.AddComponent<CardDirect>();
            _direct.Init(this, _cardSprObject.transform);
        }
    }

    /// <summary>
    /// Card Data Save, 해당 카드가 숫자가 하나인지 아닌지 확인
    /// </summary>
    /// <returns> true or false</returns>
    private bool isTwoNumber() {
        bool twoNumber = _dataManager.IsTwoNumber(_currentCardId);
        if(_currentCardId == (int)CARD_DECK_KIND.FLOWER && _cardNum > 10) {
            twoNumber = false;
        }
        return twoNumber;
    }

    /// <summary>
    /// Card Data Save, 해당 카드가 양면이 앞면인 카드인지 확인
    /// </summary>
    /// <returns> true or false </returns>
    private bool isDoubleFront() {
        return _dataManager.IsDoubleFront(_currentCardId);
    }

    /// <summary>
    /// Card Data Save, 해당 카드가 숫자 1, JQK 같은 카드인지 확인
    /// </summary>
    /// <returns> true or false </returns>
    private bool isAcard() {
        return _dataManager.IsAcard(_currentCardId);
    }

    /// <summary>
    /// Card Data Save, 해당 카드가 사칙연산이 없는 카드인지 확인(reward 활용도가 다름, 10~J(11)~Q(12)~K(13)~A(1))
    /// </summary>
    /// <returns> true or false</returns>
    private bool isNoJQK() {
        return _dataManager.IsNoJQK(_currentCardId);
    }

    /// <summary>
    /// 카드번호의 스프라이트 이름을 가져오는 메소드
    /// </summary>
    /// <param name="cardIndex"> 카드 Index </param>
    /// <param name="cardNum"> 카드 번호 </param>
    /// <returns> sprite name </returns>
    private string GetNumberSprName(int cardIndex, int cardNum) {
        CARD_DECK_KIND kind = (CARD_DECK_KIND)cardIndex;
        // _sb is shared by every name builder in this class, so it is emptied before each use.
        _sb.Length = 0;
        switch(_poolName) {
            case POOL_NAME.SPADE:
            case POOL_NAME.CLOVER:
                if(kind == CARD_DECK_KIND.OLDPAPER) {
                    return _sb.AppendFormat("{0}_{1}_B", cardIndex, cardNum).ToString();
                }
                else {
                    return _sb.AppendFormat("{0}_{1}", cardIndex, cardNum).ToString();
                }
            case POOL_NAME.DIAMOND:
            case POOL_NAME.HEART:
                if(kind == CARD_DECK_KIND.OLDPAPER) {
                    return _sb.AppendFormat("{0}_{1}_R", cardIndex, cardNum).ToString();
                }
                else {
                    return _sb.AppendFormat("{0}_{1}", cardIndex, cardNum).ToString();
                }

        }
        return string.Empty;
    }

    /// <summary>
    /// 이어하기 저장된 데이터로 카드 설정
    /// </summary>
    /// <param name="info"> 카드 저장 데이터 </param>
    public void SetSavedData(SAVE_CARD_INFO info) {

        // One scratch vector reused for three results. Each assignment copies it, because Vector3
        // is a struct, so overwriting it afterwards does not change the stored values.
        Vector3 vec = new Vector3();

        _speed = 10f;
        _poolName = info._poolName;
        _collider.isTrigger = false;
        _transform.parent = _cardManager._transform;
        _transform.localScale = _localScale;

        _index = info._index;
        _isActive = info._isActive;
        _cardNum = info._cardNum;
        _depth = info._depth;
        _preDepth = info._preDepth;
        _status = info._status;
        _position = info._position;
        _cardLine = info._line;
        // A card restored on a result pile counts as having arrived there once (1). CheckComboCard
        // then refuses combo credit if it reaches a result pile again.
        switch(_position) {
            case CARD_POSITION.TOP:
                _resultPosCount = 0;
                break;
            case CARD_POSITION.BOTTOM:
                _resultPosCount = 0;
                break;
            case CARD_POSITION.RESULT:
                _resultPosCount = 1;
                break;
        }
        _isActiveCard = info._isActiveCard;

        // Must be set before SetAtlas and every DataManager query below, since they all key on it.
        _currentCardId = _appManager.UserItem.currentCardDeck;

        // The atlas has to be in place before any spriteName is assigned below.
        SetAtlas();

        _isTwoNumber = isTwoNumber();
        _isDoubleFront = isDoubleFront();
        _isNoJQK = isNoJQK();
        _isAcard = isAcard();

        // Row of number art for this deck. It becomes the first part of every name built by
        // GetNumberSprName.
        _currentCardNumIndex = _dataManager.CardNumberIndex(_currentCardId);
        _numberPos = _dataManager.GetCardNumberPos(_currentCardId);
        // The ten position keeps the normal y and z and only changes x, as given by the deck data.
        vec.x = _dataManager.GetTenXPos(_currentCardId);
        vec.y = _numberPos.y;
        vec.z = _numberPos.z;
        _numberTenPos = vec;

        // Extra upward shift of the lower number for FLOWER (5) and ALICE (3); every other deck
        // uses 0.
        float ynum = 0f;
        switch((CARD_DECK_KIND)_currentCardId) {
            // 꽃 카드에서 카드 하단의 숫자 위치가 달라 해당 부분을 Y 계산을 예외처리(꽃 카드 특징상)
            case CARD_DECK_KIND.FLOWER:
                ynum = 5f;
                break;
            case CARD_DECK_KIND.ALICE:
                ynum = 3f;
                break;
        }
        // The lower number mirrors the upper one through the centre, shifted 6 left and ynum up.
        // Example: numberPos (-30, 40, 0) on FLOWER gives (-(-30)-6, -40+5, 0) = (24, -35, 0).
        vec.x = -_numberPos.x - 6f;
        vec.y = -_numberPos.y + ynum;
        vec.z = _numberPos.z;
        _underNumberPos = vec;

        vec.x = -_numberTenPos.x - 6f;
        vec.y = -_numberTenPos.y + ynum;
        vec.z = _numberTenPos.z;
        _underNumberTenPos = vec;

        _numberDimension = _dataManager.GetCardNumDimension(_currentCardId);

        // The upper number sprite is always set. The lower one below is shown only for two-number
        // cards.
        _numberSpr.spriteName = GetNumberSprName(_currentCardNumIndex, _cardNum);
        switch((CARD_DECK_KIND)_currentCardId) {
            //꽃 카드에서만 예외적으로 카드 10번이 넘어가면(1 ~ 12) 숫자가 하나만 표시
            case CARD_DECK_KIND.FLOWER:
                if(_cardNum > 10) {
                    _isTwoNumber = false;
                }
                break;
        }
        // The sprite is enabled or disabled explicitly, because a pooled card may still carry the
        // state it had for its previous number.
        if(_isTwoNumber) {
            _numberSpr2.enabled = true;
            _numberSpr2.spriteName = GetNumberSprName(_currentCardNumIndex, _cardNum);
        }
        else {
            _numberSpr2.enabled = false;
        }

        // Same layering as SetDepth, written out here. Example at depth 1: back 1, front 2, card
        // 4, numbers 5 when face up; a face-down card moves the back to 6, above everything, so
        // only the back shows.
        _frontSpr.depth = _depth + 1;
        _cardSpr.depth = _depth + 3;
        _numberSpr2.depth = _numberSpr.depth = _depth + 4;
        switch(_status) {
            case CARD_STATUS.BACK:
                _backSpr.depth = _depth + 5;
                break;
            case CARD_STATUS.FRONT:
                _backSpr.depth = _depth;
                break;
        }
        // ObjectOn builds the sprite names and colours from the fields set above, so it must come
        // last.
        ObjectOn();
    }

    /// <summary>
    /// Reloads "Cards/{id}" only when no atlas is set yet or the current atlas name differs from
    /// the deck id, so the atlas assets must be named after the deck id. All five sprites share the
    /// one atlas.
    /// </summary>
    private void SetAtlas() {
        //카드가 동적으로 바뀔 때 필요
        if(null == _cardSpr.atlas || _cardSpr.atlas.name.Equals(_currentCardId.ToString()) == false) {
            UIAtlas atlas = ResourceHelper.LoadResource<UIAtlas>(string.Format("Cards/{0}", _currentCardId));
            _cardSpr.atlas = atlas;
            _frontSpr.atlas = atlas;
            _backSpr.atlas = atlas;
            _numberSpr.atlas = atlas;
            _numberSpr2.atlas = atlas;
        }
    }

    /// <summary>
    /// 카드 설정(새로운 카드)
    /// </summary>
    /// <param name="position"> 카드 위치 </param>
    /// <param name="index"> 카드 Index </param>
    /// <param name="cardNum"> 카드 번호 </param>
    /// <param name="poolName"> 카드 pool 명 </param>
    public override CObject SetPosition(Vector3 position, int index, int cardNum, POOL_NAME poolName) {
        // The card container may have been hidden by an earlier use; the card starts visible
        // again.
        if(null != _cardSprObject && _cardSprObject.activeSelf == false) {
            _cardSprObject.SetActive(true);
        }
        // A new card has never reached a result pile, so the combo rule in CheckComboCard starts
        // from zero.
        _resultPosCount = 0;

        _direct.Reset();

        _poolName = poolName;
        _collider.isTrigger = false;
        _speed = 10f;
        _cardLine = CARD_LINE.NONE;
        SetDepth(_DEFAULTDEPTH);
        // Reparented under the CardManager root, so the position given is local to that root.
        _transform.parent = _cardManager._transform;
        _transform.localScale = _localScale;

        // Old links from the previous use are dropped. Otherwise SetDepth and the move code would
        // follow them to unrelated cards.
        _parentCard = null;
        _cardBasePos = null;
        _cardResultPos = null;

        _index = index;
        _cardNum = cardNum;
        _currentCardId = _appManager.UserItem.currentCardDeck;

        SetAtlas();

        _isTwoNumber = isTwoNumber();
        _isDoubleFront = isDoubleFront();
        _isNoJQK = isNoJQK();
        _isAcard = isAcard();

        _currentCardNumIndex = _dataManager.CardNumberIndex(_currentCardId);
        _numberPos = _dataManager.GetCardNumberPos(_currentCardId);
        // The ten position keeps the normal y and z and only changes x, as in SetSavedData.
        _numberTenPos = new Vector3(_dataManager.GetTenXPos(_currentCardId), _numberPos.y, _numberPos.z);

        float ynum = 0f;
        switch((CARD_DECK_KIND)_currentCardId) {
            // 꽃 카드에서 카드 하단의 숫자 위치가 달라 해당 부분을 Y 계산을 예외처리(꽃 카드 특징상)
            case CARD_DECK_KIND.FLOWER:
                ynum = 5f;
                break;
            case CARD_DECK_KIND.ALICE:
                ynum = 3f;
                break;
        }

        // Same mirroring as in SetSavedData: x negated minus 6, y negated plus the FLOWER/ALICE
        // offset.
        _underNumberPos = new Vector3(-_numberPos.x - 6f, -_numberPos.y + ynum, _numberPos.z);
        _underNumberTenPos = new Vector3(-_numberTenPos.x - 6f, -_numberTenPos.y + ynum, _numberTenPos.z);

        _numberDimension = _dataManager.GetCardNumDimension(_currentCardId);

        _numberSpr.spriteName = GetNumberSprName(_currentCardNumIndex, _cardNum);
        switch((CARD_DECK_KIND)_currentCardId) {
            //꽃 카드에서만 예외적으로 카드 10번이 넘어가면(1 ~ 12) 숫자가 하나만 표시
            case CARD_DECK_KIND.FLOWER:
                if(_cardNum > 10) {
                    _isTwoNumber = false;
                }
                break;
        }
        if(_isTwoNumber) {
            _numberSpr2.enabled = true;
            _numberSpr2.spriteName = GetNumberSprName(_currentCardNumIndex, _cardNum);
        }
        else {
            _numberSpr2.enabled = false;
        }

        _transform.localPosition = position;
        _transform.rotation = _forwardQuaternion;

        // _preDepth is reset as well, so a refused move right after dealing returns the card to
        // the default depth.
        _preDepth = _depth = _DEFAULTDEPTH;
        SetDepth(_depth);
        ObjectOn();

        return this;
    }

    /// <summary>
    /// Restarts the shake animation from the beginning even if it is already playing. It then
    /// recurses down the child chain and into the combo visual, so a whole returned stack wobbles
    /// together.
    /// </summary>
    public void Shake() {
        if(_ani.isPlaying) {
            _ani.Stop();
        }
        _ani.Play();
        if(null != _childCard) {
            _childCard.Shake();
        }
        if(null != _comboCard) {
            _comboCard.Shake();
        }
    }

    /// <summary>
    /// 하단에 자식이 있는 카드 중 자식 카드로 설정
    /// </summary>
    /// <param name="value"> 활성화 여부 </param>
    public void SetActiveCard(bool value) {
        _isActiveCard = value;
    }

    /// <summary>
    /// 카드 드롭시 카드 리스트 이동할 때 처리(카드 정렬 때문에 필요)
    /// </summary>
    /// <param name="status"> 앞면, 뒷면 </param>
    /// <param name="position"> 상단, 하단 </param>
    /// <param name="cardLine"> 하단일 경우 필요(몇번째) </param>
    public void SetStatus(CARD_STATUS status, CARD_POSITION position, CARD_LINE cardLine, bool moveList = true) {
        if(moveList) {
            // Children are not walked here (checkChild false), because the recursive SetStatus
            // call below reaches each child and each child moves itself.
            MoveCheckCard(status, position, _cardLine, cardLine, false);
            _cardManager.MoveCardList(_position, position, _index);
        }

        _status = status;
        _cardLine = cardLine;
        _position = position;
        if(position == CARD_POSITION.RESULT) {
            _resultPosCount++;
        }
        if(null != _childCard) {
            // The child is called with moveList left at true, so every card in the dragged stack
            // is moved in CardManager's lists under its own index.
            _childCard.SetStatus(status, position, cardLine);
        }
    }

    /// <summary>
    /// Single-card version: it never recurses into children. With checkCard true it walks the whole
    /// stack through MoveCheckCard and adopts the given line. With moveList true it moves only this
    /// card's list entry. The result moves and the undo flip-backs use it.
    /// </summary>
    public void SetStatus(CARD_STATUS status, CARD_POSITION position, bool moveList = true, bool checkCard = false, CARD_LINE cardline = CARD_LINE.ONE) {
        if(checkCard) {
            MoveCheckCard(status, position, _cardLine, cardline, true);
            _cardLine = cardline;
        }

        if(moveList) {
            _cardManager.MoveCardList(_position, position, _index);
        }

        _status = status;
        _position = position;
        if(position == CARD_POSITION.RESULT) {
            _resultPosCount++;
        }
    }

    /// <summary>
    /// 하단에서 늘어난 모든 카드의 리스트를 옮기는 메소드
    /// </summary>
    /// <param name="status"> 앞면, 뒷면 </param>
    /// <param name="position"> 상단, 하단 </param>
    /// <param name="preLine"> 하단일 경우 필요(몇번째) </param>
    /// <param name="curLine"> 하단일 경우 필요(몇번째) </param>
    /// <param name="checkChild"> 자식여부  </param>
    public void MoveCheckCard(CARD_STATUS status, CARD_POSITION position, CARD_LINE preLine, CARD_LINE curLine, bool checkChild) {
        _cardManager.MoveCheckCardList(_position, position, _index, preLine, curLine);
        if(checkChild && null != _childCard) {
            _childCard.MoveCheckCard(status, position, preLine, curLine, checkChild);
        }
    }

    /// <summary>
    /// 카드의 부모 설정
    /// </summary>
    /// <param name="card"> 부모 카드 </param>
    /// <param name="setPos"> 위치 이동</param>
    public void SetParent(CCard card, bool setPos = true) {
        _parentCard = card;
        _parentCard.SetChildCard(this);
        _transform.parent = _parentCard._transform;
        if(setPos) {
            switch(_parentCard._position) {
                case CARD_POSITION.BOTTOM:
                    switch(_parentCard._status) {
                        case CARD_STATUS.BACK:
                            _transform.localPosition = _childBackPosition;
                            break;
                        case CARD_STATUS.FRONT:
                            _transform.localPosition = _childPosition;
                            break;
                    }
                    break;
                case CARD_POSITION.RESULT:
                    _transform.localPosition = _forwardRot;
                    // On a result pile only the top card may be picked up, so the card underneath
                    // stops being active.
                    _parentCard.SetActiveCard(false);
                    break;
            }
            // Recursive, so a moved stack lands with each card _cardAddDepth above the one it sits
            // on.
            SetDepth(_parentCard._depth + CardManager._cardAddDepth, true);
        }
    }

    /// <summary>
    /// 정리 취소할 때 필요한 메소드 => 이동시킬때 쓰는 SetParent 메소드랑 다른 이유는
    /// 이동시킬 때는 부모의 자식위치도 같이 변경되는데 undo 취소할 때 이미 부모 자식은 변경되어있으며 view에만 카드가 이동되야하므로 헷갈리지 않기 위해 만듦
    /// </summary>
    /// <param name="card"> 이전 부모 </param>
    private void UndoSetParent(CCard card) {
        _parentCard = card;
        _parentCard.SetChildCard(this);

        _transform.parent = _parentCard._transform;
        SetDepth(_parentCard._depth + CardManager._cardAddDepth, true);
    }

    /// <summary>
    /// 정리 취소할 때 필요한 메소드 => 이동시킬때 쓰는 SetParent 메소드랑 다른 이유는
    /// 이동시킬 때는 부모의 자식위치도 같이 변경되는데 undo 취소할 때 이미 부모 자식은 변경되어있으며 view에만 카드가 이동되야하므로 헷갈리지 않기 위해 만듦
    /// </summary>
    /// <param name="basePos"> 이전 부모 </param>
    private void UndoSetParent(CardBasePos basePos, CARD_POSITION position) {
        switch(position) {
            case CARD_POSITION.BOTTOM:
                _cardBasePos = basePos;
                _cardBasePos.SetChildCard(this);

                SetDepth(_DEFAULTDEPTH);
                break;
            case CARD_POSITION.RESULT:
                _cardResultPos = basePos;
                _cardResultPos.SetChildCard(this);
                _cardResultPos.SetResultCard(true);

                SetDepth(_DEFAULTDEPTH);
                break;
        }
    }

    /// <summary>
    /// 카드의 부모 설정
    /// </summary>
    /// <param name="basePos"> 부모 </param>
    /// <param name="position"> 상단, 하단 </param>
    /// <param name="setPos"> 위치 이동</param>
    public void SetParent(CardBasePos basePos, CARD_POSITION position, bool setPos = true) {
        switch(position) {
            case CARD_POSITION.BOTTOM:
                _cardBasePos = basePos;
                _cardBasePos.SetChildCard(this);
                if(setPos) {
                    _transform.position = _cardBasePos._transform.position;
                    SetDepth(_DEFAULTDEPTH);
                }
                break;
            case CARD_POSITION.RESULT:
                _cardResultPos = basePos;
                _cardResultPos.SetChildCard(this);
                _cardResultPos.SetResultCard(true);
                if(setPos) {
                    _transform.position = _cardResultPos._transform.position;
                    SetDepth(_DEFAULTDEPTH);
                }
                break;
        }
    }

    /// <summary>
    /// 카드 초반 정렬 세팅
    /// </summary>
    /// <param name="card"> 부모 </param>
    public void SetStartGameParent(CCard card) {
        _parentCard = card;
        _parentCard.SetChildCard(this);
        _transform.position = _cardManager._backCardPos.position;
        SetDepth(_DEFAULTDEPTH);
    }

    /// <summary>
    /// 카드 초평 정보 세팅
    /// </summary>
    /// <param name="basePos"> 부모 </param>
    public void SetStartGameParent(CardBasePos basePos) {
        _cardBasePos = basePos;
        _cardBasePos.SetChildCard(this);
        _transform.position = _cardManager._backCardPos.position;
    }

    /// <summary>
    /// 인게임의 초반 카드 애니메이션 코루틴
    /// </summary>
    /// <returns></returns>
    public IEnumerator CardFirstEvent() {
        float fs = 0f;
        _start = _transform.position;
        // Placeholder end point (zero); each branch below sets the real target.
        _end = _forwardRot;
        FirstEventSetDepth(200);
        yield return null;
        bool isHalf = false;

        if(null != _cardBasePos) {
            _end = _cardBasePos._transform.position;
            while(fs < 1f) {
                fs += Time.smoothDeltaTime * _startSpeed;
                _transform.position = NGUIMath.SpringLerp(_start, _end, _startSpring, fs);
                if(_status == CARD_STATUS.FRONT) {
                    _transform.rotation = Quaternion.Lerp(_backwardQuaternion, _forwardQuaternion, fs);
                    // Halfway through the lerp the card is edge-on, at 90 degrees. Dropping the
                    // back sprite to the base depth at that moment swaps the visible face without
                    // a visible jump.
                    if(fs >= 0.5f && isHalf == false) {
                        isHalf = true;
                        _backSpr.depth = _depth;
                    }
                }
                yield return null;
            }
            // Back to the default column depth once the card has landed on its base.
            SetDepth(_DEFAULTDEPTH);
            _transform.position = _end;
        }

        if(null != _parentCard) {
            // Reparenting keeps the world position, so the local start below is the deck spot
            // expressed under the parent.
            _transform.parent = _parentCard._transform;
            _start = _transform.localPosition;
            _end = _childBackPosition;
            while(fs < 1f) {
                fs += Time.smoothDeltaTime * _startSpeed;
                _transform.localPosition = NGUIMath.SpringLerp(_start, _end, _startSpring, fs);
                if(_status == CARD_STATUS.FRONT) {
                    _transform.rotation = Quaternion.Lerp(_backwardQuaternion, _forwardQuaternion, fs);
                    if(fs >= 0.5f && isHalf == false) {
                        isHalf = true;
                        _backSpr.depth = _depth;
                    }
                }
                yield return null;
            }
            // Depth relative to the parent, so the dealt card draws above the card it covers.
            SetDepth(_parentCard._depth + CardManager._cardAddDepth);
            _transform.localPosition = _end;
        }
        _transform.rotation = _forwardQuaternion;

        _soundManager.PlayEFT(SoundClip.CARD_MOVE, 1f);
        _cardManager.UpCountFirstEvent();
    }

    /// <summary>
    /// 초기화 함수
    /// </summary>
    public void InitRotation() {
        _transform.rotation = _forwardQuaternion;
    }

    /// <summary>
    /// 하단에서 겹친 카드 리스트 설정
    /// </summary>
    /// <param name="card"> 카드 </param>
    public void SetChildCard(CCard card) {
        _childCard = card;
    }

    /// <summary>
    /// 하단에서 겹쳐진 카드 리스트 자식 삭제
    /// </summary>
    public void RemoveChild() {
        _childCard = null;
        if(_position.Equals(CARD_POSITION.RESULT)) {
            SetActiveCard(true);
        }
        if(_status.Equals(CARD_STATUS.BACK)) {
            StartCoroutine(RotateForward());
        }
    }

    /// <summary>
    /// _status를 앞면으로 설정
    /// </summary>
    private IEnumerator RotateForward() {
        float fs = 0f;
        bool isHalf = false;

        _status = CARD_STATUS.FRONT;
        _transform.rotation = _forwardQuaternion;
        while(fs < 1f) {
            fs += Time.smoothDeltaTime * _rotSpeed;
            _transform.rotation = Quaternion.Lerp(_backwardQuaternion, _forwardQuaternion, fs);
            if(fs >= 0.5f && isHalf == false) {
                isHalf = true;
                _backSpr.depth = _depth;
            }
            yield return null;
        }

        _transform.rotation = _forwardQuaternion;
        SetActiveCard(true);

        _stageManager.SetAddGameCoin(CardManager._ROTATEOREMPTY, false);
    }

    /// <summary>
    /// 자동으로 정리
    /// </summary>
    public void AutoCompleteRotateForward() {
        _status = CARD_STATUS.FRONT;

        _backSpr.depth = _depth;
        _transform.rotation = _forwardQuaternion;
        SetActiveCard(true);

        _stageManager.SetAddGameCoin(CardManager._ROTATEOREMPTY, false);
    }

    /// <summary>
    /// 카드 전체 초기화
    /// </summary>
    public void SetClearCard() {
        _status = CARD_STATUS.FRONT;
        _childCard = null;
        _parentCard = null;
        _transform.rotation = _forwardQuaternion;
    }

    /// <summary>
    /// 카드 깊이 설정
    /// </summary>
    /// <param name="depth"> 카드 Depth </param>
    /// <param name="calcChild"> 자식 카드의 depth 계산 여부 </param>
    public void SetDepth(int depth, bool calcChild = true) {
        if(null != _shadow) {
            _shadow.SetShadowDepth(depth - 1);
        }
        _depth = depth;
        _frontSpr.depth = _depth + 1;
        _cardSpr.depth = _depth + 3;
        _numberSpr2.depth = _numberSpr.depth = _depth + 4;
        switch(_status) {
            case CARD_STATUS.BACK:
                _backSpr.depth = _depth + 5;
                break;
            case CARD_STATUS.FRONT:
                _backSpr.depth = _depth;
                break;
        }
        if(calcChild && null != _childCard) {
            _childCard.SetDepth(_depth + CardManager._cardAddDepth, true);
        }
    }

    /// <summary>
    /// Deal-time layout: it always puts the back sprite on top (+5), whatever the status, because
    /// every dealt card starts face down. It never recurses into children.
    /// </summary>
    public void FirstEventSetDepth(int depth) {
        if(null != _shadow) {
            _shadow.SetShadowDepth(depth - 1);
        }
        _depth = depth;
        _frontSpr.depth = depth + 1;
        _cardSpr.depth = depth + 3;
        _numberSpr2.depth = _numberSpr.depth = depth + 4;
        _backSpr.depth = depth + 5;
    }

    /// <summary>
    /// 카드 충돌 체크
    /// </summary>
    /// <param name="col"> 충돌된 Collider</param>
    private void OnTriggerEnter2D(Collider2D col) {
        if(_cardManager._canAutoCheckClick == false) {
            return;
        }
        if(_cardManager._currentClickCardIndex != _index) {
            return;
        }
        if(_isOnPress == false) {
            return;
        }
        // Dispatches on the other collider's tag, which must be exactly "Card", "UpBase" or
        // "BotBase".
        switch(col.tag) {
            case CARD:
                // The target must be a card that is active and face up. Any rejection clears the
                // temporary reference so that a stale target cannot be used.
                _checkTriggerCard = col.GetComponent<CCard>();
                if(null == _checkTriggerCard) {
                    return;
                }
                if(!_checkTriggerCard._isActiveCard) {
                    _checkTriggerCard = null;
                    return;
                }
                if(_checkTriggerCard._status.Equals(CARD_STATUS.BACK)) {
                    _checkTriggerCard = null;
                    return;
                }
                // From the draw area: never onto another draw card. Onto a result card, the suit
                // pool must match and this number must be exactly one higher, and the target is
                // accepted at once without the pattern check. Onto a bottom card, the target must
                // be the last card of its column before the pattern check below.
                switch(_position) {
                    case CARD_POSITION.TOP:
                        switch(_checkTriggerCard._position) {
                            case CARD_POSITION.TOP:
                                _checkTriggerCard = null;
                                return;
                            case CARD_POSITION.RESULT:
                                if(_poolName != _checkTriggerCard._poolName) {
                                    _checkTriggerCard = null;
                                    return;
                                }
                                else {
                                    // Result piles build upward within one suit: a heart 5 is
                                    // accepted on a heart 4 (5 == 4+1), but not on a heart 3.
                                    if(_cardNum != _checkTriggerCard._cardNum + 1) {
                                        _checkTriggerCard = null;
                                        return;
                                    }
                                    else {
                                        _currentParentCard = _checkTriggerCard;
                                        return;
                                    }
                                }
                            case CARD_POSITION.BOTTOM:
                                if(null != _checkTriggerCard._childCard) {
                                    _checkTriggerCard = null;
                                    return;
                                }
                                break;
                        }
                        break;
                    // From a column: never onto the draw area. Onto another column only if the
                    // target is in a different line and has no card on it. Onto a result card only
                    // when this card carries no stack, then the same suit and one-higher rule
                    // applies.
                    case CARD_POSITION.BOTTOM:
                        switch(_checkTriggerCard._position) {
                            case CARD_POSITION.TOP:
                                _checkTriggerCard = null;
                                return;
                            case CARD_POSITION.BOTTOM:
                                if(_checkTriggerCard._cardLine.Equals(_cardLine)) {
                                    _checkTriggerCard = null;
                                    return;
                                }
                                if(null != _checkTriggerCard._childCard) {
                                    _checkTriggerCard = null;
                                    return;
                                }
                                break;
                            case CARD_POSITION.RESULT:
                                if(null != _childCard) {//다른 Card가 겹쳐져있을때 리턴
                                    _checkTriggerCard = null;
                                    return;
                                }
                                if(_poolName != _checkTriggerCard._poolName) {
                                    _checkTriggerCard = null;
                                    return;
                                }
                                else {
                                    if(_cardNum != _checkTriggerCard._cardNum + 1) {
                                        _checkTriggerCard = null;
                                        return;
                                    }
                                    else {
                                        _currentParentCard = _checkTriggerCard;
                                        return;
                                    }
                                }
                        }
                        break;
                    // From a result pile, a card may only go onto a bottom card that has no card
                    // on it, and then the pattern check below applies.
                    case CARD_POSITION.RESULT:
                        switch(_checkTriggerCard._position) {
                            case CARD_POSITION.TOP:
                            case CARD_POSITION.RESULT:
                                _checkTriggerCard = null;
                                return;
                            case CARD_POSITION.BOTTOM:
                                if(null != _checkTriggerCard._childCard) {
                                    _checkTriggerCard = null;
                                    return;
                                }
                                break;
                        }
                        break;
                }
                // Column stacking: CardManager decides which suit pools may sit on each other, and
                // the target must be exactly one higher. A 6 goes onto a 7 but not onto an 8.
                if(_cardManager.CheckValidCardPattern(_poolName, _checkTriggerCard._poolName)) {
                    if(_checkTriggerCard._cardNum != _cardNum + 1) {
                        _checkTriggerCard = null;
                        return;
                    }
                }
                else {
                    _checkTriggerCard = null;
                    return;
                }
                _currentParentCard = _checkTriggerCard;
                _checkTriggerCard = null;
                break;
            // Only an ace (number 1) may take an empty result base; a base that already holds a
            // card is dropped.
            case UPBASE:
                if(_cardNum != 1) {
                    return;
                }
                _checkResultBasePos = col.GetComponent<CardBasePos>();
                if(null != _checkResultBasePos._childCard) {
                    _checkResultBasePos = null;
                    return;
                }
                break;
            // Only a king (13) may take an empty bottom base, and only a base whose _isActive is
            // true.
            case BOTBASE:
                if(_cardNum != 13) {
                    return;
                }
                _checkBasePos = col.GetComponent<CardBasePos>();
                if(_checkBasePos._isActive == false) {
                    _checkBasePos = null;
                    return;
                }
                break;
        }
    }

    /// <summary>
    /// 3,1장 모드에서 클릭시 해당 패턴으로 카드 이동 처리
    /// </summary>
    public void AutoAppearCard(bool isComplete = false) {
        switch(_appManager.UserOption.game_mode) {
            case GameMode.One:
                _cardManager.AppearCardOne();
                StartCoroutine(CardAppearProc(isComplete));
                break;
            case GameMode.Three:
                _cardManager.ClickAppearCardThree();
                break;
        }
    }

    /// <summary>
    /// 3,1장 모드 결과 코루틴
    /// </summary>
    /// <param name="isComplete"></param>
    /// <returns></returns>
    private IEnumerator CardAppearProc(bool isComplete) {
        _cardManager.SetCanAppearCard(false);
        _cardManager.PushAppearPoses();
        _cardManager.AddAppearCard(this, 1);
        SetActiveCard(true);
        // The snapshot takes the status, place and depth from before the flip below, so undo knows
        // the card was face down in the deck.
        MOVE_INFO info = new MOVE_INFO();
        info._myIndex = _index;
        info._preIndex = (int)INDEX_KIND.APPEARBASE;
        info._resultIndex = (int)INDEX_KIND.APPEAR;
        info._parentIsBack = false;
        info._depth = _depth;
        info._position = _position;
        info._status = _status;
        info._lineIndex = _cardLine;
        info._coin = _stageManager._coin;
        _cardManager.SetMoveInfo(info);

        float fs = 0f;
        bool isHalf = false;
        // Set face up at once, without a flip animation. The card flies with its front showing.
        _status = CARD_STATUS.FRONT;
        _transform.rotation = _forwardQuaternion;

        _start = _cardManager._backCardPos.position;
        _end = _cardManager._appearCardPoses[0].position;
        // A refused drag of this card later returns it here through MoveBackProc.
        _prePosition = _end;
        _preDepth = _cardManager.GetAppearThreeDepth();
        
        _soundManager.PlayEFT(SoundClip.CARD_MOVE, 1f);
        // Auto-complete draws use the fast rate of 10, about 0.1 s per move.
        if(isComplete) {
            _speed = 10f;
        }
        SetDepth(300);
        while(fs < 1f) {
            _smoothDeltaTime = Time.smoothDeltaTime;
            fs += _smoothDeltaTime * _speed;
            _transform.position = NGUIMath.SpringLerp(_start, _end, _spring, fs);
            if(fs >= 0.5f && isHalf == false) {
                isHalf = true;
                SetDepth(_preDepth);
            }
            yield return null;
        }
        _transform.position = _end;
        _cardManager.SetCanAppearCard(true);

        _cardManager.SetCardProcessing(false);
    }

    /// <summary>
    /// 3장 모드 클릭 결과
    /// </summary>
    /// <param name="index"> 카드 이동 위치</param>
    /// <param name="preIndex"> 3장모드 자동완료 효과시 되돌리기 처리를 위해 필요</param>
    /// <param name="speed"> 카드 이동 속도 조절</param>
    public void CardAppearThree(int index, int preIndex, float speed = 1f) {
        StartCoroutine(CardAppearThreeProc(index, preIndex, speed));
    }

    /// <summary>
    /// 3장 모드 결과 코루틴
    /// </summary>
    /// <param name="index"> 카드 이동 위치</param>
    /// <param name="preIndex"> 3장모드 자동완료 효과시 되돌리기 처리를 위해 필요</param>
    /// <param name="speed"> 카드 이동 속도 조절</param>
    private IEnumerator CardAppearThreeProc(int index, int preIndex, float speed) {
        SetActiveCard(true);
        MOVE_INFO info = new MOVE_INFO();
        info._myIndex = _index;
        info._preIndex = (int)INDEX_KIND.APPEARBASE;
        info._resultIndex = (int)INDEX_KIND.APPEAR;
        info._parentIsBack = false;
        info._depth = _depth;
        info._position = _position;
        info._status = _status;
        info._lineIndex = _cardLine;
        info._gameKindThree_PreIndex = preIndex;
        info._coin = _stageManager._coin;
        _cardManager.SetMoveInfo(info);

        float fs = 0f;
        bool isHalf = false;
        _status = CARD_STATUS.FRONT;
        _transform.rotation = _forwardQuaternion;

        _start = _cardManager._backCardPos.position;
        _end = _cardManager._appearCardPoses[index].position;
        _prePosition = _end;
        _preDepth = _cardManager.GetAppearThreeDepth();
        SetDepth(200 + _preDepth);
        _soundManager.PlayEFT(SoundClip.CARD_MOVE, 1f);
        while(fs < 1f) {
            _smoothDeltaTime = Time.smoothDeltaTime;
            fs += _smoothDeltaTime * _speed * speed;
            _transform.position = NGUIMath.SpringLerp(_start, _end, _spring, fs);
            if(fs >= 0.5f && isHalf == false) {
                isHalf = true;
                SetDepth(_preDepth);
            }
            yield return null;
        }
        _transform.position = _end;
        
        _cardManager.MinuseAppearThreeCardCount();
        // Only the card sent to slot 0 ends the processing lock.
        if(index.Equals(0)) {
            _cardManager.SetCardProcessing(false);
        }
    }

    /// <summary>
    /// 3장 모드 : 카드 Front로 돌리기
    /// </summary>
    /// <param name="depth"> 카드 Depth</param>
    /// <param name="isComplete"> 자동완료 효과인지</param>
    /// <param name="isLast"> 마지막 카드인지</param>
    public void ResetCardAppear(int depth, bool isComplete = false, bool isLast = false) {
        if(_gameobject.activeSelf) {
            StartCoroutine(ResetCardAppearProc(depth, isComplete, isLast));
        }
        else {
            _transform.rotation = _forwardQuaternion;
            _transform.position = _cardManager._backCardPos.position;
            SetDepth(depth);
            if(isLast) {
                _cardManager.SetCardProcessing(false);
            }
        }
    }

    /// <summary>
    /// 3장 모드 : 카드 Front로 돌리기
    /// </summary>
    /// <param name="depth"> 카드 Depth</param>
    /// <param name="isComplete"> 자동완료 효과인지</param>
    /// <param name="isLast"> 마지막 카드인지</param>
    private IEnumerator ResetCardAppearProc(int depth, bool isComplete, bool isLast) {
        float rotFs = 0f;
        float fs = 0f;
        bool isHalf = false;
        _status = CARD_STATUS.BACK;
        _transform.rotation = _forwardQuaternion;

        _start = _transform.position;
        _end = _cardManager._backCardPos.position;
        if(isComplete) {
            _speed = 10f;
        }

        while(fs < 1f) {
            _smoothDeltaTime = Time.smoothDeltaTime;
            rotFs += _smoothDeltaTime * _rotSpeed;
            fs += _smoothDeltaTime * _speed;
            _transform.rotation = Quaternion.Lerp(_backwardQuaternion, _forwardQuaternion, rotFs);
            _transform.position = NGUIMath.SpringLerp(_start, _end, _spring, fs);
            if(fs >= 0.5f && isHalf == false) {
                isHalf = true;
                SetDepth(depth);
            }
            yield return null;
        }
        _transform.rotation = _forwardQuaternion;
        _transform.position = _end;

        if(isLast) {
            _cardManager.SetCardProcessing(false);
        }
    }

    /// <summary>
    /// 콤보를 체크하는 메소드
    /// </summary>
    private void CheckComboCard() {
        if(_rotBack2FrontCheck == false && _isMoveResultCheck == false && _isUptoAnotherCardCheck == false) {
            _stageManager.InitCombo();
            return;
        }
        if(_resultPosCount > 1) {
            _stageManager.InitCombo();
            _isMoveResultCheck = false;
            _rotBack2FrontCheck = false;
            _isUptoAnotherCardCheck = false;
            _rotBack2FrontTransform = null;
            _moveResultTransform = null;
            _uptoAnotherCardTransform = null;
            return;
        }
        if(_isMoveResultCheck) {
            _stageManager.SetAddCombo();
            if(_cardManager._gameClear == false) {
                (_objectPool.GetObject(POOL_NAME.COMBOCOUNT) as ComboCount).SetComboCount(_moveResultTransform, _stageManager._combo);
            }
        }

        if(_rotBack2FrontCheck) {
            _stageManager.SetAddCombo();
            if(_cardManager._gameClear == false) {
                (_objectPool.GetObject(POOL_NAME.COMBOCOUNT) as ComboCount).SetComboCount(_rotBack2FrontTransform, _stageManager._combo);
            }
        }

        if(_isUptoAnotherCardCheck) {
            _stageManager.SetAddCombo();
            if(_cardManager._gameClear == false) {
                (_objectPool.GetObject(POOL_NAME.COMBOCOUNT) as ComboCount).SetComboCount(_uptoAnotherCardTransform, _stageManager._combo);
            }
        }
        _isMoveResultCheck = false;
        _rotBack2FrontCheck = false;
        _isUptoAnotherCardCheck = false;

        _rotBack2FrontTransform = null;
        _moveResultTransform = null;
        _uptoAnotherCardTransform = null;
    }

    /// <summary>
    /// 카드가 올라가는 코루틴 포함
    /// </summary>
    public void Press() {
        if(null != _pressProc) {
            StopCoroutine(_pressProc);
        }

        if(null != _releaseProc) {
            StopCoroutine(_releaseProc);
        }

        _pressProc = PressProcess();
        StartCoroutine(_pressProc);

        if(null != _childCard) {
            _childCard.Press();
        }
    }

    /// <summary>
    /// 카드가 내려가는 코루틴 포함
    /// </summary>
    /// <param name="now"></param>
    public void Release(bool now) {
        if(null != _pressProc) {
            StopCoroutine(_pressProc);
        }

        if(null != _releaseProc) {
            StopCoroutine(_releaseProc);
        }

        if(now == false) {
            _releaseProc = ReleaseProcess();
            StartCoroutine(_releaseProc);
        }
        else {
            _pressTr.localPosition = Vector3.zero;
        }

        if(null != _childCard) {
            _childCard.Release(now);
        }
    }

    /// <summary>
    /// 카드가 올라가는 코루틴
    /// </summary>
    /// <returns></returns>
    private IEnumerator _pressProc;
    /// <summary>
    /// Eases _pressTr from its current offset to that offset plus (-2,2,0) over about 67 ms. The
    /// handle in _pressProc is cleared at the end, so Press and Release can see that nothing is
    /// running.
    /// </summary>
    private IEnumerator PressProcess() {
        Vector3 start = _pressTr.localPosition;
        Vector3 end = start + new Vector3(-2f, 2f, 0);
        float fs = 0f;
        while(fs < 1f) {
            fs += Time.deltaTime * _pressSpeed;
            _pressTr.localPosition = Vector3.Lerp(start, end, fs);
            yield return null;
        }
        _pressTr.localPosition = end;
        _pressProc = null;
    }

    /// <summary>
    /// 카드가 내려가는 코루틴
    /// </summary>
    /// <returns></returns>
    private IEnumerator _releaseProc;
    /// <summary>
    /// Eases _pressTr from its current offset back to zero, then clears _releaseProc.
    /// </summary>
    private IEnumerator ReleaseProcess() {
        Vector3 start = _pressTr.localPosition;
        Vector3 end = Vector3.zero;
        float fs = 0f;
        while(fs < 1f) {
            fs += Time.deltaTime * _releaseSpeed;
            _pressTr.localPosition = Vector3.Lerp(start, end, fs);
            yield return null;
        }
        _pressTr.localPosition = end;
        _releaseProc = null;
    }

    /// <summary>
    /// 터치시 카드 처리, 마우스 Down/Up/Drage 메소드
    /// </summary>
    /// <param name="value"></param>
    private void OnPress(bool value) {
        // Set before any guard, so even a rejected press switches the collider into trigger mode
        // and back.
        _collider.isTrigger = value;

        if(_cardManager._isCardProcessing) {
            return;
        }
        if(CardManager._canCardClick == false) {
            return;
        }
        // While another card is held (its index stored, −1 meaning none), every other card ignores
        // input.
        if(_cardManager._clickCardIndex != -1 && _cardManager._clickCardIndex != _index) {
            return;
        }
        // Only the GAMEPLAY state accepts input. In Three mode it also waits until no drawn card
        // is still flying.
        switch((GAME_STATUS)_stageManager.CurrentState) {
            case GAME_STATUS.GAMEPLAY:
                switch(_appManager.UserOption.game_mode) {
                    case GameMode.Three:
                        if(_cardManager._appearThreeCardCount > 0) {
                            return;
                        }
                        break;
                }
                break;
            default:
                return;
        }

        //튜토리얼 확인
        if(_appManager.UserPlay.tutorialIndex == 0) {
            if(_cardManager._tutorialManager._canClickTutorialCard == false) {
                return;
            }
            TutorialCard card = _cardManager._tutorialManager.CurrentMoveCard();
            if(card._cardNum.Equals(_cardNum) == false || card._poolName.Equals(_poolName) == false)
                return;
        }
        //카드 작업 시작, 카드 클릭시 올라옴
        if(value) {
            if(_isOnPress) {
                return;
            }
            // A face-down draw card only marks the press, so the release runs the deck-click
            // branch. A face-up draw card must be the current appear card. Every other place
            // requires _isActiveCard.
            switch(_position) {
                case CARD_POSITION.TOP:
                    switch(_status) {
                        case CARD_STATUS.BACK:
                            _isOnPress = value;
                            return;
                        case CARD_STATUS.FRONT:
                            if(_cardManager._appear1Card._index != _index) {
                                return;
                            }
                            break;
                    }
                    break;
                default:
                    if(!_isActiveCard) {
                        return;
                    }
                    break;
            }
            _soundManager.PlayEFT(SoundClip.CARD_OVER, 1f);

            _isOnDrag = false;
            // Offset between the card and the pointer, kept during the drag. Example: card at
            // (1,2) and pointer at (1.2,2.1) give (-0.2,-0.1); with the pointer at (2,3) the card
            // sits at (1.8,2.9).
            _moveDelta = _transform.position - _ingameUIController.GetScreenToWorld(Input.mousePosition);
            // Return point and depth for MoveBackProc if the drop is refused.
            _prePosition = _transform.position;
            _preDepth = _depth;
            // Lifts the held stack above every resting card; the children follow through
            // SetDepth's recursion.
            SetDepth(200);

            _cardManager.SetCurrentClickCard(_index);
            _cardManager.SetClickCardIndex(_index);
            _cardManager.SetHintPlay(false);

            _isOnPress = value;
            if(null != _shadow) {
                _shadow.OffNow();
            }
            // A shadow left over from an earlier press is removed at once before a new one is
            // taken. GetCardCountInChildren(-1) gives the number of cards below this one: a single
            // card gives 0, a card with one child gives 1.
            _shadow = _objectPool.GetObject(POOL_NAME.SHADOW) as Shadow;
            _shadow.SetPosition(this, GetCardCountInChildren(-1), _depth - 1);

            Press();
        }
        else if(value == false) {//카드 취소할 때 이벤트, 이후 위치 처리 및 되돌리기 처리
            if(_isOnPress == false) {
                return;
            }

            bool shadowCheck = true;

            // The lock blocks all other input while the drop resolves. Each successful branch
            // clears it itself, and MoveBackProc clears it when its snap-back ends.
            _cardManager.SetCardProcessing(true);
            _cardManager.SetClickCardIndex(-1);
            _isOnPress = value;
            bool isPreIndexCheck = false;
            // Snapshot for undo, taken before anything moves. Its depth is _preDepth, the depth
            // before the lift to 200, not the current 200.
            MOVE_INFO info = new MOVE_INFO();
            info._myIndex = _index;
            info._depth = _preDepth;
            info._status = _status;
            info._position = _position;
            info._lineIndex = _cardLine;
            info._coin = _stageManager._coin;
            info._preResultCount = _resultPosCount;
            if(null != _currentParentCard) {
                // A drop lands only within 0.2 world units of the target (0.2² = 0.04). At 0.15
                // away the squared distance is 0.0225 and passes; at 0.25 it is 0.0625, and the
                // code falls through to the next target.
                if((_transform.position - _currentParentCard._transform.position).sqrMagnitude <= 0.04f) {
                    switch(_currentParentCard._position) {
                        case CARD_POSITION.RESULT:
                            _soundManager.PlayEFT(_soundManager.GetNoteClip(), 0.7f);
                            break;
                        default:
                            _soundManager.PlayEFT(SoundClip.CARD_MOVE, 1f);
                            break;
                    }
                    // Leaving the draw area updates CardManager's appear stack. Leaving a column
                    // root (no parent) pays the _ROTATEOREMPTY coin. Landing on another bottom
                    // card sets the combo flag at that card.
                    switch(_position) {
                        case CARD_POSITION.TOP:
                            _cardManager.PullAppearCard();
                            if(_currentParentCard._position == CARD_POSITION.BOTTOM) {
                                _isUptoAnotherCardCheck = true;
                                _uptoAnotherCardTransform = _currentParentCard._transform;
                            }
                            break;
                        case CARD_POSITION.BOTTOM:
                            if(null == _parentCard) {
                                _stageManager.SetAddGameCoin(CardManager._ROTATEOREMPTY, false);
                                if(_currentParentCard._position == CARD_POSITION.BOTTOM) {
                                    _isUptoAnotherCardCheck = true;
                                    _uptoAnotherCardTransform = _currentParentCard._transform;
                                }
                            }
                            break;
                    }

                    // Detached to the manager root before the old holder is cleared, so
                    // RemoveChild on the old holder does not drag this card along.
                    _transform.parent = _cardManager._transform;

                    // The previous holder is the parent card, the bottom base or the result base.
                    // Whichever is set becomes info._preIndex. A face-down parent is flagged for
                    // undo and combo, and RemoveChild turns it over.
                    if(null != _parentCard) {
                        info._preIndex = _parentCard._index;
                        if(_parentCard._status.Equals(CARD_STATUS.BACK)) {
                            info._parentIsBack = true;
                            _rotBack2FrontCheck = true;
                            _rotBack2FrontTransform = _parentCard._transform;
                        }
                        isPreIndexCheck = true;
                        _parentCard.RemoveChild();
                    }
                    if(null != _cardBasePos) {
                        info._preIndex = _cardBasePos._index;
                        isPreIndexCheck = true;
                        _cardBasePos.RemoveChild();
                        _cardBasePos = null;
                    }
                    if(null != _cardResultPos) {
                        info._preIndex = _cardResultPos._index;
                        isPreIndexCheck = true;
                        _cardResultPos.RemoveChild();
                        _cardResultPos.SetResultCard(false);
                        _cardResultPos = null;
                    }
                    // With no holder at all, the index is taken from the card's place and line
                    // through GetPreIndex.
                    if(!isPreIndexCheck) {
                        info._preIndex = GetPreIndex();
                    }

                    SetParent(_currentParentCard);

                    info._resultIndex = _currentParentCard._index;

                    // Line counts move with the stack. The stack size is subtracted from the old
                    // line while _cardLine still holds it, and added to the new line after
                    // SetStatus. Example: a 3-card stack from line TWO to line FIVE takes 3 from
                    // TWO and adds 3 to FIVE.
                    if(_position.Equals(CARD_POSITION.BOTTOM)) {
                        _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), -GetCardCountInChildren());
                    }

                    // Adopts the parent's line and updates the manager lists for the whole stack
                    // through the recursive overload.
                    SetStatus(CARD_STATUS.FRONT, _currentParentCard._position, _currentParentCard._cardLine);
                    switch(_position) {
                        case CARD_POSITION.BOTTOM:
                            _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), GetCardCountInChildren());
                            break;
                        case CARD_POSITION.RESULT:
                            // Landing on a result pile completes a running combo card and queues a
                            // combo step at the pile.
                            if(_isComboCard) {
                                _isComboComplete = true;
                            }
                            _isMoveResultCheck = true;
                            _moveResultTransform = _currentParentCard.transform;

                            (_objectPool.GetObject(POOL_NAME.CARDEFFECT) as CCardEffect).SetPosition(_transform);
                            break;
                    }
                    _currentParentCard = null;
                    _cardManager.SetMoveInfo(info);
                    _cardManager.SetCardProcessing(false);
                    // A combo card skips CheckComboCard here.
                    if(!_isComboCard) {
                        CheckComboCard();
                    }
                    TutorialCheck();
                    NullTempCard(false, shadowCheck);
                    return;
                }
            }
            // King onto an empty column. It follows the same detach, relink, line-count and undo
            // steps as the card drop, but always targets a bottom base.
            if(null != _checkBasePos) {
                if((_transform.position - _checkBasePos._transform.position).sqrMagnitude <= 0.04f) {
                    _soundManager.PlayEFT(SoundClip.CARD_MOVE, 1f);
                    //append -> 0 bottom -> null parent 일때 이벤트. 객체 이동시 처리하는 이벤트는 호율성 없이 카드가 하나만 움직이니 체크.
                    switch(_position) {
                        case CARD_POSITION.TOP:
                            _cardManager.PullAppearCard();
                            _isUptoAnotherCardCheck = true;
                            _uptoAnotherCardTransform = _checkBasePos._transform;
                            break;
                        case CARD_POSITION.BOTTOM:
                            // Only a root card below 13 pays the coin and counts as a combo here.
                            // A king moved off one empty column onto another earns nothing.
                            if(null == _parentCard && _cardNum < 13) {
                                _stageManager.SetAddGameCoin(CardManager._ROTATEOREMPTY, false);
                                _isUptoAnotherCardCheck = true;
                                _uptoAnotherCardTransform = _cardManager._cardBasePoses[FastEnumConvert.ToInt32<CARD_LINE>(_cardLine)];
                            }
                            break;
                    }

                    _transform.parent = _cardManager._transform;

                    if(null != _parentCard) {
                        info._preIndex = _parentCard._index;
                        isPreIndexCheck = true;
                        if(_parentCard._status.Equals(CARD_STATUS.BACK)) {
                            info._parentIsBack = true;
                            _rotBack2FrontCheck = true;
                            _rotBack2FrontTransform = _parentCard.transform;
                        }
                        _parentCard.RemoveChild();
                        _parentCard = null;
                    }
                    if(null != _cardBasePos) {
                        info._preIndex = _cardBasePos._index;
                        isPreIndexCheck = true;
                        _cardBasePos.RemoveChild();
                        _cardBasePos = null;
                    }
                    if(null != _cardResultPos) {
                        info._preIndex = _cardResultPos._index;
                        isPreIndexCheck = true;
                        _cardResultPos.RemoveChild();
                        _cardResultPos.SetResultCard(false);
                        _cardResultPos = null;
                    }
                    if(!isPreIndexCheck) {
                        info._preIndex = GetPreIndex();
                    }

                    // Relinks to the base and snaps the card onto it. The base's index becomes the
                    // undo result index.
                    SetParent(_checkBasePos, CARD_POSITION.BOTTOM);
                    info._resultIndex = _cardBasePos._index;

                    if(_position.Equals(CARD_POSITION.BOTTOM)) {
                        _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), -GetCardCountInChildren());
                    }

                    SetStatus(CARD_STATUS.FRONT, CARD_POSITION.BOTTOM, _cardBasePos._cardLine);
                    _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), GetCardCountInChildren());
                    //콤보 액션
                    _checkBasePos = null;
                    _cardManager.SetMoveInfo(info);
                    _cardManager.SetCardProcessing(false);
                    CheckComboCard();
                    TutorialCheck();
                    NullTempCard(false, shadowCheck);
                    return;
                }
            }
            // Ace onto an empty result base. It plays the note sound, may complete a combo card,
            // and moves through the same detach and relink steps.
            if(null != _checkResultBasePos) {
                if((_transform.position - _checkResultBasePos._transform.position).sqrMagnitude <= 0.04f) {
                    _soundManager.PlayEFT(_soundManager.GetNoteClip(), 0.7f);
                    if(_isComboCard) {
                        _isComboComplete = true;
                    }
                    switch(_position) {
                        case CARD_POSITION.TOP:
                            _cardManager.PullAppearCard();
                            break;
                        case CARD_POSITION.BOTTOM:
                            if(null == _parentCard) {
                                _stageManager.SetAddGameCoin(CardManager._ROTATEOREMPTY, false);
                                _isUptoAnotherCardCheck = true;
                                _uptoAnotherCardTransform = _cardManager._cardBasePoses[FastEnumConvert.ToInt32<CARD_LINE>(_cardLine)];
                            }
                            break;
                    }

                    _transform.parent = _cardManager._transform;

                    if(null != _parentCard) {
                        info._preIndex = _parentCard._index;
                        if(_parentCard._status.Equals(CARD_STATUS.BACK)) {
                            info._parentIsBack = true;
                            _rotBack2FrontCheck = true;
                            _rotBack2FrontTransform = _parentCard.transform;
                        }
                        isPreIndexCheck = true;
                        _parentCard.RemoveChild();
                        _parentCard = null;
                    }
                    if(null != _cardBasePos) {
                        info._preIndex = _cardBasePos._index;
                        isPreIndexCheck = true;
                        _cardBasePos.RemoveChild();
                        _cardBasePos = null;
                    }
                    if(null != _cardResultPos) {
                        info._preIndex = _cardResultPos._index;
                        isPreIndexCheck = true;
                        _cardResultPos.RemoveChild();
                        _cardResultPos.SetResultCard(false);
                        _cardResultPos = null;
                    }
                    if(!isPreIndexCheck) {
                        info._preIndex = GetPreIndex();
                    }

                    SetParent(_checkResultBasePos, CARD_POSITION.RESULT);
                    info._resultIndex = _cardResultPos._index;

                    if(_position.Equals(CARD_POSITION.BOTTOM)) {
                        _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), -GetCardCountInChildren());
                    }

                    // Read before SetStatus changes _position. Moving an ace between result bases
                    // therefore sets no result combo.
                    if(!_position.Equals(CARD_POSITION.RESULT)) {
                        _isMoveResultCheck = true;
                    }

                    // Single-card status update: checkCard moves the check lists and takes the
                    // base's line, and moveList moves this card's list entry.
                    SetStatus(CARD_STATUS.FRONT, CARD_POSITION.RESULT, true, true, _checkResultBasePos._cardLine);
                    _moveResultTransform = _checkResultBasePos._transform;

                    (_objectPool.GetObject(POOL_NAME.CARDEFFECT) as CCardEffect).SetPosition(_transform);

                    _checkResultBasePos = null;
                    _cardManager.SetMoveInfo(info);
                    _cardManager.SetCardProcessing(false);
                    if(!_isComboCard) {
                        CheckComboCard();
                    }
                    TutorialCheck();
                    NullTempCard(false, shadowCheck);
                    return;
                }
            }

            // No target fits. A face-down draw card is a deck click: One mode draws when
            // CardManager allows, and Three mode draws only when no drawn cards are in flight.
            // Either way the combo resets.
            switch(_status) {
                case CARD_STATUS.BACK://3,1장 모드에서 어펜드 가능한지 확인
                    switch(_position) {
                        case CARD_POSITION.TOP:
                            switch(_appManager.UserOption.game_mode) {
                                case GameMode.One:
                                    if(_cardManager._canAppearCard) {
                                        _cardManager.AppearCardOne();
                                        StartCoroutine(CardAppearProc(false));
                                        _cardManager.SetHintPlay(false);
                                        _stageManager.InitCombo();
                                        TutorialCheck();
                                    }
                                    break;
                                case GameMode.Three:
                                    if(_cardManager._appearThreeCardCount.Equals(0)) {
                                        _cardManager.ClickAppearCardThree();
                                        _cardManager.SetHintPlay(false);
                                        _stageManager.InitCombo();
                                    }
                                    break;
                            }
                            break;
                    }
                    // Returns without NullTempCard, so the deck click leaves no shadow or lift to
                    // undo.
                    return;
                case CARD_STATUS.FRONT:// 결과 처리별로 작업
                    switch(_position) {
                        case CARD_POSITION.BOTTOM:
                        case CARD_POSITION.TOP:
                        case CARD_POSITION.RESULT:
                            // A plain click (no drag) first offers the card to
                            // CardManager.CheckAutoMove. If the manager moves it, nothing else
                            // happens here. A dragged card never auto-moves.
                            if(!_isOnDrag && _cardManager.CheckAutoMove(this)) {
                                TutorialCheck();
                                return;
                            }
                            _cardManager.AutoCheckComplte();
                            break;
                    }
                    // Snap-back for a refused move. shadowCheck becomes false because MoveBackProc
                    // releases the shadow and the lift itself once it has landed.
                    if(null == _moveBackProc) {
                        _moveBackProc = MoveBackProc();
                        StartCoroutine(_moveBackProc);
                        shadowCheck = false;
                    }
                    break;
            }
            NullTempCard(false, shadowCheck);
        }
    }

    /// <summary>
    /// 쉐도우 제거(UI 처리중 카드 경계를 통해서 걸러보이는 현상 처리)
    /// </summary>
    /// <param name="offNow"></param>
    public void ShadowEnd(bool offNow = false) {
        if(null != _shadow) {
            if(offNow) {
                _shadow.OffOnNewGmae();
            }
            _shadow = null;
        }
    }

    /// <summary>
    /// Advances the tutorial when the card that just moved matches the current tutorial card by
    /// number and suit pool.
    /// </summary>
    private void TutorialCheck() {
        if(_appManager.UserPlay.tutorialIndex == 0) {
            TutorialCard card = _cardManager._tutorialManager.CurrentMoveCard();
            if(card._cardNum.Equals(_cardNum) && card._poolName.Equals(_poolName)) {
                _cardManager._tutorialManager.CheckTutorial();
            }
        }
    }

    /// <summary>
    /// 카드 결과로 자동 이동
    /// </summary>
    /// <param name="basePos"></param>
    public void MoveToResult(CardBasePos basePos, bool isComplete = false) {
        StartCoroutine(AutoMoveToResult(basePos, isComplete));
    }

    /// <summary>
    /// 카드 결과로 자동 이동 코루틴
    /// </summary>
    /// <param name="basePos"></param>
    /// <param name="isComplete"></param>
    /// <returns></returns>
    private IEnumerator AutoMoveToResult(CardBasePos basePos, bool isComplete) {
        bool isPreIndexCheck = false;

        MOVE_INFO moveInfo = new MOVE_INFO();
        moveInfo._myIndex = _index;
        moveInfo._depth = _preDepth;
        moveInfo._status = _status;
        moveInfo._position = _position;
        moveInfo._lineIndex = _cardLine;
        moveInfo._coin = _stageManager._coin;
        moveInfo._preResultCount = _resultPosCount;

        _checkResultBasePos = basePos;

        switch(_position) {
            case CARD_POSITION.TOP:
                if(!isComplete) {
                    _cardManager.PullAppearCard();
                }
                break;
            case CARD_POSITION.BOTTOM:
                if(null == _parentCard) {
                    _stageManager.SetAddGameCoin(CardManager._ROTATEOREMPTY, false);

                    _isUptoAnotherCardCheck = true;
                    _uptoAnotherCardTransform = _cardManager._cardBasePoses[FastEnumConvert.ToInt32<CARD_LINE>(_cardLine)];
                }
                break;
        }
        _transform.parent = _cardManager._transform;
        if(null != _parentCard) {
            moveInfo._preIndex = _parentCard._index;
            if(_parentCard._status.Equals(CARD_STATUS.BACK)) {
                moveInfo._parentIsBack = true;
                _rotBack2FrontCheck = true;
                _rotBack2FrontTransform = _parentCard.transform;
            }
            isPreIndexCheck = true;
            _parentCard.RemoveChild();
            _parentCard = null;
        }
        if(null != _cardBasePos) {
            moveInfo._preIndex = _cardBasePos._index;
            isPreIndexCheck = true;
            _cardBasePos.RemoveChild();
            _cardBasePos = null;
        }
        if(null != _cardResultPos) {
            moveInfo._preIndex = _cardResultPos._index;
            isPreIndexCheck = true;
            _cardResultPos.RemoveChild();
            _cardResultPos.SetResultCard(false);
            _cardResultPos = null;
        }
        if(!isPreIndexCheck) {
            moveInfo._preIndex = GetPreIndex();
        }

        // Read before SetStatus changes _position, as in OnPress.
        if(!_position.Equals(CARD_POSITION.RESULT)) {
            _isMoveResultCheck = true;
        }
        // Links without snapping; the loop below flies the card there.
        SetParent(_checkResultBasePos, CARD_POSITION.RESULT, false);
        moveInfo._resultIndex = _cardResultPos._index;
        _moveResultTransform = _checkResultBasePos.transform;

        // Only a column card takes its stack size off its old line. No matching add follows,
        // because result piles are not counted here.
        if(_position.Equals(CARD_POSITION.BOTTOM)) {
            _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), -GetCardCountInChildren());
        }
        _start = _transform.position;
        _end = basePos._transform.position;

        float fs = 0f;
        _soundManager.PlayEFT(UnitySingleton<SoundManager>.Instance.GetNoteClip(), 0.7f);
        if(_isComboCard) {
            _isComboComplete = true;
        }
        if(isComplete) {
            _speed = 10f;
        }
        while(fs < 1f) {
            fs += Time.deltaTime * _speed;
            _transform.position = NGUIMath.SpringLerp(_start, _end, _spring, fs);
            yield return null;
        }
        _transform.position = _end;

        SetDepth(_DEFAULTDEPTH);
        SetStatus(CARD_STATUS.FRONT, CARD_POSITION.RESULT, true, true, _checkResultBasePos._cardLine);

        (_objectPool.GetObject(POOL_NAME.CARDEFFECT) as CCardEffect).SetPosition(_transform);

        _checkResultBasePos = null;
        _cardManager.SetMoveInfo(moveInfo);
        _cardManager.AutoCheckComplte();
        // Short pause so the landing is seen before the shadow and lift are released;
        // auto-complete skips it.
        if(!isComplete) {
            fs = 0f;
            while(fs < _moveEndDelay) {
                fs += Time.deltaTime;
                yield return null;
            }
        }

        //종료
        NullTempCard(isComplete);
        if(!_isComboCard) {
            CheckComboCard();
        }
        _cardManager.SetCardProcessing(false);
    }

    /// <summary>
    /// 카드 초기화후 카드 옜날로 설정
    /// </summary>
    /// <param name="isNow"> 초기화만 </param>
    private void NullTempCard(bool isNow, bool shadowCheck = true) {
        _checkTriggerCard = null;
        _checkResultBasePos = null;
        _checkBasePos = null;
        _currentParentCard = null;
        _isOnDrag = false;

        if(shadowCheck) {
            OffShadow(isNow);
            Release(isNow);
        }
    }

    /// <summary>
    /// 카드 3,1장 이동
    /// </summary>
    /// <param name="card"></param>
    /// <param name="isComplete"></param>
    public void MoveToCard(CCard card, bool isComplete = false) {
        StartCoroutine(AutoMoveToCard(card, isComplete));
    }

    /// <summary>
    /// 카드 3,1장 결과
    /// </summary>
    /// <param name="card"> 부모 </param>
    /// <param name="isComplete"></param>
    /// <returns></returns>
    private IEnumerator AutoMoveToCard(CCard card, bool isComplete = false) {
        bool isPreIndexCheck = false;

        MOVE_INFO moveInfo = new MOVE_INFO();
        moveInfo._myIndex = _index;
        moveInfo._depth = _preDepth;
        moveInfo._status = _status;
        moveInfo._position = _position;
        moveInfo._lineIndex = _cardLine;
        moveInfo._coin = _stageManager._coin;
        moveInfo._preResultCount = _resultPosCount;

        _currentParentCard = card;

        switch(_position) {
            case CARD_POSITION.TOP:
                if(!isComplete) {
                    _cardManager.PullAppearCard();
                }
                if(_currentParentCard._position.Equals(CARD_POSITION.BOTTOM)) {
                    _isUptoAnotherCardCheck = true;
                    _uptoAnotherCardTransform = _currentParentCard._transform;
                }
                break;
            case CARD_POSITION.BOTTOM:
                if(null == _parentCard) {
                    _stageManager.SetAddGameCoin(CardManager._ROTATEOREMPTY, false);
                    if(_currentParentCard._position.Equals(CARD_POSITION.BOTTOM)) {
                        _isUptoAnotherCardCheck = true;
                        _uptoAnotherCardTransform = _cardManager._cardBasePoses[FastEnumConvert.ToInt32<CARD_LINE>(_cardLine)];
                    }
                }
                break;
        }
        _transform.parent = _cardManager._transform;
        if(null != _parentCard) {
            moveInfo._preIndex = _parentCard._index;
            if(_parentCard._status.Equals(CARD_STATUS.BACK)) {
                moveInfo._parentIsBack = true;
                _rotBack2FrontCheck = true;
                _rotBack2FrontTransform = _parentCard.transform;
            }
            isPreIndexCheck = true;
            _parentCard.RemoveChild();
        }
        if(null != _cardBasePos) {
            moveInfo._preIndex = _cardBasePos._index;
            isPreIndexCheck = true;
            _cardBasePos.RemoveChild();
            _cardBasePos = null;
        }
        if(null != _cardResultPos) {
            moveInfo._preIndex = _cardResultPos._index;
            isPreIndexCheck = true;
            _cardResultPos.RemoveChild();
            _cardResultPos.SetResultCard(false);
            _cardResultPos = null;
        }
        if(!isPreIndexCheck) {
            moveInfo._preIndex = GetPreIndex();
        }

        // Links without moving; depth and offset follow after the animation.
        SetParent(_currentParentCard, false);
        moveInfo._resultIndex = _currentParentCard._index;

        if(_position.Equals(CARD_POSITION.BOTTOM)) {
            _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), -GetCardCountInChildren());
        }
        _start = _transform.localPosition;
        _end = _childBackPosition;
        // Target offset by parent: face-down column card (0,-15), face-up column card (0,-35),
        // result card zero, in which case the parent stops being pickable.
        switch(_parentCard._position) {
            case CARD_POSITION.BOTTOM:
                switch(_parentCard._status) {
                    case CARD_STATUS.BACK:
                        _end = _childBackPosition;
                        break;
                    case CARD_STATUS.FRONT:
                        _end = _childPosition;
                        break;
                }
                break;
            case CARD_POSITION.RESULT:
                _end = _forwardRot;
                _parentCard.SetActiveCard(false);
                break;
        }
        // Auto-complete always stacks exactly on top of the parent.
        if(isComplete) {
            _end = _forwardRot;
        }

        float fs = 0f;
        if(isComplete) {
            _speed = 10f;
        }
        // Set before the flight, so the combo flag and the result sound come from the target's
        // place, not the card's.
        switch(_currentParentCard._position) {
            case CARD_POSITION.RESULT:
                _soundManager.PlayEFT(_soundManager.GetNoteClip(), 0.7f);
                _isMoveResultCheck = true;
                _moveResultTransform = _currentParentCard.transform;
                if(_isComboCard) {
                    _isComboComplete = true;
                }
                break;
            default:
                _soundManager.PlayEFT(SoundClip.CARD_MOVE, 1f);
                break;
        }
        while(fs < 1f) {
            fs += Time.deltaTime * _speed;
            _transform.localPosition = NGUIMath.SpringLerp(_start, _end, _spring, fs);
            yield return null;
        }
        _transform.localPosition = _end;
        // The status change recurses, so any stack carried along adopts the parent's place and
        // line as well.
        SetStatus(CARD_STATUS.FRONT, _currentParentCard._position, _currentParentCard._cardLine);
        SetDepth(_parentCard._depth + CardManager._cardAddDepth);

        switch(_position) {
            case CARD_POSITION.BOTTOM:
                // The moved stack is added to its new line now that _cardLine holds the parent's
                // line.
                _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), GetCardCountInChildren());
                break;
            case CARD_POSITION.RESULT:
                (_objectPool.GetObject(POOL_NAME.CARDEFFECT) as CCardEffect).SetPosition(_transform);
                break;
        }

        _currentParentCard = null;
        _cardManager.SetMoveInfo(moveInfo);
        _cardManager.AutoCheckComplte();
        if(isComplete == false) {
            fs = 0f;
            while(fs < _moveEndDelay) {
                fs += Time.deltaTime;
                yield return null;
            }
        }

        //종료
        NullTempCard(isComplete);
        if(!_isComboCard) {
            CheckComboCard();
        }
        _cardManager.SetCardProcessing(false);
    }

    /// <summary>
    /// 하단으로 카드 자동 이동
    /// </summary>
    /// <param name="basePos"></param>
    public void MoveToBottom(CardBasePos basePos, bool isComplete = false) {
        StartCoroutine(AutoMoveToBottom(basePos, isComplete));
    }

    /// <summary>
    /// 하단으로 카드 자동 이동 코루틴
    /// </summary>
    /// <param name="basePos"></param>
    /// <param name="isComplete"></param>
    /// <returns></returns>
    private IEnumerator AutoMoveToBottom(CardBasePos basePos, bool isComplete) {
        bool isPreIndexCheck = false;

        MOVE_INFO moveInfo = new MOVE_INFO();
        moveInfo._myIndex = _index;
        moveInfo._depth = _preDepth;
        moveInfo._status = _status;
        moveInfo._position = _position;
        moveInfo._lineIndex = _cardLine;
        moveInfo._coin = _stageManager._coin;
        moveInfo._preResultCount = _resultPosCount;

        _checkBasePos = basePos;

        switch(_position) {
            case CARD_POSITION.TOP:
                // Coming from the draw area always counts as a move onto another base for combo
                // purposes.
                _cardManager.PullAppearCard();
                _isUptoAnotherCardCheck = true;
                _uptoAnotherCardTransform = basePos._transform;
                break;
            case CARD_POSITION.BOTTOM:
                // Leaving a column root pays the coin and counts as a combo only below 13, so
                // moving a king between empty columns earns nothing.
                if(null == _parentCard && _cardNum < 13) {
                    _stageManager.SetAddGameCoin(CardManager._ROTATEOREMPTY, false);

                    _isUptoAnotherCardCheck = true;
                    _uptoAnotherCardTransform = _cardManager._cardBasePoses[FastEnumConvert.ToInt32<CARD_LINE>(_cardLine)];
                }
                break;
        }
        _transform.parent = _cardManager._transform;
        if(null != _parentCard) {
            moveInfo._preIndex = _parentCard._index;
            isPreIndexCheck = true;
            if(_parentCard._status.Equals(CARD_STATUS.BACK)) {
                moveInfo._parentIsBack = true;
                _rotBack2FrontCheck = true;
                _rotBack2FrontTransform = _parentCard.transform;
            }
            _parentCard.RemoveChild();
            _parentCard = null;
        }
        if(null != _cardBasePos) {
            moveInfo._preIndex = _cardBasePos._index;
            isPreIndexCheck = true;
            _cardBasePos.RemoveChild();
            _cardBasePos = null;
        }
        if(null != _cardResultPos) {
            moveInfo._preIndex = _cardResultPos._index;
            isPreIndexCheck = true;
            _cardResultPos.RemoveChild();
            _cardResultPos.SetResultCard(false);
            _cardResultPos = null;
        }
        if(!isPreIndexCheck) {
            moveInfo._preIndex = GetPreIndex();
        }

        SetParent(_checkBasePos, CARD_POSITION.BOTTOM, false);
        moveInfo._resultIndex = _cardBasePos._index;

        if(_position.Equals(CARD_POSITION.BOTTOM)) {
            _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), -GetCardCountInChildren());
        }
        _start = _transform.position;
        _end = basePos._transform.position;

        float fs = 0f;
        if(isComplete) {
            _speed = 10f;
        }
        while(fs < 1f) {
            fs += Time.deltaTime * _speed;
            _transform.position = NGUIMath.SpringLerp(_start, _end, _spring, fs);
            yield return null;
        }
        _transform.position = _end;

        SetStatus(CARD_STATUS.FRONT, CARD_POSITION.BOTTOM, _cardBasePos._cardLine);
        SetDepth(_DEFAULTDEPTH);
        _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), GetCardCountInChildren());

        _checkBasePos = null;
        _cardManager.SetMoveInfo(moveInfo);
        _cardManager.AutoCheckComplte();
        if(isComplete == false) {
            fs = 0f;
            while(fs < _moveEndDelay) {
                fs += Time.deltaTime;
                yield return null;
            }
        }

        //종료
        NullTempCard(isComplete);
        // Runs even for combo cards, unlike the result and card moves.
        CheckComboCard();
        _cardManager.SetCardProcessing(false);
    }

    /// <summary>
    /// 이전 INDEX 찾는 메소드
    /// </summary>
    /// <returns></returns>
    private int GetPreIndex() {
        switch(_position) {
            case CARD_POSITION.TOP:
                return (int)INDEX_KIND.APPEAR;
            case CARD_POSITION.BOTTOM:
                switch(_cardLine) {
                    case CARD_LINE.ONE:
                        return (int)INDEX_KIND.BOT_1;
                    case CARD_LINE.TWO:
                        return (int)INDEX_KIND.BOT_2;
                    case CARD_LINE.THREE:
                        return (int)INDEX_KIND.BOT_3;
                    case CARD_LINE.FOUR:
                        return (int)INDEX_KIND.BOT_4;
                    case CARD_LINE.FIVE:
                        return (int)INDEX_KIND.BOT_5;
                    case CARD_LINE.SIX:
                        return (int)INDEX_KIND.BOT_6;
                    case CARD_LINE.SEVEN:
                        return (int)INDEX_KIND.BOT_7;
                }
                break;
        }
        return 0;
    }

    /// <summary>
    /// 카드의 자식 카드 반복 (카드위치 옮길때 필요)
    /// </summary>
    /// <param name="count"></param>
    /// <returns></returns>
    public int GetCardCountInChildren(int count = 0) {
        if(null == _childCard) {
            return count + 1;
        }
        return _childCard.GetCardCountInChildren(count + 1);
    }

    /// <summary>
    /// 카드가 드래그 되었는지 체크, 해당 위치로 돌아가기
    /// </summary>
    /// <returns></returns>
    private IEnumerator MoveBackProc() {
        bool isDrag = _isOnDrag;
        Vector3 currentPos = _transform.position;
        float fs = 0f;
        while(fs < 1f) {
            fs += Time.smoothDeltaTime * _speed;
            _transform.position = NGUIMath.SpringLerp(currentPos, _prePosition, _spring, fs);
            yield return null;
        }
        _transform.position = _prePosition;
        Shake();

        _soundManager.PlayEFT(SoundClip.CARD_LOCK, 1f);
        if(isDrag) {
            fs = 0f;
            while(fs < _moveEndDelay + 0.2f) {
                fs += Time.deltaTime;
                yield return null;
            }
        }

        OffShadow(isDrag);
        Release(isDrag);
        //돌려놓는 곳에서 다시 원위치
        SetDepth(_preDepth);
        _moveBackProc = null;
        _cardManager.SetCardProcessing(false);
    }

    /// <summary>
    /// now hides the shadow at once, otherwise through ObjectOff. The reference is kept either way.
    /// </summary>
    private void OffShadow(bool now) {
        if(null != _shadow) {
            if(now) {
                _shadow.OffNow();
            }
            else {
                _shadow.ObjectOff();
            }
        }
    }

    /// <summary>
    /// 카드 드래그시 처리
    /// </summary>
    /// <param name="delta"></param>
    private void OnDrag(Vector2 delta) {
        if(_isOnPress == false) {
            return;
        }
        if(_cardManager._clickCardIndex != -1 && _cardManager._clickCardIndex != _index) {
            return;
        }
        if(_cardManager._isCardProcessing) {
            return;
        }
        if(CardManager._canCardClick == false) {
            return;
        }
        if(!_isActiveCard) {
            return;
        }
        _transform.position = _moveDelta + _ingameUIController.GetScreenToWorld(Input.mousePosition);
        _isOnDrag = true;
    }

    /// <summary>
    /// 이전 정보로 되돌리기
    /// </summary>
    /// <param name="kind"></param>
    /// <param name="info"></param>
    /// <param name="parent"></param>
    /// <param name="basePos"></param>
    /// <param name="index"></param>
    public void UndoCard(UNDO_KIND kind, MOVE_INFO info, CCard parent = null, CardBasePos basePos = null, int index = 0, bool isBaseAppearLastCard = false) {
        switch(kind) {
            case UNDO_KIND.APPEARTOBASE:
                StartCoroutine(UndoAppearBaseProc(info));
                break;
            case UNDO_KIND.BASETOAPPEAR:
                StartCoroutine(UndoBaseAppearProc(info, index, isBaseAppearLastCard));
                break;
            case UNDO_KIND.TOP:
                StartCoroutine(ToAppearProc(info));
                break;
            case UNDO_KIND.RESULT:
                StartCoroutine(ResultProc(info, basePos));
                break;
            case UNDO_KIND.BOTTOM:
                StartCoroutine(BotProc(info, basePos));
                break;
            case UNDO_KIND.CARD:
                StartCoroutine(UndoProc(info, parent));
                break;
        }
    }

    /// <summary>
    /// 카드를 결과 존으로 이동시키는 취소 취리
    /// </summary>
    private IEnumerator ResultProc(MOVE_INFO info, CardBasePos basePos) {
        SetIsComboCard(false);
        _soundManager.PlayEFT(_soundManager.GetNoteClip(), 0.7f);
        if(null != _parentCard) {
            _parentCard.RemoveChild();
            _parentCard = null;
        }
        if(null != _cardBasePos) {
            _cardBasePos.RemoveChild();
            _cardBasePos = null;
        }
        if(null != _cardResultPos) {
            _cardResultPos.RemoveChild();
            _cardResultPos.SetResultCard(false);
            _cardResultPos = null;
        }

        _transform.parent = _cardManager._transform;

        float fs = 0f;
        float rotFs = 0f;
        bool isHalf = false;
        if(info._parentIsBack) {
            fs = 0f;
            while(fs < 1f) {
                _smoothDeltaTime = Time.smoothDeltaTime;
                rotFs += _smoothDeltaTime * _rotSpeed;
                fs += _smoothDeltaTime * 15f;
                _parentCard._transform.rotation = Quaternion.Lerp(_backwardQuaternion, _forwardQuaternion, rotFs);

                if(fs >= 0.5f && isHalf == false) {
                    isHalf = true;
                    _parentCard.SetStatus(CARD_STATUS.BACK, _parentCard._position, true, false, CARD_LINE.ONE);
                    _parentCard.SetDepth(_parentCard._depth);
                }
                yield return null;
            }
            _parentCard._transform.rotation = _forwardQuaternion;
        }
        // Links without moving; the loop below animates the card there.
        UndoSetParent(basePos, CARD_POSITION.RESULT);
        _start = _transform.position;
        _end = basePos._transform.position;

        if(info._parentIsBack) {
            _end = _childBackPosition;
        }
        _transform.rotation = _forwardQuaternion;

        _prePosition = _end;
        _preDepth = info._depth;
        SetDepth(200);

        fs = 0f;
        isHalf = false;

        while(fs < 1f) {
            fs += Time.smoothDeltaTime * _speed;
            _transform.position = NGUIMath.SpringLerp(_start, _end, _spring, fs);

            if(fs >= 0.5f && isHalf == false) {
                isHalf = true;
                if(info._parentIsBack) {
                    _parentCard.SetStatus(CARD_STATUS.BACK, _parentCard._position, true, false, CARD_LINE.ONE);
                    _parentCard.SetDepth(_parentCard._depth);
                }
            }
            yield return null;
        }
        _transform.position = _end;
        if(_position.Equals(CARD_POSITION.BOTTOM)) {
            _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), -GetCardCountInChildren());
        }
        // moveList true moves the card and any stack in CardManager's lists back to the result
        // pile.
        SetStatus(CARD_STATUS.FRONT, CARD_POSITION.RESULT, basePos._cardLine, true);
        SetDepth(info._depth);
        _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), GetCardCountInChildren());
        // Restored from the snapshot, so the combo rule sees the count the card had before the
        // undone move.
        _resultPosCount = info._preResultCount;
        // Tells CardManager that this undo card has finished.
        _cardManager.UndoCompleteThree();
        _cardManager.SetCardProcessing(false);
    }

    /// <summary>
    /// 하단 this를 다른 this위치로 되돌림 
    /// </summary>
    /// <returns></returns>
    private IEnumerator BotProc(MOVE_INFO info, CardBasePos basePos) {
        _soundManager.PlayEFT(SoundClip.CARD_MOVE, 1f);
        if(null != _parentCard) {
            _parentCard.RemoveChild();
            _parentCard = null;
        }
        if(null != _cardBasePos) {
            _cardBasePos.RemoveChild();
            _cardBasePos = null;
        }
        if(null != _cardResultPos) {
            _cardResultPos.RemoveChild();
            _cardResultPos.SetResultCard(false);
            _cardResultPos = null;
        }

        _transform.parent = _cardManager._transform;

        float fs = 0f;
        float rotFs = 0f;
        bool isHalf = false;
        if(info._parentIsBack) {
            _parentCard.SetIsComboCard(false);
            fs = 0f;
            while(fs < 1f) {
                _smoothDeltaTime = Time.smoothDeltaTime;
                rotFs += _smoothDeltaTime * _rotSpeed;
                fs += _smoothDeltaTime * 15f;
                _parentCard._transform.rotation = Quaternion.Lerp(_backwardQuaternion, _forwardQuaternion, rotFs);

                if(fs >= 0.5f && isHalf == false) {
                    isHalf = true;
                    _parentCard.SetStatus(CARD_STATUS.BACK, _parentCard._position, true, false, CARD_LINE.ONE);
                    _parentCard.SetDepth(_parentCard._depth);
                }
                yield return null;
            }
            _parentCard._transform.rotation = _forwardQuaternion;
        }
        // Links to the base without moving; the flight follows.
        UndoSetParent(basePos, CARD_POSITION.BOTTOM);
        _start = _transform.position;
        _end = basePos._transform.position;
        _transform.rotation = _forwardQuaternion;

        _prePosition = _end;
        _preDepth = info._depth;
        SetDepth(200);

        fs = 0f;
        isHalf = false;

        while(fs < 1f) {
            fs += Time.smoothDeltaTime * _speed;
            _transform.position = NGUIMath.SpringLerp(_start, _end, _spring, fs);
            yield return null;
        }
        _transform.position = _end;
        if(_position.Equals(CARD_POSITION.BOTTOM)) {
            _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), -GetCardCountInChildren());
        }
        // The line comes from the base, and the recursive overload brings any carried stack along.
        SetStatus(CARD_STATUS.FRONT, CARD_POSITION.BOTTOM, basePos._cardLine, true);
        SetDepth(info._depth);
        _resultPosCount = info._preResultCount;
        _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), GetCardCountInChildren());
        _cardManager.UndoCompleteThree();
        _cardManager.SetCardProcessing(false);
    }

    /// <summary>
    /// this 카드를 Append위치로 되돌리는 메소드
    /// </summary>
    /// <returns></returns>
    private IEnumerator ToAppearProc(MOVE_INFO info) {
        SetIsComboCard(false);
        _soundManager.PlayEFT(SoundClip.CARD_MOVE, 1f);
        if(null != _parentCard) {
            _parentCard.RemoveChild();
            _parentCard = null;
        }
        if(null != _cardBasePos) {
            _cardBasePos.RemoveChild();
            _cardBasePos = null;
        }
        if(null != _cardResultPos) {
            _cardResultPos.RemoveChild();
            _cardResultPos.SetResultCard(false);
            _cardResultPos = null;
        }

        float fs = 0f;

        _transform.parent = _cardManager._transform;
        _start = _transform.position;
        _end = _cardManager._appearCardPoses[0].position;
        _transform.rotation = _forwardQuaternion;

        _prePosition = _end;
        _preDepth = info._depth;
        SetDepth(200);

        fs = 0f;

        while(fs < 1f) {
            fs += Time.smoothDeltaTime * _speed;
            _transform.position = NGUIMath.SpringLerp(_start, _end, _spring, fs);
            yield return null;
        }
        _transform.position = _end;
        if(_position.Equals(CARD_POSITION.BOTTOM)) {
            _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), -GetCardCountInChildren());
        }
        // Keeps the current line, which the snapshot does not replace.
        SetStatus(info._status, info._position, true, true, _cardLine);
        SetDepth(_cardManager.GetAppearDepth());
        if(_position.Equals(CARD_POSITION.BOTTOM)) {
            _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), GetCardCountInChildren());
        }
        _resultPosCount = info._preResultCount;
        _cardManager.UndoCompleteThree();
        _cardManager.SetCardProcessing(false);
    }

    /// <summary>
    /// 3장 모드 : 하단으로 카드가 이동된 경우 취소(되돌리기)
    /// </summary>
    /// <param name="info"> 되돌리기 이동에 필요한 정보 </param>
    /// <param name="index"> 3장모드 첫번째, 마지막 여부. 되돌릴 때 모두 이동시키기 전 cardManager의 isCardProcessing을 true로 막는다.</param>
    /// <param name="isLast"> 마지막 카드인지 </param>
    /// <returns></returns>
    private IEnumerator UndoBaseAppearProc(MOVE_INFO info, int index, bool isLast) {
        float fs = 0f;
        bool isHalf = false;
        _status = CARD_STATUS.FRONT;
        _transform.rotation = _forwardQuaternion;

        _start = _cardManager._backCardPos.position;
        _end = _cardManager._appearCardPoses[index].position;
        _prePosition = _end;
        _preDepth = info._depth;
        SetDepth(200 + _preDepth);
        while(fs < 1f) {
            _smoothDeltaTime = Time.smoothDeltaTime;
            fs += _smoothDeltaTime * _speed;
            _transform.position = NGUIMath.SpringLerp(_start, _end, _spring, fs);
            if(fs >= 0.5f && isHalf == false) {
                isHalf = true;
                SetDepth(_preDepth);
            }
            yield return null;
        }
        _resultPosCount = info._preResultCount;
        _transform.position = _end;
        _cardManager.UndoCompleteThree();
        if(isLast) {
            _cardManager.SetCardProcessing(false);
        }
    }

    /// <summary>
    /// 3,1 장 모드, 카드 Append에서 Base로 되돌리기
    /// </summary>
    /// <param name="info"> 되돌리기 이동에 필요한 정보 </param>
    /// <returns></returns>
    private IEnumerator UndoAppearBaseProc(MOVE_INFO info) {
        switch(_appManager.UserOption.game_mode) {
            case GameMode.One:
                _cardManager.PullAppearCard();
                break;
            case GameMode.Three:
                break;
        }
        // Deck cards cannot be picked up.
        SetActiveCard(false);

        float fs = 0f;
        bool isHalf = false;
        _status = CARD_STATUS.BACK;
        _transform.rotation = _forwardQuaternion;

        _start = _transform.position;
        _end = _cardManager._backCardPos.position;
        _soundManager.PlayEFT(SoundClip.CARD_MOVE, 1f);
        SetDepth(300);
        while(fs < 1f) {
            _smoothDeltaTime = Time.smoothDeltaTime;
            fs += _smoothDeltaTime * _speed;
            _transform.position = NGUIMath.SpringLerp(_start, _end, _spring, fs);
            if(fs >= 0.5f && isHalf == false) {
                isHalf = true;
                SetDepth(info._depth);
            }
            yield return null;
        }
        _resultPosCount = info._preResultCount;
        _transform.position = _end;
        _cardManager.UndoCompleteThree();
        _cardManager.SetCardProcessing(false);
    }

    /// <summary>
    /// 다른 카드에 다른 카드가 이동됐을 때 되돌리기
    /// </summary>
    /// <param name="info"> 되돌리기 이동에 필요한 정보 </param>
    /// <param name="parent"> 해당 카드의 부모 </param>
    /// <returns></returns>
    private IEnumerator UndoProc(MOVE_INFO info, CCard parent) { 
        _soundManager.PlayEFT(SoundClip.CARD_MOVE, 1f);
        if(null != _parentCard) {
            _parentCard.RemoveChild();
        }
        if(null != _cardBasePos) {
            _cardBasePos.RemoveChild();
            _cardBasePos = null;
        }
        if(null != _cardResultPos) {
            _cardResultPos.RemoveChild();
            _cardResultPos.SetResultCard(false);
            _cardResultPos = null;
        }

        float fs = 0f;
        float rotFs = 0f;
        bool isHalf = false;
        if(info._parentIsBack) {
            parent.SetIsComboCard(false);
            parent.SetActiveCard(false);
            fs = 0f;
            while(fs < 1f) {
                _smoothDeltaTime = Time.smoothDeltaTime;
                rotFs += _smoothDeltaTime * _rotSpeed;
                fs += _smoothDeltaTime * 15f;
                parent._transform.rotation = Quaternion.Lerp(_backwardQuaternion, _forwardQuaternion, rotFs);

                if(fs >= 0.5f && isHalf == false) {
                    isHalf = true;
                    // Setting BACK halfway through the flip puts the back sprite on top as the
                    // card passes edge-on.
                    parent.SetStatus(CARD_STATUS.BACK, parent._position, true, false, CARD_LINE.ONE);
                    parent.SetDepth(parent._depth);
                }
                yield return null;
            }
            parent._transform.rotation = _forwardQuaternion;
        }
        // Links both ways without moving; the flight below does the rest.
        UndoSetParent(parent);

        _start = _transform.localPosition;
        _end = _childPosition;

        // Offsets: a column default of (0,-35), (0,-15) when the parent had been face down, and
        // zero on a result pile.
        switch(info._position) {
            case CARD_POSITION.BOTTOM:
                if(info._parentIsBack) {
                    _end = _childBackPosition;
                }
                break;
            case CARD_POSITION.RESULT:
                _end = _forwardRot;
                break;
        }
        bool isRot = false;
        _transform.rotation = _forwardQuaternion;

        _prePosition = _end;
        _preDepth = info._depth;
        SetDepth(200);

        fs = 0f;
        rotFs = 0f;
        isHalf = false;

        while(fs < 1f) {
            _smoothDeltaTime = Time.smoothDeltaTime;
            fs += _smoothDeltaTime * _speed;
            if(isRot) {
                rotFs += _smoothDeltaTime * _rotSpeed;
                _transform.rotation = Quaternion.Lerp(_backwardQuaternion, _forwardQuaternion, rotFs);
            }
            _transform.localPosition = NGUIMath.SpringLerp(_start, _end, _spring, fs);

            yield return null;
        }
        _transform.localPosition = _end;
        if(isRot) {
            _transform.rotation = _forwardQuaternion;
        }

        if(_position.Equals(CARD_POSITION.BOTTOM)) {
            _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), -GetCardCountInChildren());
        }
        // Restores the saved status and place with the parent's line, recursively for any stack
        // this card carries.
        SetStatus(info._status, info._position, parent._cardLine, true);
        SetDepth(info._depth);
        if(_position.Equals(CARD_POSITION.BOTTOM)) {
            _cardManager.CardLineCalc(FastEnumConvert.ToInt32<CARD_LINE>(_cardLine), GetCardCountInChildren());
        }
        _resultPosCount = info._preResultCount;
        _cardManager.UndoCompleteThree();
        _cardManager.SetCardProcessing(false);
    }

    /// <summary>
    /// 3,1장 카드 Base에서 Append로 이동
    /// </summary>
    /// <param name="pos"> 이동위치 </param>
    /// <param name="index"> 순서 </param>
    public void MoveToAppearPoses(Vector3 pos, int index) {
        StartCoroutine(MoveToAppearPosesProc(pos, index));
    }

    /// <summary>
    /// 코루틴
    /// </summary>
    /// <param name="pos"> 이동위치 </param>
    /// <param name="index"> 순서 </param>
    /// <returns></returns>
    private IEnumerator MoveToAppearPosesProc(Vector3 pos, int index) {
        _cardManager.SetCardPushPull(true);
        float fs = 0f;
        _status = CARD_STATUS.FRONT;
        _transform.rotation = _forwardQuaternion;

        _start = _transform.position;
        _end = pos;
        _prePosition = _end;
        while(fs < 1f) {
            fs += Time.smoothDeltaTime * _speed;
            _transform.position = NGUIMath.SpringLerp(_start, _end, _spring, fs);
            yield return null;
        }
        _transform.position = _end;

        yield return null;
        _cardManager.SetCardPushPull(false);
    }

    /// <summary>
    /// 카드를 자동완료로 이동
    /// </summary>
    /// <param name="end"> 이동 끝점 </param>
    /// <param name="depth"> 이동후 depth</param>
    public void AutoComplete(Vector3 end, int depth) {
        StartCoroutine(AutoCompleteProc(end, depth));
    }

    /// <summary>
    /// 카드 자동완료로 이동 코루틴
    /// </summary>
    /// <param name="end"> 이동 끝점 </param>
    /// <param name="depth"> 이동후 depth</param>
    /// <returns></returns>
    private IEnumerator AutoCompleteProc(Vector3 end, int depth) {
        float fs = 0f;

        _transform.parent = _cardManager._transform;
        _depth = depth;
        _frontSpr.depth = _depth + 1;
        _cardSpr.depth = _depth + 3;
        _numberSpr2.depth = _numberSpr.depth = _depth + 4;

        _start = _transform.position;

        while(fs < 1f) {
            fs += Time.smoothDeltaTime * _speed;
            _transform.position = NGUIMath.SpringLerp(_start, end, _spring, fs);
            yield return null;
        }
        _transform.position = end;
    }

    /// <summary>
    /// 카드 셔플 카드 정보 설정
    /// </summary>
    /// <param name="info"> 위치 정보, poolName, cardNum 기타 등등</param>
    public void SetShuffleInfo(SHUFFLE_BOTTOM_CARD_INDEX info) {
        _shuffleInfo = info;

        _poolName = _shuffleInfo._poolName;
        _cardNum = _shuffleInfo._cardNum;
        _isTwoNumber = isTwoNumber();
        _isDoubleFront = isDoubleFront();
        _isNoJQK = isNoJQK();
        _sb.Length = 0;
        if(_cardNum > 10) {
            switch(_poolName) {
                case POOL_NAME.SPADE:
                    if(_isNoJQK) {
                        _sb.AppendFormat("{0}_S", _currentCardId);
                    }
                    else {
                        _sb.AppendFormat("{0}_S_{1}", _currentCardId, _cardNum);
                    }
                    break;
                case POOL_NAME.DIAMOND:
                    if(_isNoJQK) {
                        _sb.AppendFormat("{0}_D", _currentCardId);
                    }
                    else {
                        _sb.AppendFormat("{0}_D_{1}", _currentCardId, _cardNum);
                    }
                    break;
                case POOL_NAME.CLOVER:
                    if(_isNoJQK) {
                        _sb.AppendFormat("{0}_C", _currentCardId);
                    }
                    else {
                        _sb.AppendFormat("{0}_C_{1}", _currentCardId, _cardNum);
                    }
                    break;
                case POOL_NAME.HEART:
                    if(_isNoJQK) {
                        _sb.AppendFormat("{0}_H", _currentCardId);
                    }
                    else {
                        _sb.AppendFormat("{0}_H_{1}", _currentCardId, _cardNum);
                    }
                    break;
            }
        }
        else if(_cardNum == 1) {
            switch(_poolName) {
                case POOL_NAME.SPADE:
                    if(_isAcard) {
                        _sb.AppendFormat("{0}_S_1", _currentCardId);
                    }
                    else {
                        _sb.AppendFormat("{0}_S", _currentCardId);
                    }
                    break;
                case POOL_NAME.DIAMOND:
                    if(_isAcard) {
                        _sb.AppendFormat("{0}_D_1", _currentCardId);
                    }
                    else {
                        _sb.AppendFormat("{0}_D", _currentCardId);
                    }
                    break;
                case POOL_NAME.CLOVER:
                    if(_isAcard) {
                        _sb.AppendFormat("{0}_C_1", _currentCardId);
                    }
                    else {
                        _sb.AppendFormat("{0}_C", _currentCardId);
                    }
                    break;
                case POOL_NAME.HEART:
                    if(_isAcard) {
                        _sb.AppendFormat("{0}_H_1", _currentCardId);
                    }
                    else {
                        _sb.AppendFormat("{0}_H", _currentCardId);
                    }
                    break;
            }
        }
        else {
            switch(_poolName) {
                case POOL_NAME.SPADE:
                    _sb.AppendFormat("{0}_S", _currentCardId);
                    break;
                case POOL_NAME.DIAMOND:
                    _sb.AppendFormat("{0}_D", _currentCardId);
                    break;
                case POOL_NAME.CLOVER:
                    _sb.AppendFormat("{0}_C", _currentCardId);
                    break;
                case POOL_NAME.HEART:
                    _sb.AppendFormat("{0}_H", _currentCardId);
                    break;
            }
        }
        _cardSpr.spriteName = _sb.ToString();
        if(_isDoubleFront) {
            switch(_poolName) {
                case POOL_NAME.SPADE:
                case POOL_NAME.CLOVER:
                    _sb.Length = 0;
                    _sb.AppendFormat("{0}_front_B", _currentCardId);
                    break;
                case POOL_NAME.DIAMOND:
                case POOL_NAME.HEART:
                    _sb.Length = 0;
                    _sb.AppendFormat("{0}_front_R", _currentCardId);
                    break;
            }
            _frontSpr.spriteName = _sb.ToString();
        }
        _numberSpr.spriteName = GetNumberSprName(_currentCardNumIndex, _cardNum);
        // The shuffle supplies the number colour, and it is also stored as the start colour that
        // other code reads from _numSprStartColor.
        _numberSpr.color = _shuffleInfo._color;
        _numSprStartColor = _numberSpr.color;
        // A 10 uses the wider ten position for the upper number and, below, the ten position for
        // the lower one.
        if(_cardNum == 10) {
            _numberSpr.transform.localPosition = _numberTenPos;
        }
        else {
            _numberSpr.transform.localPosition = _numberPos;
        }

        if(_isTwoNumber) {
            _numberSpr2.enabled = true;
            _numberSpr2.spriteName = GetNumberSprName(_currentCardNumIndex, _cardNum);
            _numberSpr2.color = _shuffleInfo._color;
            if(_cardNum == 10) {
                _numberSpr2.transform.localPosition = _underNumberTenPos;
            }
            else {
                _numberSpr2.transform.localPosition = _underNumberPos;
            }
        }
        else {
            _numberSpr2.enabled = false;
        }
    }

    /// <summary>
    /// 셔플 이동
    /// </summary>
    /// <param name="isTopOnly"> 셔플 카드 상단만 </param>
    public void ShuffleMove(bool isTopOnly = false) {
        StartCoroutine(ShuffleMoveProc(isTopOnly));
    }

    /// <summary>
    /// 셔플 이동 코루틴
    /// </summary>
    /// <param name="isTopOnly"> 셔플 카드 상단만 </param>
    /// <returns></returns>
    private IEnumerator ShuffleMoveProc(bool isTopOnly) {
        _cardSpr.enabled = false;
        _frontSpr.enabled = false;
        _backSpr.enabled = false;
        _numberSpr.enabled = false;
        _numberSpr2.enabled = false;

        _isShuffleMoveComplete = false;
        if(isTopOnly == false) {
            _shuffleStart.x = _shuffleInfo._x;
            _shuffleStart.y = _shuffleInfo._y;
            _shuffleStart.z = 0;
        }
        else {
            // Top-only shuffle starts 0.15 units to the right for left-hand layout or to the left
            // for right-hand layout. Any other layout option starts exactly on the card.
            _shuffleStart = _transform.position;
            switch(_appManager.UserOption.card_pos) {
                case CardPos.Left:
                    _shuffleStart.x += 0.15f;
                    break;
                case CardPos.Right:
                    _shuffleStart.x -= 0.15f;
                    break;
            }
        }
        (_objectPool.GetObject(POOL_NAME.SHUFFLECARD) as CShuffleCard).SetShuffleCard(_shuffleStart, _transform.position, _currentCardId, _backSpr.spriteName, CompleteShuffleMove, _backSpr.depth, isTopOnly);
        while(_isShuffleMoveComplete == false) {
            yield return null;
        }

        _cardSpr.enabled = true;
        _frontSpr.enabled = true;
        _backSpr.enabled = true;
        _numberSpr.enabled = true;
        if(_isTwoNumber) {
            _numberSpr2.enabled = true;
        }
    }

    /// <summary>
    /// Callback for CShuffleCard; its argument is ignored.
    /// </summary>
    private void CompleteShuffleMove(bool value) {
        _isShuffleMoveComplete = true;
    }

    /// <summary>
    /// 카드 초기화
    /// </summary>
    public override void ObjectOn() {
        _isOnPress = false;
        int cardId = _currentCardId;

        _sb.Length = 0;
        _sb.AppendFormat("{0}_back", cardId);
        _backSpr.spriteName = _sb.ToString();
        // For a single-front deck, "{id}_front" stays in _sb through the suit switch below, which
        // only rewrites it for double-front decks, and is assigned to the front sprite after it.
        if(!_isDoubleFront) {
            _sb.Length = 0;
            _sb.AppendFormat("{0}_front", cardId);
        }
        switch(_poolName) {
            case POOL_NAME.SPADE:
            case POOL_NAME.CLOVER:
                _numberSpr.color = _dataManager.GetCardColor(cardId, CARD_NUMBER_COLOR.BLACK);
                if(_isDoubleFront) {
                    _sb.Length = 0;
                    _sb.AppendFormat("{0}_front_B", cardId);
                }
                break;
            case POOL_NAME.DIAMOND:
            case POOL_NAME.HEART:
                _numberSpr.color = _dataManager.GetCardColor(cardId, CARD_NUMBER_COLOR.RED);
                if(_isDoubleFront) {
                    _sb.Length = 0;
                    _sb.AppendFormat("{0}_front_R", cardId);
                }
                break;
        }
        _frontSpr.spriteName = _sb.ToString();
        if(_isTwoNumber) {
            // The lower number gets the same colour only when it is shown.
            _numberSpr2.color = _numberSpr.color;
        }
        _cardSpr.color = Color.white;
        // The colour just chosen becomes the start colour other code reads from _numSprStartColor.
        _numSprStartColor = _numberSpr.color;
        if(_cardNum == 10) {
            _numberSpr.transform.localPosition = _numberTenPos;
        }
        else {
            _numberSpr.transform.localPosition = _numberPos;
        }
        _numberSpr.SetDimensions(_numberDimension.x, _numberDimension.y);
        if(_isTwoNumber) {
            if(_cardNum == 10) {
                _numberSpr2.transform.localPosition = _underNumberTenPos;
            }
            else {
                _numberSpr2.transform.localPosition = _underNumberPos;
            }
            _numberSpr2.SetDimensions(_numberDimension.x, _numberDimension.y);
        }
        // The card sprite name follows the same scheme as in SetShuffleInfo, rebuilt from the now
        // empty buffer.
        _sb.Length = 0;
        if(_cardNum > 10) {
            switch(_poolName) {
                case POOL_NAME.SPADE:
                    if(_isNoJQK) {
                        _sb.AppendFormat("{0}_S", _currentCardId);
                    }
                    else {
                        _sb.AppendFormat("{0}_S_{1}", _currentCardId, _cardNum);
                    }
                    break;
                case POOL_NAME.DIAMOND:
                    if(_isNoJQK) {
                        _sb.AppendFormat("{0}_D", _currentCardId);
                    }
                    else {
                        _sb.AppendFormat("{0}_D_{1}", _currentCardId, _cardNum);
                    }
                    break;
                case POOL_NAME.CLOVER:
                    if(_isNoJQK) {
                        _sb.AppendFormat("{0}_C", _currentCardId);
                    }
                    else {
                        _sb.AppendFormat("{0}_C_{1}", _currentCardId, _cardNum);
                    }
                    break;
                case POOL_NAME.HEART:
                    if(_isNoJQK) {
                        _sb.AppendFormat("{0}_H", _currentCardId);
                    }
                    else {
                        _sb.AppendFormat("{0}_H_{1}", _currentCardId, _cardNum);
                    }
                    break;
            }
        }
        else if(_cardNum == 1) {
            switch(_poolName) {
                case POOL_NAME.SPADE:
                    if(_isAcard) {
                        _sb.AppendFormat("{0}_S_1", _currentCardId);
                    }
                    else {
                        _sb.AppendFormat("{0}_S", _currentCardId);
                    }
                    break;
                case POOL_NAME.DIAMOND:
                    if(_isAcard) {
                        _sb.AppendFormat("{0}_D_1", _currentCardId);
                    }
                    else {
                        _sb.AppendFormat("{0}_D", _currentCardId);
                    }
                    break;
                case POOL_NAME.CLOVER:
                    if(_isAcard) {
                        _sb.AppendFormat("{0}_C_1", _currentCardId);
                    }
                    else {
                        _sb.AppendFormat("{0}_C", _currentCardId);
                    }
                    break;
                case POOL_NAME.HEART:
                    if(_isAcard) {
                        _sb.AppendFormat("{0}_H_1", _currentCardId);
                    }
                    else {
                        _sb.AppendFormat("{0}_H", _currentCardId);
                    }
                    break;
            }
        }
        else {
            switch(_poolName) {
                case POOL_NAME.SPADE:
                    _sb.AppendFormat("{0}_S", _currentCardId);
                    break;
                case POOL_NAME.DIAMOND:
                    _sb.AppendFormat("{0}_D", _currentCardId);
                    break;
                case POOL_NAME.CLOVER:
                    _sb.AppendFormat("{0}_C", _currentCardId);
                    break;
                case POOL_NAME.HEART:
                    _sb.AppendFormat("{0}_H", _currentCardId);
                    break;
            }
        }
        if(null != _cardSprObject) {
            _cardSprObject.transform.localScale = Vector3.one;
        }
        _cardSpr.spriteName = _sb.ToString();
        // The previous shadow, if any, is shut down as for a new game and forgotten.
        ShadowEnd(true);

        _gameobject.SetActive(true);
    }

    /// <summary>
    /// 카드 콤보 진행 카드인지 설정
    /// </summary>
    /// <param name="value"> 콤보 진행 카드 여부 </param>
    public void SetIsComboCard(bool value = true) {
        _isComboCard = value;
        if(value == false) {
            _isMoveResultCheck = false;
            _rotBack2FrontCheck = false;
            _isUptoAnotherCardCheck = false;
            _moveResultTransform = null;
            _rotBack2FrontTransform = null;
            _uptoAnotherCardTransform = null;
        }
        if(null != _getComboProc) {
            StopCoroutine(_getComboProc);
            _getComboProc = null;
            _isComboComplete = false;
        }
        if(null != _comboCard) {
            _comboCard.ObjectOff();
            _comboCard = null;
        }
        _cardManager.ReleaseComboEndCard(_index);
    }

    /// <summary>
    /// 콤보 효과 시작
    /// </summary>
    public void StartComboWaitProc() {
        if(null == _getComboProc) {
            _getComboProc = GetComboProc();
            StartCoroutine(_getComboProc);
        }
    }

    /// <summary>
    /// 콤보 효과 진행 코루틴
    /// </summary>
    /// <returns></returns>
    private IEnumerator _getComboProc;
    /// <summary>
    /// Waits one frame and then until no card move is in progress, then shows a combo visual for
    /// this card. It waits until the card reaches a result pile (_isComboComplete) or the visual's
    /// time runs out. On success it sends a flying star, pays the _COMBOCOMPLETE coin, plays a
    /// sound, releases the card in CardManager and counts the combo, waiting for the star to land
    /// before the final count. Either way it ends by clearing the combo state.
    /// </summary>
    private IEnumerator GetComboProc() {
        yield return null;
        while(_cardManager._isCardProcessing) {
            yield return null;
        }
        // Reset before the visual appears, so a completion flag left from an earlier move does not
        // count.
        _isComboComplete = false;

        _comboCard = _objectPool.GetObject(POOL_NAME.COMBOCARD) as CComboCard;
        _comboCard.InitComboCard(this);

        while(!_isComboComplete && _comboCard._isExistComboTime) {
            yield return null;
        }
        if(_isComboComplete) {
            _comboCard.ObjectOff();
            _comboCard = null;
            FlyingStar star = _objectPool.GetObject(POOL_NAME.FLYINGSTAR) as FlyingStar;
            star.SetPosition(_transform);
            _stageManager.SetAddGameCoin(CardManager._COMBOCOMPLETE, false);
            _soundManager.PlayEFT(SoundClip.COMBO_SUCCESS, 1f);
            _cardManager.ReleaseComboEndCard(_index);
            _stageManager.SetComboCountUp();
            // After the game is cleared, the star is also stored in the game save data.
            if(_cardManager._gameClear) {
                _stageManager._gameSaveData.AddComboStar();
            }
            while(star._isMove) {
                yield return null;
            }
            _stageManager.GameComboCountUp();
        }
        SetIsComboCard(false);
        _getComboProc = null;
    }

    private CardDirect _direct;
    /// <summary>
    /// Hands a direction effect and its arguments to the CardDirect added in Awake.
    /// </summary>
    public void PlayDirection(CARD_DIRECT direct, params object[] arg) {
        _direct.PlayDirect(direct, arg);
    }

    /// <summary>
    /// 초기화
    /// </summary>
    public override void ObjectOff() {
        if(null != _parentCard) {
            _parentCard = null;
        }
        if(null != _childCard) {
            _childCard = null;
        }
        if(null != _cardBasePos) {
            _cardBasePos = null;
        }
        if(null != _cardResultPos) {
            _cardResultPos = null;
        }
        if(null != _checkTriggerCard) {
            _checkTriggerCard = null;
        }
        if(null != _checkBasePos) {
            _checkBasePos = null;
        }
        if(null != _checkResultBasePos) {
            _checkResultBasePos = null;
        }

        if(null != _getComboProc) {
            StopCoroutine(_getComboProc);
            _getComboProc = null;
        }
        if(null != _comboCard) {
            _comboCard.ObjectOff();
            _comboCard = null;
        }
        _currentParentCard = null;

        if(null != _moveBackProc) {
            StopCoroutine(_moveBackProc);
            _moveBackProc = null;
        }
        if(null != _direct) {
            _direct.Stop();
        }

        OffShadow(true);
        Release(true);

        _isActive = false;
        _isActiveCard = false;
        _isOnDrag = false;
        _isOnPress = false;
        _depth = _DEFAULTDEPTH;
        _preDepth = _DEFAULTDEPTH;

        _isComboCard = false;
        _collider.isTrigger = false;
        // Detached from any card or manager root, so a parent that stays in play does not keep
        // this card as a visible child.
        _transform.parent = null;
        _cardLine = CARD_LINE.NONE;
        _cardNum = -1;
        _status = CARD_STATUS.BACK;
        _position = CARD_POSITION.RESULT;
        _resultPosCount = 0;

        if(null != _cardSprObject && _cardSprObject.activeSelf == false) {
            _cardSprObject.SetActive(true);
        }
        _objectPool.ReturnObject(POOL_NAME.CARD, this);
    }

    /// <summary>
    /// 어펜드 존 카드 셔플 위치 보여주기 => 일시적인 처리
    /// </summary>
    public void OnAppearCardShuffleDepth() {
        _frontSpr.depth = 1;
        _cardSpr.depth = 3;
        _numberSpr2.depth = _numberSpr.depth = 4;
        _backSpr.depth = 5;
    }

    /// <summary>
    /// 어펜드 존 카드 셔플위치에서 되돌리기
    /// </summary>
    public void OffAppearCardShuffleDepth() {
        _frontSpr.depth = _depth + 1;
        _cardSpr.depth = _depth + 3;
        _numberSpr2.depth = _numberSpr.depth = _depth + 4;
        _backSpr.depth = _depth + 5;
    }
}
