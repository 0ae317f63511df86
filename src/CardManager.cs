/*
 * Runs a seven-column solitaire table and a pair-matching side game from one singleton. It deals
 * or restores the 52 cards, tracks where each card sits, records moves for undo, applies coins,
 * and drives hints, shuffles, auto-complete and the win show. Every card sits in _wholeCardList
 * and also in two parallel views: the pooled lists _appearCardList, _cardBaseList and
 * _upCardBaseList, which MoveCardList maintains, and the per-pile _lineCardList and
 * _resultCardList, which MoveCheckCardList maintains, so a card move must report to both to keep
 * them in step. The waste is modelled by _appear1Card, _appear2Card and the _appear3Card stack,
 * with _currentAppearIndex counting stock cards already turned. CardManagerAwake has to run before
 * any game starts, because it finds the scene objects and creates the lists that everything else
 * indexes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Init is left empty, so all scene binding happens in CardManagerAwake and depends on that public
/// method being called.
/// </summary>
public class CardManager : UnitySingleton<CardManager> {
    // 카드싱글턴
    private AppManager _appManager;
    private ObjectPool _objectPool;
    public IngameUIController _ingameUiController { get; private set; }
    private UIWinningStreak _uiWinningStreak;
    private DataManager _dataManager;
    private SoundManager _soundManager;
    private TopUI _topUI;

    private Transform _parentTr;
    /// <summary>
    /// Local positions for the table root (_parentTr): index 1 is the mid lobby spot used by
    /// MidCardPos, and index 2 is the in-game spot used by UpCardPos and UpIngameCardPosProc. The
    /// down spot comes from BotUI's transform instead of this array.
    /// </summary>
    private Vector3[] _cardParentPos = new Vector3[3] { new Vector3(0, -768, 0), new Vector3(0, -220, 0), new Vector3(0, -10, 0) };

    private Transform _UITopPosTr;
    private Transform _newUITopPosTr;

    public Transform UITopPosTransform => _UITopPosTr;
    public Transform NewUITopPosTransform => _newUITopPosTr;

    public Vector3 DropArrowPos => _dropArrowSpr.transform.position;
    private Animation _dropdownAni;
    private UISprite _dropBgSpr;
    private UISprite _dropArrowSpr;
    private BoxCollider2D _dropArrowCol;

    private const int _cardCount = 52;
    private const int _appearCardCount = 24;
    /// <summary>
    /// 28 is 7 + 6 + ... + 1, the cards dealt into the columns; the other 24 of the 52 form the
    /// stock (_appearCardCount).
    /// </summary>
    private const int _firstBottomCardCount = 28;
    private const int _oneKindCardCount = 13;
    /// <summary>
    /// Only sets the starting capacity of each column list; a column list can still grow past it.
    /// </summary>
    private const int _maxOneLineCount = 20;

    /// <summary>
    /// Card count per column, adjusted by CardLineCalc to decide when a column base accepts drops;
    /// right after a deal column j holds j + 1 cards.
    /// </summary>
    private int[] _cardLineCount;

    // 카드위치변수
    public Transform _transform { get; private set; }
    public Transform _bgTr { get; private set; }
    private UISprite _bgSpr;
    private UITexture _bgDecoTex;
    private Transform _bgDecoTr;
    private UIWidget _bgDecoWidget;
    private GameObject _bgDecoStar;
    private Color[] _dropBgColors = new Color[2] { new Color(0.403f, 0.607f, 1f, 1f), new Color(0.517f, 0.403f, 0.882f, 1f) };
    private Color[] _bgColors = new Color[2] { new Color(0.203f, 0.431f, 0.7333f, 1f), Color.white };
    private string[] _dropAniName = new string[2] { "DropBtnUp", "DropBtnDown" };
    public Transform _backCardPos { get; private set; }
    public Transform _appearCardPos { get; private set; }
    public Transform[] _appearCardPoses { get; private set; }
    public Transform[] _upCardBasePoses { get; private set; }
    public Transform[] _cardBasePoses { get; private set; }
    /// <summary>
    /// Layout used by SwitchCardPos for the left-hand option: entry 0 places the stock, entries 1
    /// to 4 the four foundations, entry 5 the waste root, and entries 6 to 8 the three waste slots
    /// relative to that root.
    /// </summary>
    private Vector3[] _leftPos = new Vector3[9] {
        new Vector3(-300, 156, 0), new Vector3(0, 156, 0), new Vector3(100, 156, 0),
        new Vector3(200, 156, 0), new Vector3(300, 156, 0), new Vector3(-200, 156, 0),
        new Vector3(70, 0, 0), new Vector3(35, 0, 0), new Vector3(0, 0, 0)
    };

    /// <summary>
    /// Mirror of _leftPos for the right-hand option: the stock sits at x 300, the foundations run
    /// from -300 to 0, and the waste slots spread toward negative x.
    /// </summary>
    private Vector3[] _rightPos = new Vector3[9] {
        new Vector3(300, 156f, 0), new Vector3(-300, 156f, 0), new Vector3(-200, 156f, 0),
        new Vector3(-100, 156f, 0), new Vector3(0, 156f, 0), new Vector3(200, 156f, 0),
        new Vector3(0, 0, 0), new Vector3(-35, 0, 0), new Vector3(-70, 0, 0)
    };

    // 카드베이스
    public CardBasePos[] _upBase { get; private set; }
    public CardBasePos[] _botBase { get; private set; }

    // 리트라이인포
    private List<RETRY_INFO> _reTryCardInfo = new List<RETRY_INFO>();

    /// <summary>
    /// Snapshot of the opening deal written by SaveRetryInfo: the 28 column cards in dealing order,
    /// then the 24 stock cards. ReTry rebuilds the same game from it.
    /// </summary>
    public List<RETRY_INFO> RetryCardInfo { get => _reTryCardInfo; }

    // 앱리어리스트
    private List<CCard> _appearCardList = new List<CCard>(_appearCardCount);

    /// <summary>
    /// Stock and waste cards together. The tail of the list is the top of the stock, so draws read
    /// from Count - 1 - _currentAppearIndex downward.
    /// </summary>
    public List<CCard> AppearCardList { get => _appearCardList; }

    // 밑줄 카드 리스트
    private List<CCard> _bottomLineCardList = new List<CCard>(7);
    // 위줄 카드 리스트
    private List<CCard> _upLineCardList = new List<CCard>(4);
    // 위줄 카드 베이스 리스트
    private List<CCard> _upCardBaseList = new List<CCard>(_cardCount);

    /// <summary>
    /// All cards currently on foundations, in arrival order; the per-foundation order lives in
    /// _resultCardList.
    /// </summary>
    public List<CCard> UpCardBaseList { get => _upCardBaseList; }

    // 카드 베이스 리스트
    private List<CCard> _cardBaseList = new List<CCard>(_cardCount);

    /// <summary>
    /// All cards in the seven columns, in arrival order. Right after a deal the first 28 entries
    /// follow dealing order, which SaveRetryInfo and the parent links rely on.
    /// </summary>
    public List<CCard> CardBaseList { get => _cardBaseList; }

    // 전체 카드 리스트
    private List<CCard> _wholeCardList = new List<CCard>(_cardCount);

    /// <summary>
    /// Every card object of the current game; undo and save restoration look cards up here by
    /// _index.
    /// </summary>
    public List<CCard> WholeCardList { get => _wholeCardList; }

    // 7줄만들기 셔플
    private List<int> _shuffleRandomList = new List<int>(_cardCount);
    /// <summary>
    /// Random permutation of snapshot slots built by CardShuffleProc.
    /// </summary>
    private List<int> _shuffleList = new List<int>(_cardCount);
    /// <summary>
    /// Identity snapshots taken before a shuffle: stock cards first, then face-down column cards.
    /// </summary>
    private List<SHUFFLE_BOTTOM_CARD_INDEX> _shuffleBottomCardIndexList = new List<SHUFFLE_BOTTOM_CARD_INDEX>();

    /// <summary>
    /// Reused scratch list. During a random deal it holds 0..51, so dividing a drawn entry by 13
    /// picks a suit in proportion to the cards that suit has left; the match game reuses it for id
    /// and sprite picks.
    /// </summary>
    private List<int> _randomList = new List<int>(_cardCount);
    /// <summary>
    /// Ranks 0..12 still undealt for each suit during a random deal; a drawn rank is removed so the
    /// same suit and rank cannot be drawn twice.
    /// </summary>
    private List<int> _heartList = new List<int>(_oneKindCardCount);
    private List<int> _diamondList = new List<int>(_oneKindCardCount);
    private List<int> _spadeList = new List<int>(_oneKindCardCount);
    private List<int> _cloverList = new List<int>(_oneKindCardCount);

    /// <summary>
    /// Shared builder for sprite names and resource paths; each use here resets Length to 0 before
    /// appending.
    /// </summary>
    private StringBuilder _sb = new StringBuilder();

    /// <summary>
    /// Number of stock cards already turned onto the waste in the current pass; ResetAppearCard
    /// sets it back to 0.
    /// </summary>
    public int _currentAppearIndex { get; private set; }
    public int _currentClickCardIndex { get; private set; }

    // 카드리스트
    private List<CCard>[] _lineCardList = new List<CCard>[7];
    /// <summary>
    /// Four foundation piles, bottom card first; a full pile holds 13 cards.
    /// </summary>
    private List<CCard>[] _resultCardList = new List<CCard>[4];

    public List<CCard>[] LineCardList { get => _lineCardList; }
    public List<CCard>[] ResultCardList { get => _resultCardList; }
    public int[] CardLineCount { get => _cardLineCount; }

    // 무르기
    private Stack<MOVE_INFO> _moveInfoStack = new Stack<MOVE_INFO>();

    /// <summary>
    /// Undo history of MOVE_INFO entries. CardShuffleProc clears it, so undo never reaches back
    /// past a shuffle.
    /// </summary>
    public Stack<MOVE_INFO> MoveInfoStack { get => _moveInfoStack; }
    /// <summary>
    /// Waste slot 1, the only waste card that AddAppearCard makes active and therefore playable.
    /// </summary>
    public CCard _appear1Card { get; private set; }
    /// <summary>
    /// Waste slot 2, shown but inactive.
    /// </summary>
    public CCard _appear2Card { get; private set; }
    /// <summary>
    /// Cards stacked under waste slot 3; the top of this stack is the next one to slide into slot 2
    /// when slot 1 is played.
    /// </summary>
    private Stack<CCard> _appear3Card = new Stack<CCard>();
    public Stack<CCard> Appear3Card { get => _appear3Card; }
    /// <summary>
    /// Scratch stack used by the stock-reset undo to reverse order before refilling _appear3Card.
    /// </summary>
    private Stack<CCard> _appear3CardRevers = new Stack<CCard>();

    public bool _canAppearCard { get; private set; }

    /// <summary>
    /// Gate for CheckAutoMove: it closes on each tap that passes the gate, and only
    /// AutoCheckComplte, a new deal or a restore opens it again.
    /// </summary>
    public bool _canAutoCheckClick { get; private set; }
    /// <summary>
    /// Set once no column card is face down (AutoCompleteCheck), not when the foundations are full;
    /// from then on undo, hint and shuffle are refused.
    /// </summary>
    public bool _gameClear { get; private set; }

    public bool _isAutoCompleteBtnOn { get; private set; }
    /// <summary>
    /// How many cards the last three-card draw turned, 1 to 3; MinuseAppearThreeCardCount counts it
    /// down.
    /// </summary>
    public int _appearThreeCardCount { get; private set; }

    /// <summary>
    /// Number of undo animations still pending. ClickUndo and ClickHint refuse while it is above
    /// zero, UndoCompleteThree lowers it, and MoveCardList skips column/foundation coin changes
    /// while it is nonzero.
    /// </summary>
    public int _canUndoCount { get; private set; }
    public int _autoCompleteCount { get; private set; }

    // 힌트
    public bool _isHIntPlay { get; private set; }

    // 클릭한승 카드 변수
    public int _clickCardIndex { get; private set; }

    // 카드 프로세싱 중인지
    public bool _isCardProcessing { get; private set; }
    /// <summary>
    /// Counter raised and lowered through SetCardPushPull; GameClearProc waits for it to return to
    /// zero between automatic moves.
    /// </summary>
    public int _isCardPushPullCount { get; private set; }

    // 한번에 몇장 움직였는가
    public List<int> IsMoveOneMoreCard { get => _isMoveOneMoreCard; }

    public UISprite _refreshSpr { get; private set; }
    /// <summary>
    /// Marker sprites on the four foundation bases, renamed per table and theme in SwitchBgColor.
    /// </summary>
    public UISprite[] _aSpr { get; private set; }
    /// <summary>
    /// Marker sprites on the seven column bases, faded together by SwitchKSpr.
    /// </summary>
    public UISprite[] _kSpr { get; private set; }

    /// <summary>
    /// True from the start of a deal until the deal animation finishes.
    /// </summary>
    public bool _isCardShuffle { get; private set; }
    /// <summary>
    /// Shuffles used in the current game, raised by CardShuffleProc and restored from the save.
    /// </summary>
    public int _clickShuffleCount { get; private set; }

    // 이동횟수
    public int _moveCount { get; private set; }

    // 인게임중인지
    public bool _isInGame { get; private set; }
    public int _gameToken { get; private set; }

    // 무르기
    private CCard _undoCard;

    // 어펄3카드
    private CCard _tempAppear3Card;

    // 체크변수
    private CCard _tempCheckCard;

    // 힌트변수
    private CCard _tempHintBase;
    private CCard _tempHintCheck;

    // 자동완성
    private CCard _tempAutoCompleteBase;
    private CCard _tempAutoCompleteCheck;

    /// <summary>
    /// Scratch cards shared by the shuffle scan and the GetChangeCard_ helpers; CardShuffleProc
    /// sets both back to null when it ends.
    /// </summary>
    private CCard _shuffleSrc;
    private CCard _shuffleDesc;

    // 매니저 조정
    public StageManager _stageManager { get; private set; }

    public bool _isTutorialPopupOn { get; private set; }

    // 리스타트여부
    public bool _isRestart { get; private set; }

    // 리트라이여부
    public bool _isRetry { get; private set; }

    // 콤보시스템
    private List<CCard> _comboCardList = new List<CCard>();
    public int ComboCardCount => _comboCardList.Count;
    /// <summary>
    /// Last layout requested for the table root; OnCLickDropDown toggles between MID and DOWN from
    /// it.
    /// </summary>
    public CARD_PARENT_POS _currentCardParentPos { get; private set; }
    /// <summary>
    /// Running table move. While it is set, MidCardPos, DownCardPos and UpCardPos return without
    /// doing anything.
    /// </summary>
    public IEnumerator _upDownProc { get; private set; }
    /// <summary>
    /// True once the player accepted auto-complete; MoveCardList then leaves the end of the game to
    /// GameClearProc instead of counting full foundations itself.
    /// </summary>
    private bool _isAutoCompleteYes;

    private int[] _cardCreateRandomInfo;
    /// <summary>
    /// Background decoration positions: index 0 for the lobby and down layouts, 1 for in-game, 2
    /// for in-game on the HALLOWEEN table.
    /// </summary>
    private Vector3[] _decoLocalPos = new Vector3[3] {
        new Vector3(0, -620, 0),
        new Vector3(0, -170, 0),
        new Vector3(0, -32, 0),
    };
    /// <summary>
    /// Offsets added to _decoBaseAnchorHeight by SetDecoAnchor for the in-game layout: the default
    /// value and the HALLOWEEN value.
    /// </summary>
    private float[] _decoAnchorHeight = new float[2] {
        450f, 588f
    };
    /// <summary>
    /// Bottom and top anchor offsets of the decoration widget relative to the background before any
    /// layout offset is added.
    /// </summary>
    private float[] _decoBaseAnchorHeight = new float[2] {
        -258f, 218f
    };

    /// <summary>
    /// Optional preset cards for a random deal: _aCard takes column _xA, row _yA as rank 1, _bCard
    /// takes stock slot _xB as rank 1, and each _cCard takes stock slot _xC[j] as rank 13.
    /// GameStartCallBack clears all of them after dealing, so a preset applies to one deal only.
    /// </summary>
    private CCard _aCard;
    private POOL_NAME _aCardPoolName;
    private int _xA, _yA;
    private CCard _bCard;
    private POOL_NAME _bCardPoolName;
    private int _xB, _yB;
    private List<CCard> _cCard = new List<CCard>();
    private List<POOL_NAME> _cCardPoolName = new List<POOL_NAME>();
    private List<int> _xC = new List<int>();

    private bool _isReleaseAllCombo;

    /// <summary>
    /// Coin amounts per move kind, read through these properties. CardManagerAwake and
    /// RefreshScoreData load them from FirebaseDatabaseManager when its data was fetched, or use
    /// fixed fallbacks.
    /// </summary>
    public static int _ROTATEOREMPTY { get { return _rotateOrEmptyCoin; } }
    public static int _UPTORESULT { get { return _upToResultCoin; } }
    public static int _DOWNFROMWASTE { get { return _downFromWasteCoin; } }
    public static int _APPEARONECIRCLE { get { return _appearOneCircleCoin; } }
    public static int _COMBOCOMPLETE { get { return _comboCompleteCoin; } }
    private static int _rotateOrEmptyCoin;
    private static int _upToResultCoin;
    private static int _downFromWasteCoin;
    private static int _appearOneCircleCoin;
    private static int _comboCompleteCoin;

    // 셔플시 한번에 몇장 움직였는지 체크
    private List<int> _isMoveOneMoreCard = new List<int>();

    private CompleteCardDeckList _tutorialDeck;   // 튜토리얼용
    /// <summary>
    /// Prepared layouts for one-card draw, filled by LoadCompleteDeck. GameStartCallBack removes
    /// each layout it deals, so layouts don't repeat until the list is empty and random dealing
    /// takes over.
    /// </summary>
    private List<CompleteCardDeckList> _oneCompleteDeckList = new List<CompleteCardDeckList>(1000);
    private List<CompleteCardDeckList> _threeCompleteDeckList = new List<CompleteCardDeckList>(1000);
    private List<int[]> _gameLevel = new List<int[]>();
    /// <summary>
    /// Which deck file, 1 to 50, was loaded for one-card draw.
    /// </summary>
    public int _oneCardRandomIndex { get; private set; }
    public int _threeCardRandomIndex { get; private set; }
    /// <summary>
    /// Index of the layout dealt in the last one-card game, taken before that layout was removed.
    /// </summary>
    public int _oneCardGameNumber { get; private set; }
    public int _threeCardGameNumber { get; private set; }
    /// <summary>
    /// Static, so it is read without going through the instance; SetCanCardClick is its only writer
    /// here.
    /// </summary>
    public static bool _canCardClick { get; private set; }

    // appear1, appear2 , appear3, undo, 새로운 베이스에서 큰순서대로 정렬
    public static int _cardAddDepth { get; private set; }

    public TutorialManager _tutorialManager { get; private set; }

    /// <summary>
    /// Alpha of this widget fades the whole table in menu and down moves.
    /// </summary>
    private UIWidget _widget;

    /// <summary>
    /// Audio source of the win music; WaitCompleteDirectCheck waits for its clip length.
    /// </summary>
    private AudioSource _gameDirectAudioSrc;

    /// <summary>
    /// Set when every card of the win show has reported through CheckDirectComplete, or on a tap;
    /// CardDirectProc waits for it and _directBgmComplete.
    /// </summary>
    private bool _directComplete;
    private bool _directBgmComplete;

    private int _directCompleteIndex;
    private int _directWholeCompleteIndex;
    /// <summary>
    /// Running win show, kept so a tap can stop it.
    /// </summary>
    private IEnumerator _cardDirectProc;
    public AnimationClip _tutorialComboAni;

    public bool _isLuckyBonus { get; private set; }
    public int _luckyBonusCount { get; private set; }
    public LUCKY_CARD_ITEM _luckyBonusKind { get; private set; }

    private Animation _resultAni;
    private bool _canClickDropdownBtn;

    /// <summary>
    /// Clips on the table root played by UpDownProc(bool): index 0 going down, index 1 going up.
    /// </summary>
    private string[] _aniName = new string[2] { "UICardBgDown", "UICardBgUp" };

    /// <summary>
    /// Deck skin of the previous game; a change counts toward a daily mission.
    /// </summary>
    private CARD_DECK_KIND _preCardDeckKind;
    /// <summary>
    /// Table at the last count; GameStart counts a daily mission when the current table differs.
    /// </summary>
    private int _currentTableId;

    /// <summary>
    /// Deal animations finished, raised through UpCountFirstEvent; both deal coroutines wait until
    /// it reaches 28.
    /// </summary>
    private int _firstCardEventCount;
    private int _moveCardIndex;
    private CCard _moveCardListCard;
    private CObject _hintCard;
    /// <summary>
    /// Running up move, kept so DropDownHide can stop it before starting another.
    /// </summary>
    private IEnumerator _upIngameCardPosProc;

    // 매치 게임
    public Transform _matchCardFlyingPos;
    /// <summary>
    /// Pair id for each match card slot; each id appears twice.
    /// </summary>
    private List<int> _idList = new List<int>();
    /// <summary>
    /// Random order of menu sprite indices used by GetMatchMenuSprName.
    /// </summary>
    private List<int> _matchCardSprIndex = new List<int>();
    private List<CMatchCard> _matchCardList = new List<CMatchCard>();
    private List<CMatchCard> _matchHintList = new List<CMatchCard>();
    /// <summary>
    /// Match cards grouped by the six layout columns, used by the clear wave.
    /// </summary>
    private List<CMatchCard[]> _clearMatchCardList = new List<CMatchCard[]>();
    /// <summary>
    /// Cards that have landed, raised through CheckFlyingCount.
    /// </summary>
    private int _checkFlyingCount;
    private IEnumerator _winningCardWaveProc;
    private IEnumerator _waitMatchHintProc;
    private CMatchCard _hintOne;
    private CMatchCard _hintTwo;
    private bool _isHintProc;
    /// <summary>
    /// Number of match result popups shown this session; the first one is flagged to OpenResult.
    /// </summary>
    private int _continueIndex;
    /// <summary>
    /// Cards that have finished revealing, raised through CheckShowCount.
    /// </summary>
    private int _checkShowCount;
    private int _wholeMatchCardCount;
    private int _halfMatchCardCount;
    /// <summary>
    /// Pairs found so far, capped at _finalCorrectAnswer (12).
    /// </summary>
    private int _currentCorrectAnswer;
    private int _finalCorrectAnswer;
    /// <summary>
    /// Hint animations that have reported, raised through SetMatchHintCount.
    /// </summary>
    private int _matchHintCount;
    /// <summary>
    /// Hints used in the current match game, compared with the cap from FirebaseDatabaseManager.
    /// </summary>
    private int _matchGameHintCount;

    /// <summary>
    /// First card picked in the match game; cleared after each comparison.
    /// </summary>
    public CMatchCard _first { get; private set; }
    public CMatchCard _second { get; private set; }
    public bool _isMatchGameStart { get; private set; }
    public ExportCookStore _matchGameStoreData { get; private set; }
    public bool _isEventGame { get; private set; }

    /// <summary>
    /// Left empty; scene binding happens in CardManagerAwake.
    /// </summary>
    protected override void Init() {
    }

    /// <summary>
    /// Binds the scene. Cached singletons are only looked up while still null, so a second call
    /// keeps them. The Find paths ("BG", "DropObj/...", "u1".."u4", "1".."7", "Pos1".."Pos3") must
    /// exist, since GetComponent on a missing transform throws.
    /// </summary>
    public void CardManagerAwake() {
        if (null == _appManager)
            _appManager = AppManager.Instance;

        if (null == _objectPool)
            _objectPool = ObjectPool.Instance;

        if (null == _ingameUiController)
            _ingameUiController = GameObject.Find("UI Root/IngameUI").GetComponent<IngameUIController>();

        if (null == _uiWinningStreak)
            _uiWinningStreak = UIWinningStreak.Instance;

        if (null == _dataManager)
            _dataManager = DataManager.Instance;

        if (null == _soundManager)
            _soundManager = SoundManager.Instance;

        if (null == _topUI)
            _topUI = TopUI.Instance;

        // Depth step between stacked cards; other code multiplies it, for example stock card i
        // gets (i + 1) * 6.
        _cardAddDepth = 6;

        _transform = this.transform;
        _parentTr = _transform.parent;
        _bgTr = _parentTr.Find("BG");
        _bgSpr = _bgTr.GetComponent<UISprite>();
        _bgDecoStar = _bgTr.Find("DecoStar").gameObject;
        _bgDecoTr = _bgTr.Find("Deco");
        _bgDecoWidget = _bgDecoTr.GetComponent<UIWidget>();
        _bgDecoTex = _bgDecoTr.GetComponent<UITexture>();
        _UITopPosTr = _parentTr.Find("UITopPos");
        _newUITopPosTr = _parentTr.Find("NewUITopPos");


        _dropdownAni = _bgTr.Find("DropObj").GetComponent<Animation>();
        _dropBgSpr = _bgTr.Find("DropObj/DropBg").GetComponent<UISprite>();
        _dropArrowSpr = _bgTr.Find("DropObj/DropBtn").GetComponent<UISprite>();
        _dropArrowCol = _dropArrowSpr.GetComponent<BoxCollider2D>();

        _resultAni = _parentTr.GetComponent<Animation>();

        _backCardPos = transform.Find("BackCard");
        _appearCardPos = transform.Find("AppearCard");
        _matchCardFlyingPos = _parentTr.Find("MatchCardFlyingPos");

        _widget = this.transform.GetComponent<UIWidget>();

        // Waste slots Pos1..Pos3 under AppearCard; index 0 is the playable slot.
        _appearCardPoses = new Transform[3];
        for (int i = 0; i < _appearCardPoses.Length; i++) {
            _appearCardPoses[i] = _appearCardPos.Find(string.Format("Pos{0}", i + 1));
        }

        // Each foundation base u1..u4 supplies the transform, the CardBasePos drop target and the
        // marker sprite from one object.
        _upCardBasePoses = new Transform[4];
        _upBase = new CardBasePos[4];
        _aSpr = new UISprite[4];
        for (int i = 0; i < _upCardBasePoses.Length; i++) {
            _upCardBasePoses[i] = transform.Find(string.Format("u{0}", i + 1));
            _upBase[i] = _upCardBasePoses[i].GetComponent<CardBasePos>();
            _aSpr[i] = _upCardBasePoses[i].GetComponent<UISprite>();
        }

        // Column bases are named 1..7 and give the same three components.
        _cardBasePoses = new Transform[7];
        _botBase = new CardBasePos[7];
        _kSpr = new UISprite[7];
        for (int i = 0; i < _cardBasePoses.Length; i++) {
            _cardBasePoses[i] = transform.Find(string.Format("{0}", i + 1));
            _botBase[i] = _cardBasePoses[i].GetComponent<CardBasePos>();
            _kSpr[i] = _cardBasePoses[i].GetComponent<UISprite>();
        }

        _refreshSpr = _backCardPos.Find("Back").GetComponent<UISprite>();

        // Column and foundation lists are created once here; later code only clears and refills
        // them.
        for (int i = 0; i < _lineCardList.Length; i++) {
            _lineCardList[i] = new List<CCard>(_maxOneLineCount);
        }
        for (int i = 0; i < _resultCardList.Length; i++) {
            _resultCardList[i] = new List<CCard>(_oneKindCardCount);
        }

        // Deck files must be loaded before the first GameStart picks a layout.
        LoadCompleteDeck();

        SetClickCardIndex();

        // Needs the stock, waste and foundation transforms found above.
        SwitchCardPos();

        _stageManager = GameObject.Find("StageManager").GetComponent<StageManager>();

        // Remote coin values when the data was fetched, otherwise fixed fallbacks;
        // RefreshScoreData repeats the same choice later.
        if (UnitySingleton<FirebaseDatabaseManager>.Instance._successGetFirebaseData) {
            _rotateOrEmptyCoin = UnitySingleton<FirebaseDatabaseManager>.Instance._rotateOrEmptyCoin;
            _upToResultCoin = UnitySingleton<FirebaseDatabaseManager>.Instance._upToResultCoin;
            _downFromWasteCoin = UnitySingleton<FirebaseDatabaseManager>.Instance._downFromWasteCoin;
            _appearOneCircleCoin = UnitySingleton<FirebaseDatabaseManager>.Instance._appearOneCircleCoin;
            _comboCompleteCoin = UnitySingleton<FirebaseDatabaseManager>.Instance._comboCompleteCoin;
        }
        else {
            _rotateOrEmptyCoin = 2;
            _upToResultCoin = 5;
            _downFromWasteCoin = 1;
            _appearOneCircleCoin = -3;
            _comboCompleteCoin = 7;
        }

        _noMoreLabel = _newUITopPosTr.Find("nomorehint").GetComponent<UILabel>();
        // Starts a fade of the column markers toward 0, not an instant change, since now is false.
        SwitchKSpr(false, false);

        _tutorialManager = _transform.parent.Find("TutorialManager").GetComponent<TutorialManager>();
        // Needs _aSpr, _kSpr, _refreshSpr and _dataManager set above.
        SwitchBgColor();

        // Remembered so GameStart can tell when the table has changed.
        _currentTableId = _appManager.UserItem.currentTable;
        RefreshAllBackCard(true);
    }

    public void SetDecoStar(bool value) {
        _bgDecoStar.SetActive(value);
    }

    /// <summary>
    /// The arrow shows on the default theme, and on other themes only when UICookingTower reports a
    /// next restaurant.
    /// </summary>
    public void InitDropDownBtn() {
        if (_appManager.ThemeID != 0) {
            if (UICookingTower.Instance.IsExistNextRestaurant) {
                _dropArrowSpr.enabled = true;
            }
            else {
                _dropArrowSpr.enabled = false;
            }
        }
        else {
            _dropArrowSpr.enabled = true;
        }
    }

    /// <summary>
    /// On the default theme the flag maps straight to SwitchAllBackCardSpr. On other themes true
    /// hides all markers at once and false does nothing.
    /// </summary>
    public void RefreshAllBackCard(bool value) {
        if (_appManager.ThemeID != 0) {
            if (value) {
                SwitchAllBackCardSpr(false, true);
            }
        }
        else {
            SwitchAllBackCardSpr(value);
        }
    }

    /// <summary>
    /// Reloads the coin amounts, for when the remote data becomes available after CardManagerAwake.
    /// </summary>
    public void RefreshScoreData() {
        if (UnitySingleton<FirebaseDatabaseManager>.Instance._successGetFirebaseData) {
            _rotateOrEmptyCoin = UnitySingleton<FirebaseDatabaseManager>.Instance._rotateOrEmptyCoin;
            _upToResultCoin = UnitySingleton<FirebaseDatabaseManager>.Instance._upToResultCoin;
            _downFromWasteCoin = UnitySingleton<FirebaseDatabaseManager>.Instance._downFromWasteCoin;
            _appearOneCircleCoin = UnitySingleton<FirebaseDatabaseManager>.Instance._appearOneCircleCoin;
            _comboCompleteCoin = UnitySingleton<FirebaseDatabaseManager>.Instance._comboCompleteCoin;
        }
        else {
            _rotateOrEmptyCoin = 2;
            _upToResultCoin = 5;
            _downFromWasteCoin = 1;
            _appearOneCircleCoin = -3;
            _comboCompleteCoin = 7;
        }
    }

    private UILabel _noMoreLabel;

    /// <summary>
    /// Flips the draw mode between One and Three; any other mode value is left unchanged but the
    /// user data is still saved.
    /// </summary>
    public void SetGameModeInfo() {
        switch (_appManager.UserOption.game_mode) {
            case GameMode.One:
                _appManager.SwitchGameMode(GameMode.Three);
                break;
            case GameMode.Three:
                _appManager.SwitchGameMode(GameMode.One);
                break;
        }

        _appManager.UserInfoSave();
    }

    private IEnumerator _noMoreHintProc;

    /// <summary>
    /// Restarts the toast: a running fade is stopped first so two coroutines never drive the label.
    /// isHint chooses the "nomorehint" or "nomoreshuffle" text.
    /// </summary>
    public void ShowNoMoreHint(bool isHint = true) {
        if (_noMoreHintProc != null)
            StopCoroutine(_noMoreHintProc);

        if (isHint)
            _noMoreLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("nomorehint");
        else
            _noMoreLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("nomoreshuffle");

        _noMoreHintProc = NoMoreHintProc();
        StartCoroutine(_noMoreHintProc);
    }

    /// <summary>
    /// Hides the label at once, but only when a fade is running.
    /// </summary>
    public void StopNoMoreHint() {
        if (_noMoreHintProc != null) {
            StopCoroutine(_noMoreHintProc);
            _noMoreHintProc = null;
            _noMoreLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Paints the table for the current table kind and theme, then renames the marker sprites.
    /// Themes 1000 and 2000 use a plain sliced sprite with no decoration texture. Sprite names are
    /// theme plus suffix: theme 0 on table 3 gives "3_A", "3_K" and "3_Refresh", theme 1000 gives
    /// "Htheme_A".
    /// </summary>
    public void SwitchBgColor() {
        switch ((TABLE_KIND)_appManager.UserItem.currentTable) {
            case TABLE_KIND.ALICE:
                _bgSpr.color = _dataManager.GetTableColor(TABLE_KIND.ALICE, TABLE_COLOR.TABLE);
                _dropBgSpr.color = _dataManager.GetTableColor(TABLE_KIND.ALICE, TABLE_COLOR.DROP);

                switch (_appManager.ThemeID) {
                    case 0:
                        _bgSpr.spriteName = "alice_tile";
                        _bgSpr.type = UIBasicSprite.Type.Tiled;

                        // Loads and copies the decoration texture only when none is set or the
                        // current one has a different name.
                        if (null == _bgDecoTex.mainTexture || !_bgDecoTex.mainTexture.name.Equals("alice_BG")) {
                            _bgDecoTex.mainTexture = Instantiate(ResourceHelper.LoadResource<Texture2D>("Texture/alice_BG"));
                        }

                        _bgDecoTex.enabled = true;
                        break;
                    case 1000:      // 핼러윈
                    case 2000:      // 크리스마스
                        _bgSpr.spriteName = "blank";
                        _bgSpr.type = UIBasicSprite.Type.Sliced;
                        _bgDecoTex.enabled = false;
                        break;
                }
                break;
            case TABLE_KIND.OZ:
                _bgSpr.color = _dataManager.GetTableColor(TABLE_KIND.OZ, TABLE_COLOR.TABLE);
                _dropBgSpr.color = _dataManager.GetTableColor(TABLE_KIND.OZ, TABLE_COLOR.DROP);

                switch (_appManager.ThemeID) {
                    case 0:
                        _bgSpr.spriteName = "oz_title";
                        _bgSpr.type = UIBasicSprite.Type.Tiled;
                        _bgDecoTex.enabled = false;
                        break;
                    case 1000:      // 핼러윈
                    case 2000:      // 크리스마스
                        _bgSpr.spriteName = "blank";
                        _bgSpr.type = UIBasicSprite.Type.Sliced;
                        _bgDecoTex.enabled = false;
                        break;
                }
                break;
            case TABLE_KIND.HALLOWEEN:
                _bgSpr.color = _dataManager.GetTableColor((TABLE_KIND)_appManager.UserItem.currentTable, TABLE_COLOR.TABLE);
                _dropBgSpr.color = _dataManager.GetTableColor((TABLE_KIND)_appManager.UserItem.currentTable, TABLE_COLOR.DROP);
                _bgSpr.spriteName = "blank";
                _bgSpr.type = UIBasicSprite.Type.Sliced;

                switch (_appManager.ThemeID) {
                    case 0:
                        if (null == _bgDecoTex.mainTexture || !_bgDecoTex.mainTexture.name.Equals("halloween_BG")) {
                            _bgDecoTex.mainTexture = Instantiate(ResourceHelper.LoadResource<Texture2D>("Texture/halloween_BG"));
                        }

                        _bgDecoTex.enabled = true;
                        break;
                    case 1000:      // 핼러윈
                    case 2000:      // 크리스마스
                        _bgDecoTex.enabled = false;
                        break;
                }
                break;
            case TABLE_KIND.CHRISTMAS:
                _bgSpr.color = _dataManager.GetTableColor((TABLE_KIND)_appManager.UserItem.currentTable, TABLE_COLOR.TABLE);
                _dropBgSpr.color = _dataManager.GetTableColor((TABLE_KIND)_appManager.UserItem.currentTable, TABLE_COLOR.DROP);
                _bgSpr.spriteName = "blank";
                _bgSpr.type = UIBasicSprite.Type.Sliced;

                switch (_appManager.ThemeID) {
                    case 0:
                        if (null == _bgDecoTex.mainTexture || !_bgDecoTex.mainTexture.name.Equals("christmas_BG")) {
                            _bgDecoTex.mainTexture = Instantiate(ResourceHelper.LoadResource<Texture2D>("Texture/christmas_BG"));
                        }

                        _bgDecoTex.enabled = true;
                        break;
                    case 1000:      // 핼러윈
                    case 2000:      // 크리스마스
                        _bgDecoTex.enabled = false;
                        break;
                }
                break;
            default:
                _bgSpr.spriteName = "blank";
                _bgSpr.color = _dataManager.GetTableColor((TABLE_KIND)_appManager.UserItem.currentTable, TABLE_COLOR.TABLE);
                _bgSpr.type = UIBasicSprite.Type.Sliced;
                _bgDecoTex.enabled = false;

                _dropBgSpr.color = _dataManager.GetTableColor((TABLE_KIND)_appManager.UserItem.currentTable, TABLE_COLOR.DROP);
                break;
        }

        // UI that follows the table color is refreshed after the table itself.
        _ingameUiController.SwitchTaptoPlayColor();

        UnitySingleton<BotUI>.Instance.SwitchBtnBgColor();

        _sb.Length = 0;

        string theme = string.Empty;
        switch (_appManager.ThemeID) {
            case 0:
                theme = _appManager.UserItem.currentTable.ToString();
                break;
            case 1000:
                theme = "Htheme";
                break;
            case 2000:
                theme = "Ctheme";
                break;
        }

        _sb.AppendFormat("{0}_A", theme);

        for (int i = 0; i < _aSpr.Length; i++) {
            _aSpr[i].spriteName = _sb.ToString();
        }

        _sb.Length = 0;

        _sb.AppendFormat("{0}_K", theme);

        for (int i = 0; i < _kSpr.Length; i++) {
            _kSpr[i].spriteName = _sb.ToString();
        }

        _sb.Length = 0;
        _sb.AppendFormat("{0}_Refresh", theme);

        _refreshSpr.spriteName = _sb.ToString();
    }

    /// <summary>
    /// Keeps the label at full alpha for one second, then fades it from 1 to 0 over another second.
    /// Unscaled time keeps it running when Time.timeScale is 0.
    /// </summary>
    private IEnumerator NoMoreHintProc() {
        _noMoreLabel.gameObject.SetActive(true);
        _noMoreLabel.alpha = 1f;

        float fs = 0f;
        while (fs < 1f) {
            fs += Time.unscaledDeltaTime;
            yield return null;
        }

        fs = 0f;
        while (fs < 1f) {
            fs += Time.unscaledDeltaTime;
            _noMoreLabel.alpha = Mathf.Lerp(1f, 0f, fs);
            yield return null;
        }

        _noMoreLabel.gameObject.SetActive(false);
        _noMoreHintProc = null;
    }

    /// <summary>
    /// With now, the seven column markers jump to alpha 0 or 1; otherwise KsprAlphaProc fades them.
    /// </summary>
    public void SwitchKSpr(bool value, bool now = false) {
        if (now) {
            float alpha = 0f;
            if (value) {
                alpha = 1f;
            }

            for (int i = 0; i < _cardBasePoses.Length; i++) {
                _kSpr[i].alpha = alpha;
            }
        }
        else {
            StartCoroutine(KsprAlphaProc(value));
        }
    }

    /// <summary>
    /// Fades over about 1/8 second, since progress grows by eight times the frame time, then writes
    /// the end value once more.
    /// </summary>
    private IEnumerator KsprAlphaProc(bool value) {
        float fs = 0f;

        float start = 0f;
        float end = 1f;

        if (value) {
            start = 0f;
            end = 1f;
        }
        else {
            start = 1f;
            end = 0f;
        }

        while (fs < 1f) {
            fs += Time.deltaTime * 8f;

            for (int i = 0; i < _cardBasePoses.Length; i++) {
                _kSpr[i].alpha = Mathf.Lerp(start, end, fs);
            }

            yield return null;
        }

        for (int i = 0; i < _cardBasePoses.Length; i++) {
            _kSpr[i].alpha = end;
        }
    }

    /// <summary>
    /// Hiding covers column markers, foundation markers and the refresh sprite, either at once or
    /// through a fade. Showing only restores the foundation markers and the refresh sprite; the
    /// column markers are left to SwitchKSpr.
    /// </summary>
    public void SwitchAllBackCardSpr(bool value, bool isNow = false) {
        if (!value) {
            if (isNow) {
                for (int i = 0; i < _kSpr.Length; i++) {
                    _kSpr[i].alpha = 0f;
                }

                for (int i = 0; i < _aSpr.Length; i++) {
                    _aSpr[i].alpha = 0f;
                }

                _refreshSpr.alpha = 0f;
            }
            else {
                StartCoroutine(AllBackCardAlphaProc());
            }
        }
        else {
            for (int i = 0; i < _aSpr.Length; i++) {
                _aSpr[i].alpha = 1f;
            }

            _refreshSpr.alpha = 1f;
        }
    }

    /// <summary>
    /// Same 1/8 second fade as KsprAlphaProc, applied to all three marker groups.
    /// </summary>
    private IEnumerator AllBackCardAlphaProc() {
        float fs = 0f;

        float start = 1f;
        float end = 0f;

        while (fs < 1f) {
            fs += Time.deltaTime * 8f;

            for (int i = 0; i < _kSpr.Length; i++) {
                _kSpr[i].alpha = Mathf.Lerp(start, end, fs);
            }

            for (int i = 0; i < _aSpr.Length; i++) {
                _aSpr[i].alpha = Mathf.Lerp(start, end, fs);
            }

            _refreshSpr.alpha = Mathf.Lerp(start, end, fs);
            yield return null;
        }

        for (int i = 0; i < _kSpr.Length; i++) {
            _kSpr[i].alpha = end;
        }

        for (int i = 0; i < _aSpr.Length; i++) {
            _aSpr[i].alpha = end;
        }

        _refreshSpr.alpha = end;
    }

    public void MenuProc(bool value, float speed) {
        StartCoroutine(MenuAlphaProc(value, speed));
    }

    /// <summary>
    /// Always plays the drop button's down clip. Only value false fades the table widget out, with
    /// progress growing by spd times frame time, so spd 2 takes about half a second.
    /// </summary>
    private IEnumerator MenuAlphaProc(bool value, float spd) {
        _dropdownAni.Play(_dropAniName[1]);

        float fs = 0f;

        float speed = spd;

        float start = 1f;
        float end = 0f;

        if (!value) {
            while (fs < 1f) {
                fs += Time.deltaTime * speed;

                _widget.alpha = Mathf.Lerp(start, end, fs);
                yield return null;
            }

            _widget.alpha = end;
        }
    }

    /// <summary>
    /// Reads one random file of 1..50 from Deck/OneCard and from Deck/ThreeCard (Random.Range with
    /// ints excludes 51). Each file is split on '@', and every chunk, stripped of newlines,
    /// carriage returns and tabs, is parsed into one layout. Both lists are cleared first, so a
    /// reload replaces them.
    /// </summary>
    private void LoadCompleteDeck() {
        _oneCompleteDeckList.Clear();
        _threeCompleteDeckList.Clear();

        _oneCardRandomIndex = Random.Range(1, 51);
        _sb.Length = 0;
        _sb.AppendFormat("Deck/OneCard/{0}", _oneCardRandomIndex);

        TextAsset text = Resources.Load(_sb.ToString(), typeof(TextAsset)) as TextAsset;
        string[] arrCardText = text.ToString().Split('@');
        CompleteCardDeckList cardCompleteDeck = new CompleteCardDeckList();
        for (int i = 0; i < arrCardText.Length; i++) {
            _sb.Length = 0;
            _sb.Append(arrCardText[i].Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty));
            cardCompleteDeck = new CompleteCardDeckList(_sb);
            _oneCompleteDeckList.Add(cardCompleteDeck);
        }

        _threeCardRandomIndex = Random.Range(1, 51);
        _sb.Length = 0;
        _sb.AppendFormat("Deck/ThreeCard/{0}", _threeCardRandomIndex);
        text = Resources.Load(_sb.ToString(), typeof(TextAsset)) as TextAsset;
        arrCardText = text.ToString().Split('@');
        for (int i = 0; i < arrCardText.Length; i++) {
            _sb.Length = 0;
            _sb.Append(arrCardText[i].Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty));
            cardCompleteDeck = new CompleteCardDeckList(_sb);
            _threeCompleteDeckList.Add(cardCompleteDeck);
        }

        // 튜토리얼 
        _sb.Length = 0;
        _sb.AppendFormat("Deck/Tutorial/tutorial");
        text = Resources.Load(_sb.ToString(), typeof(TextAsset)) as TextAsset;
        arrCardText = text.ToString().Split('@');
        // Each tutorial chunk overwrites _tutorialDeck, so only the last chunk of the file is
        // kept.
        for (int i = 0; i < arrCardText.Length; i++) {
            _sb.Length = 0;
            _sb.Append(arrCardText[i].Replace("\n", string.Empty).Replace("\r", string.Empty).Replace("\t", string.Empty));
            _tutorialDeck = new CompleteCardDeckList(_sb);
        }
    }

    /// <summary>
    /// Points the marker sprites at the theme-0 names "0_Refresh", "0_A" and "0_K" whatever the
    /// table.
    /// </summary>
    public void SetFixedCardSpr() {
        int themeNumber = 0;
        _sb.Length = 0;
        _sb.AppendFormat("{0}_Refresh", themeNumber);
        _refreshSpr.spriteName = _sb.ToString();

        _sb.Length = 0;
        _sb.AppendFormat("{0}_A", themeNumber);

        for (int i = 0; i < _aSpr.Length; i++) {
            _aSpr[i].spriteName = _sb.ToString();
        }

        _sb.Length = 0;
        _sb.AppendFormat("{0}_K", themeNumber);

        for (int i = 0; i < _kSpr.Length; i++) {
            _kSpr[i].spriteName = _sb.ToString();
        }
    }

    /// <summary>
    /// Returns every card to the pool, disables saving and deletes the saved game, so a later start
    /// has nothing to resume.
    /// </summary>
    public void CardManagerInit() {
        for (int i = 0; i < _wholeCardList.Count; i++) {
            if (null != _wholeCardList[i])
                _wholeCardList[i].ObjectOff();
        }

        _stageManager.CanSaveGame(false);
        _stageManager._gameSaveData.DeleteData();

        SetHintPlay(false);
    }

    /// <summary>
    /// Entry point for resuming the game stored in StageManager._gameSaveData.
    /// </summary>
    public void LoadPreSavedGame() {
        StartSavedGame();
    }

    /// <summary>
    /// Rebuilds a stored game in three passes. It takes 52 fresh cards from the pool and restores
    /// each card's own data, then relinks parents and bases by _index, then rebuilds every list by
    /// looking stored indices up in _wholeCardList. The order matters, because the later passes
    /// search _wholeCardList, which must be complete first.
    /// </summary>
    private void StartSavedGame() {

        UnitySingleton<BotUI>.Instance.SwitchAutoCompleteBtn(false);
        _topUI.SetCoinIcon(UICookingTower.Instance.IsExistNextRestaurant);
        _preShuffleFirstCard = null;
        SwitchKSpr(true);
        SwitchAllBackCardSpr(true, true);

        SetIsIngame(true);
        _isCardPushPullCount = 0;
        _isAutoCompleteBtnOn = false;
        _soundManager.InitNoteClip();
        SetCardProcessing(false);
        SetClickCardIndex();
        _stageManager.SetGameGiveUp(false);
        _stageManager._adsBalloon.InitAdsCount();

        GameSaveData data = _stageManager._gameSaveData;

        _isLuckyBonus = data._isLuckyCardBonus;
        _luckyBonusCount = data._luckyCardCount;
        _luckyBonusKind = data._luckyCardKind;

        _wholeCardList.Clear();
        _appear1Card = null;
        _appear2Card = null;
        _appear3Card.Clear();
        _wholeCardList.Clear();
        _appearCardList.Clear();
        _upCardBaseList.Clear();
        _cardBaseList.Clear();

        _randomList.Clear();
        _heartList.Clear();
        _diamondList.Clear();
        _spadeList.Clear();
        _cloverList.Clear();

        _moveInfoStack.Clear();

        _moveCount = data._moveCount;

        CCard card = null;
        SAVE_CARD_INFO info = new SAVE_CARD_INFO();

        // Reads exactly _cardCount entries, so the save has to hold one entry per card.
        for (int i = 0; i < _cardCount; i++) {
            info = data._wholeCardInfo[i];
            card = _objectPool.GetObject<CCard>(POOL_NAME.CARD);
            card.SetSavedData(info);
            _wholeCardList.Add(card);
        }

        for (int i = 0; i < _cardCount; i++) {
            info = data._wholeCardInfo[i];
            card = _wholeCardList[i];
            // Parent links are stored as card indices, not list positions, so each link is found
            // by scanning for a matching _index.
            if (info._parentCardIndex != -1) {
                for (int j = 0; j < _wholeCardList.Count; j++) {
                    if (_wholeCardList[j]._index == info._parentCardIndex) {
                        card.SetParent(_wholeCardList[j], true);
                        break;
                    }
                }
            }

            // A card lying on an empty column or an empty foundation records that base in place of
            // a parent card.
            if (info._basePosLine != CARD_LINE.NONE) {
                card.SetParent(_botBase[FastEnumConvert.ToInt32<CARD_LINE>(info._basePosLine)], CARD_POSITION.BOTTOM, true);
            }

            if (info._resultPosLine != CARD_LINE.NONE) {
                card.SetParent(_upBase[FastEnumConvert.ToInt32<CARD_LINE>(info._resultPosLine)], CARD_POSITION.RESULT, true);
            }

            _wholeCardList[i] = card;
        }

        // Stock cards are snapped to the stock position; the waste slot passes below move their
        // cards to the slot positions.
        for (int i = 0; i < data._appearCardList.Count; i++) {
            for (int j = 0; j < _wholeCardList.Count; j++) {
                if (data._appearCardList[i] == _wholeCardList[j]._index) {
                    _wholeCardList[j]._transform.position = _backCardPos.position;
                    _appearCardList.Add(_wholeCardList[j]);
                    break;
                }
            }
        }

        for (int i = 0; i < data._upCardBaseList.Count; i++) {
            for (int j = 0; j < _wholeCardList.Count; j++) {
                if (data._upCardBaseList[i] == _wholeCardList[j]._index) {
                    _upCardBaseList.Add(_wholeCardList[j]);
                    break;
                }
            }
        }

        for (int i = 0; i < data._cardBaseList.Count; i++) {
            for (int j = 0; j < _wholeCardList.Count; j++) {
                if (data._cardBaseList[i] == _wholeCardList[j]._index) {
                    _cardBaseList.Add(_wholeCardList[j]);
                    break;
                }
            }
        }

        // Entries are pushed in stored order, so the last stored entry ends up on top and is
        // undone first.
        for (int i = 0; i < data._moveInfoStack.Count; i++) {
            _moveInfoStack.Push(data._moveInfoStack[i]);
        }

        // 어펄에서 나가있는카드
        if (data._appear1Card != -1) {
            // -1 marks an empty waste slot.
            for (int i = 0; i < _wholeCardList.Count; i++) {
                if (data._appear1Card == _wholeCardList[i]._index) {
                    _wholeCardList[i]._transform.position = _appearCardPoses[0].position;
                    _appear1Card = _wholeCardList[i];
                }
            }
        }

        if (data._appear2Card != -1) {
            for (int i = 0; i < _wholeCardList.Count; i++) {
                if (data._appear2Card == _wholeCardList[i]._index) {
                    _wholeCardList[i]._transform.position = _appearCardPoses[1].position;
                    _appear2Card = _wholeCardList[i];
                }
            }
        }

        // Slot-3 cards are pushed in stored order, so the stored list runs from the bottom of the
        // stack to the top.
        for (int i = 0; i < data._appear3Card.Count; i++) {
            for (int j = 0; j < _wholeCardList.Count; j++) {
                if (data._appear3Card[i] == _wholeCardList[j]._index) {
                    _wholeCardList[j]._transform.position = _appearCardPoses[2].position;
                    _appear3Card.Push(_wholeCardList[j]);
                    break;
                }
            }
        }

        for (int i = 0; i < data._lineCardList.Length; i++) {
            for (int j = 0; j < data._lineCardList[i].Count; j++) {
                for (int k = 0; k < _wholeCardList.Count; k++) {
                    if (_wholeCardList[k]._index == data._lineCardList[i][j]) {
                        _lineCardList[i].Add(_wholeCardList[k]);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < data._resultCardList.Length; i++) {
            for (int j = 0; j < data._resultCardList[i].Count; j++) {
                for (int k = 0; k < _wholeCardList.Count; k++) {
                    if (_wholeCardList[k]._index == data._resultCardList[i][j]) {
                        _resultCardList[i].Add(_wholeCardList[k]);
                        break;
                    }
                }
            }
        }

        // These assign the saved objects instead of copying them, so later changes to the retry
        // data, pass counters and column counts also change the save data object.
        _reTryCardInfo = data._retryData;

        _isMoveOneMoreCard = data._isMoveOneMoreCard;

        _cardLineCount = data._cardLineCount;
        _gameClear = data._gameClear;

        _isReleaseAllCombo = false;
        _canAutoCheckClick = true;
        _canAppearCard = true;
        SetCanCardClick(true);

        _appearThreeCardCount = data._appearThreeCardCount;
        _canUndoCount = data._canUndoCount;

        _currentAppearIndex = data._currentAppearIndex;
        _currentClickCardIndex = data._currentClickCardIndex;

        // Restores which empty columns accept a king drop.
        for (int i = 0; i < _botBase.Length; i++) {
            _botBase[i].SwitchCollider(data._botBaseCollider[i]);
        }

        _clickShuffleCount = data._clickShuffleCount;

        // Saving is re-enabled before the check, and a game saved after every column turned face
        // up offers auto-complete again.
        _stageManager.CanSaveGame(true);
        if (_gameClear && AutoCompleteCheck()) {
            _gameClear = true;
            _stageManager.InitCombo(false);
            UIPopupBase popupBase = UIPopupBase.Push(UIPopupPrefab.OkCancel);
            popupBase.popupTween = UIPopupTween.Tween;
            popupBase.PopupTitle = _dataManager.GetGameText("notice");
            popupBase.PopupText = _dataManager.GetGameText("autocomplete");
            popupBase.onPopupMessage = (popup) => {
                switch (popup.popupParam.msg) {
                    case UIPopupMsg.Ok:
                        OkAutoComplete(true);
                        break;
                    case UIPopupMsg.Cancel:
                        NoAutoComplete(true);
                        break;
                }
                UIPopupBase.Pop(popup);
            };
        }
    }

    /// <summary>
    /// Flags the start as a restart, which shows the winning-streak object once the deal animation
    /// ends.
    /// </summary>
    public void ReStart() {
        UnitySingleton<AppsFlyerManager>.Instance.SendEvent(APPSFLYER_EVENT.NEW_GAME);
        GameStart(true);
    }

    public void CardRemove() {
        for (int i = 0; i < _wholeCardList.Count; i++) {
            if (null != _wholeCardList[i])
                _wholeCardList[i].ObjectOff();
        }
    }

    /// <summary>
    /// Prepares a new game: daily missions, the lucky bonus, clearing the save, then FullAdShow
    /// decides on an interstitial before GameStartCallBack deals. The table-change mission only
    /// counts for starts that aren't restarts.
    /// </summary>
    public void GameStart(bool isRestart = false) {
        UnitySingleton<BotUI>.Instance.SwitchAutoCompleteBtn(false);
        if (!isRestart && _currentTableId != _appManager.UserItem.currentTable) {
            if (UnitySingleton<AppManager>.Instance.UserDailyMission.UpdateDailyMission4(1, 0, 0, 0)) {
                UnitySingleton<AppManager>.Instance.UserInfoSave();
            }
            _currentTableId = _appManager.UserItem.currentTable;
        }

        // The lucky bonus depends on the current deck skin; count and kind are only refreshed when
        // it applies.
        _isLuckyBonus = _appManager.UserLuckyCard.IsLuckyRewardItem(_appManager.UserItem.currentCardDeck);
        if (_isLuckyBonus) {
            _luckyBonusCount = _appManager.UserLuckyCard.itemCount;
            _luckyBonusKind = _appManager.UserLuckyCard.luckyItem;
        }

        // Each mission update reports whether anything changed; the results are OR-ed so the user
        // data is saved once at most.
        bool isDailyMission = false;
        isDailyMission |= _appManager.UserDailyMission.UpdateDailyMission2(0, 1, 0, 0, 0, 0, 0, 0, 0);       // 일일역전승
        switch (_appManager.UserOption.game_mode) {
            case GameMode.One:
                isDailyMission |= _appManager.UserDailyMission.UpdateDailyMission3(0, 0, 1, 0, 0, 0, 0, 0, 0);
                break;
            case GameMode.Three:
                isDailyMission |= _appManager.UserDailyMission.UpdateDailyMission3(0, 1, 0, 0, 0, 0, 0, 0, 0);
                break;
        }

        if (FastEnumConvert.ToInt32<CARD_DECK_KIND>(_preCardDeckKind) != _appManager.UserItem.currentCardDeck) {
            isDailyMission |= _appManager.UserDailyMission.UpdateDailyMission3(0, 0, 0, 1, 0, 0, 0, 0, 0);
        }
        _preCardDeckKind = (CARD_DECK_KIND)_appManager.UserItem.currentCardDeck;

        if (isDailyMission) {
            _appManager.UserInfoSave();
        }

        // A tutorial player gets the scripted combo card from GetComboCompleteCard.
        if (_appManager.UserPlay.tutorialIndex == 0) {
            _tutorialComboCard = true;
        }

        _stageManager.CanSaveGame(false);
        _stageManager._gameSaveData.DeleteData();
        _stageManager._adsBalloon.InitAdsCount();
        _preShuffleFirstCard = null;
        SwitchKSpr(true);
        SwitchAllBackCardSpr(true, true);
        _isRestart = isRestart;
        _isRetry = false;
        _comboCardList.Clear();

        // Dealing waits until any interstitial has closed.
        StartCoroutine(FullAdShow(GameStartCallBack));
    }

    /// <summary>
    /// Resets all per-game state, returns the old cards to the pool and empties every list. It then
    /// deals from a prepared layout when the current mode still has one, or randomly otherwise, and
    /// ends by saving retry data and starting CardBotAppearProc.
    /// </summary>
    private void GameStartCallBack() {
        _topUI.SetCoinIcon(UICookingTower.Instance.IsExistNextRestaurant);
        SetIsIngame(true);
        _isAutoCompleteBtnOn = false;
        _isAutoCompleteYes = false;
        _currentClickCardIndex = _moveCount = _clickShuffleCount = _isCardPushPullCount = 0;
        _isCardShuffle = true;
        _soundManager.InitNoteClip();
        SetCardProcessing(true);
        SetClickCardIndex();
        _isHIntPlay = false;
        _stageManager.InitShareClick();
        _topUI.InitTime();
        _stageManager.InitGameVariable();
        _topUI.RefreshComboLabel(0);

        _gameClear = false;
        _isReleaseAllCombo = false;
        _canAutoCheckClick = _canAppearCard = true;
        _currentAppearIndex = _canUndoCount = _appearThreeCardCount = 0;

        for (int i = 0; i < _wholeCardList.Count; i++) {
            if (null != _wholeCardList[i])
                _wholeCardList[i].ObjectOff();
        }

        _upLineCardList.Clear();
        _bottomLineCardList.Clear();

        _shuffleList.Clear();

        _appear1Card = null;
        _appear2Card = null;
        _appear3Card.Clear();
        _wholeCardList.Clear();
        _appearCardList.Clear();
        _upCardBaseList.Clear();
        _cardBaseList.Clear();

        _randomList.Clear();
        _heartList.Clear();
        _diamondList.Clear();
        _spadeList.Clear();
        _cloverList.Clear();

        _moveInfoStack.Clear();

        _reTryCardInfo.Clear();
        _isMoveOneMoreCard.Clear();
        _isMoveOneMoreCard.Add(0);  // 카드 셔플시 마지막 무브 관리   
        for (int i = 0; i < _lineCardList.Length; i++) {
            _lineCardList[i].Clear();
        }

        for (int i = 0; i < _resultCardList.Length; i++) {
            _resultCardList[i].Clear();
        }

        // Foundations accept drops from the start; column bases only once a column is empty, see
        // CardLineCalc.
        for (int i = 0; i < _upBase.Length; i++) {
            _upBase[i].SwitchCollider(true);
            _upBase[i].Init();
        }

        for (int i = 0; i < _botBase.Length; i++) {
            _botBase[i].SwitchCollider(false);
        }

        // A prepared layout is used when the list for the current mode still has entries.
        bool isDeckPass = false;

        switch (_appManager.UserOption.game_mode) {
            case GameMode.One:
                if (_oneCompleteDeckList.Count > 0) {
                    isDeckPass = true;
                }
                break;
            case GameMode.Three:
                if (_threeCompleteDeckList.Count > 0) {
                    isDeckPass = true;
                }
                break;
        }

        if (isDeckPass) {
            int ran = 0;
            CCard card = null;
            int indexer = 0;

            CompleteCardDeckList data = new CompleteCardDeckList();
            switch (_appManager.UserOption.game_mode) {
                case GameMode.One:
                    // The tutorial (tutorialIndex 0) in One mode always uses the tutorial layout
                    // and leaves the list as it is; otherwise the picked layout is removed so it
                    // isn't dealt again while the list lasts.
                    if (_appManager.UserPlay.tutorialIndex == 0) {
                        data = _tutorialDeck;
                    }
                    else {
                        _oneCardGameNumber = ran = Random.Range(0, _oneCompleteDeckList.Count);
                        data = _oneCompleteDeckList[ran];
                        _oneCompleteDeckList.RemoveAt(ran);
                    }
                    break;
                case GameMode.Three:
                    _threeCardGameNumber = ran = Random.Range(0, _threeCompleteDeckList.Count);
                    data = _threeCompleteDeckList[ran];
                    _threeCompleteDeckList.RemoveAt(ran);
                    break;
            }

            _cardLineCount = new int[7];

            // Deals row by row: row i puts one card on each column j from i to 6. Layout entries
            // 0..6 form row 0 across all seven columns, entries 7..12 form row 1 on columns 1..6,
            // and so on, so column j ends with j + 1 cards.
            for (int i = 0; i < 7; i++) {
                for (int j = i; j < 7; j++) {
                    _cardLineCount[j]++;
                    card = _objectPool.GetObject<CCard>(POOL_NAME.CARD);

                    card.SetPosition(_cardBasePoses[j].localPosition, indexer, data._dataList[indexer]._cardNum, data._dataList[indexer]._poolName);

                    _cardBaseList.Add(card);
                    _wholeCardList.Add(card);
                    indexer++;
                }
            }

            int preCardCount = 7;
            ran = 0;

            // Second pass in the same order sets faces and parents. Because _cardLineCount is
            // final here, only the card at row i == j, the last of its column, is face up: column
            // 3 with four cards has rows 0..2 face down.
            for (int i = 0; i < 7; i++) {
                for (int j = i; j < 7; j++) {
                    card = _cardBaseList[ran];

                    if (i < _cardLineCount[j] - 1) {
                        card.SetStatus(CARD_STATUS.BACK, CARD_POSITION.BOTTOM, (CARD_LINE)j, false);
                        card.SetActiveCard(false);
                        card.SetDepth(card._depth, true);
                    }
                    else {
                        card.SetStatus(CARD_STATUS.FRONT, CARD_POSITION.BOTTOM, (CARD_LINE)j, false);
                        card.SetActiveCard(true);
                        card.SetDepth(card._depth, true);
                    }

                    // The parent of a row-i card is the card one row up in the same column.
                    // preCardCount is the length of the previous row: in row 1 it is 6, so list
                    // position 7 (column 1) links to position 1, the column-1 card of row 0.
                    if (i > 0) {
                        card.SetStartGameParent(_cardBaseList[ran - preCardCount]);
                    }
                    else {
                        card.SetStartGameParent(_botBase[j]);
                    }

                    _lineCardList[j].Add(card);
                    ran++;
                }
                preCardCount--;
            }

            // The remaining 24 layout entries become the face-down stock at depths 6, 12, ... 144,
            // so later entries lie on top.
            for (int i = 0; i < _appearCardCount; i++) {
                card = _objectPool.GetObject<CCard>(POOL_NAME.CARD);

                card.SetPosition(_backCardPos.localPosition, indexer, data._dataList[indexer]._cardNum, data._dataList[indexer]._poolName);
                card.SetStatus(CARD_STATUS.BACK, CARD_POSITION.TOP, false, false, CARD_LINE.ONE);
                card.SetActiveCard(false);
                card.SetDepth((i + 1) * _cardAddDepth, true);

                _appearCardList.Add(card);
                _wholeCardList.Add(card);
                indexer++;
            }
        }
        else {
            // Random deal: an entry of _randomList (0..51) divided by 13 selects the suit, 0
            // HEART, 1 SPADE, 2 DIAMOND, 3 CLOVER, so suits with more cards left are likelier;
            // then a random remaining rank of that suit is taken.
            for (int i = 0; i < _cardCount; i++) {
                _randomList.Add(i);
            }

            for (int i = 0; i < _oneKindCardCount; i++) {
                _heartList.Add(i);
                _diamondList.Add(i);
                _spadeList.Add(i);
                _cloverList.Add(i);
            }

            int ran = 0;
            int cardNum = 0;
            CCard card = null;
            POOL_NAME poolName = POOL_NAME.HEART;

            int indexer = 0;
            int listIndex = 0;
            _cardLineCount = new int[7];

            for (int i = 0; i < 7; i++) {
                for (int j = i; j < 7; j++) {
                    _cardLineCount[j]++;

                    // When a preset _aCard exists it takes column _xA, row _yA as rank 1 with its
                    // own suit, and no random draw is made for that spot.
                    if (_xA == j && _yA == i && null != _aCard) {
                        cardNum = 0;
                        card = _aCard;
                        poolName = _aCardPoolName;
                    }
                    else {
                        ran = Random.Range(0, _randomList.Count);
                        switch (_randomList[ran] / _oneKindCardCount) {
                            case 0:
                                poolName = POOL_NAME.HEART;
                                listIndex = Random.Range(0, _heartList.Count);
                                cardNum = _heartList[listIndex];
                                _heartList.RemoveAt(listIndex);
                                break;
                            case 1:
                                poolName = POOL_NAME.SPADE;
                                listIndex = Random.Range(0, _spadeList.Count);
                                cardNum = _spadeList[listIndex];
                                _spadeList.RemoveAt(listIndex);
                                break;
                            case 2:
                                poolName = POOL_NAME.DIAMOND;
                                listIndex = Random.Range(0, _diamondList.Count);
                                cardNum = _diamondList[listIndex];
                                _diamondList.RemoveAt(listIndex);
                                break;
                            case 3:
                                poolName = POOL_NAME.CLOVER;
                                listIndex = Random.Range(0, _cloverList.Count);
                                cardNum = _cloverList[listIndex];
                                _cloverList.RemoveAt(listIndex);
                                break;
                        }

                        card = _objectPool.GetObject<CCard>(POOL_NAME.CARD);
                        _randomList.RemoveAt(ran);
                    }

                    // Ranks are held 0-based while drawing and stored 1-based, so list entry 0
                    // becomes an ace and 12 a king.
                    card.SetPosition(_cardBasePoses[j].localPosition, indexer, cardNum + 1, poolName);
                    _cardBaseList.Add(card);
                    _wholeCardList.Add(card);
                    indexer++;
                }
            }

            // Same face and parent pass as for a prepared layout.
            int preCardCount = 7;
            ran = 0;

            for (int i = 0; i < 7; i++) {
                for (int j = i; j < 7; j++) {
                    card = _cardBaseList[ran];

                    if (i < _cardLineCount[j] - 1) {
                        card.SetStatus(CARD_STATUS.BACK, CARD_POSITION.BOTTOM, (CARD_LINE)j, false);
                        card.SetActiveCard(false);
                        card.SetDepth(card._depth, true);
                    }
                    else {
                        card.SetStatus(CARD_STATUS.FRONT, CARD_POSITION.BOTTOM, (CARD_LINE)j, false);
                        card.SetActiveCard(true);
                        card.SetDepth(card._depth, true);
                    }

                    if (i > 0) {
                        card.SetStartGameParent(_cardBaseList[ran - preCardCount]);
                    }
                    else {
                        card.SetStartGameParent(_botBase[j]);
                    }

                    _lineCardList[j].Add(card);
                    ran++;
                }
                preCardCount--;
            }

            bool isContinue = false;
            for (int i = 0; i < _appearCardCount; i++) {
                isContinue = false;
                // Preset _cCard entries take their stock slot as a king (12 + 1), then a preset
                // _bCard takes slot _xB as an ace; all other slots draw randomly.
                for (int j = 0; j < _xC.Count; j++) {
                    if (i == _xC[j]) {
                        cardNum = 12;
                        card = _cCard[j];
                        poolName = _cCardPoolName[j];
                        isContinue = true;
                        break;
                    }
                }

                if (!isContinue) {
                    if (i == _xB && null != _bCard) {
                        cardNum = 0;
                        card = _bCard;
                        poolName = _bCardPoolName;
                    }
                    else {
                        ran = Random.Range(0, _randomList.Count);
                        switch (_randomList[ran] / _oneKindCardCount) {
                            case 0:
                                poolName = POOL_NAME.HEART;
                                listIndex = Random.Range(0, _heartList.Count);
                                cardNum = _heartList[listIndex];
                                _heartList.RemoveAt(listIndex);
                                break;
                            case 1:
                                poolName = POOL_NAME.SPADE;
                                listIndex = Random.Range(0, _spadeList.Count);
                                cardNum = _spadeList[listIndex];
                                _spadeList.RemoveAt(listIndex);
                                break;
                            case 2:
                                poolName = POOL_NAME.DIAMOND;
                                listIndex = Random.Range(0, _diamondList.Count);
                                cardNum = _diamondList[listIndex];
                                _diamondList.RemoveAt(listIndex);
                                break;
                            case 3:
                                poolName = POOL_NAME.CLOVER;
                                listIndex = Random.Range(0, _cloverList.Count);
                                cardNum = _cloverList[listIndex];
                                _cloverList.RemoveAt(listIndex);
                                break;
                        }

                        card = _objectPool.GetObject<CCard>(POOL_NAME.CARD);
                        _randomList.RemoveAt(ran);
                    }


                }

                card.SetPosition(_backCardPos.localPosition, indexer, cardNum + 1, poolName);
                card.SetStatus(CARD_STATUS.BACK, CARD_POSITION.TOP, false, false, CARD_LINE.ONE);
                card.SetActiveCard(false);
                card.SetDepth((i + 1) * _cardAddDepth, true);

                _appearCardList.Add(card);
                _wholeCardList.Add(card);
                indexer++;
            }

        }

        // Records the opening deal before any move, so ReTry can rebuild it.
        SaveRetryInfo();

        _aCard = null;
        _xA = 0;
        _yA = 0;
        _bCard = null;
        _xB = 0;
        _yB = 0;

        _cCard.Clear();
        _xC.Clear();

        // Started by name, so the coroutine can also be stopped by name.
        StartCoroutine("CardBotAppearProc");
    }

    /// <summary>
    /// Prepares a 24-card memory game: picks 12 distinct ids from 0..20, lists each twice, scatters
    /// them over the 24 slots and draws a random order of menu sprite indices, then starts
    /// SetMatchCard to lay the cards out.
    /// </summary>
    public void MatchCardGameStart() {
        _matchGameHintCount = 0;
        _continueIndex = 0;

        SwitchAllBackCardSpr(false, false);
        for (int i = 0; i < _matchCardList.Count; i++) {
            _matchCardList[i].ObjectOff();
        }

        _matchCardList.Clear();
        _idList.Clear();
        _matchCardSprIndex.Clear();

        // 24 cards make 12 pairs, and the game is cleared after 12 correct matches.
        _wholeMatchCardCount = _appearCardCount;
        _halfMatchCardCount = _wholeMatchCardCount / 2;

        _finalCorrectAnswer = _halfMatchCardCount;
        _currentCorrectAnswer = 0;

        _randomList.Clear();
        for (int i = 0; i < 21; i++) {
            _randomList.Add(i);
        }

        int rand = 0;
        for (int i = 0; i < 2; i++) {
            if (i == 0) {
                for (int j = 0; j < _halfMatchCardCount; j++) {
                    rand = Random.Range(0, _randomList.Count);
                    _idList.Add(_randomList[rand]);
                    _randomList.RemoveAt(rand);
                }
            }
            else {
                for (int j = 0; j < _halfMatchCardCount; j++) {
                    _idList.Add(_idList[j]);
                }
            }
        }

        _randomList.Clear();
        for (int i = 0; i < _wholeMatchCardCount; i++) {
            _randomList.Add(i);
        }

        int tempId = 0;
        int tempIndex = 0;

        // Each slot i swaps with a slot drawn from a pool that loses the drawn slot, so every slot
        // is used as a swap partner exactly once.
        for (int i = 0; i < _wholeMatchCardCount; i++) {
            rand = Random.Range(0, _randomList.Count);
            tempId = _idList[i];
            tempIndex = _idList[_randomList[rand]];
            _idList[i] = tempIndex;
            _idList[_randomList[rand]] = tempId;
            _randomList.RemoveAt(rand);
        }

        _randomList.Clear();
        // Sprite indices start at 10 of the match menu list: a list of 30 entries gives the 20
        // indices 10..29 in random order.
        int listCount = UnitySingleton<DataManager>.Instance.GetCookMenuListByMatchGame().Count;
        for (int i = 10; i < listCount; i++) {
            _randomList.Add(i);
        }

        for (int i = _randomList.Count - 1; i >= 0; i--) {
            rand = Random.Range(0, _randomList.Count);
            _matchCardSprIndex.Add(_randomList[rand]);
            _randomList.RemoveAt(rand);
        }

        // Resets the flying anchor height before any card is created.
        _matchCardFlyingPos.localPosition = new Vector3(_matchCardFlyingPos.localPosition.x, 250f, 0f);
        StartCoroutine(SetMatchCard());
        _first = null;
        _second = null;
    }

    /// <summary>
    /// Creates the 24 cards column by column with a pause between cards, waits until each has
    /// landed (CheckFlyingCount), waits half a second, reveals all of them and waits for every
    /// reveal (CheckShowCount) before clicks are allowed.
    /// </summary>
    private IEnumerator SetMatchCard() {
        _checkFlyingCount = 0;
        _checkShowCount = 0;
        float fs = 0f;

        float limitTime = 0f;
        // With 24 cards each card waits 0.05 s before the next one is created.
        if (_wholeMatchCardCount <= 12) {
            limitTime = 0.1f;
        }
        else if (_wholeMatchCardCount <= _appearCardCount) {
            limitTime = 0.05f;
        }
        else {
            limitTime = 0.02f;
        }

        int index = 0;

        _clearMatchCardList.Clear();

        Transform center = _ingameUiController.CheckMatchCenter();

        // One deck skin for all match cards, drawn from values 1 to count - 1 of CARD_DECK_KIND.
        int len = System.Enum.GetValues(typeof(CARD_DECK_KIND)).Length;
        int cardIndex = Random.Range(1, len);

        for (int i = 0; i < 6; i++) {
            CMatchCard[] matchCard = new CMatchCard[4];
            for (int j = 0; j < 4; j++) {
                _matchCardList.Add((CMatchCard)UnitySingleton<ObjectPool>.Instance.GetObject(POOL_NAME.MATCHCARD));
                // Grid of 6 columns by 4 rows, 110 apart across and 170 down from (-270, 250):
                // column 5, row 3 lands at (280, -260). The id is read at i * 4 + j, so _idList
                // runs column by column.
                _matchCardList[_matchCardList.Count - 1].InitEventCard(
                    center,
                    new Vector3(-270 + 110 * i, 250 - 170 * j, 0),
                    _idList[i * 4 + j],
                    102, 138,
                    index++,
                    cardIndex
                );

                matchCard[j] = _matchCardList[_matchCardList.Count - 1];

                while (fs < limitTime) {
                    fs += Time.deltaTime;
                    yield return null;
                }

                fs = 0f;
            }

            _clearMatchCardList.Add(matchCard);
        }

        // index now equals the number of cards created, 24 here.
        while (_checkFlyingCount < index) {
            yield return null;
        }

        fs = 0f;
        while (fs < 0.5f) {
            fs += Time.deltaTime;
            yield return null;
        }

        for (int i = 0; i < _matchCardList.Count; i++) {
            _matchCardList[i].ShowCard();
        }

        while (_checkShowCount < _wholeMatchCardCount) {
            yield return null;
        }

        _isMatchGameStart = true;

        SetCanCardClick(true);

        SetEditorClearObj(true);
    }

    /// <summary>
    /// Reports whether a fresh table has an immediate move: a column tail that is an ace, another
    /// column tail one rank lower in the opposite color, or a stock card that is an ace or fits
    /// that rule. In Three mode only stock positions divisible by 3 count. Every column must hold a
    /// card, since each tail is read directly.
    /// </summary>
    private bool CardCompletePossible() {
        CCard src = null;
        CCard desc = null;

        for (int i = 0; i < _lineCardList.Length; i++) {
            src = _lineCardList[i][_lineCardList[i].Count - 1];

            if (src._cardNum == 1) {
                return true;
            }

            for (int j = 0; j < _lineCardList.Length; j++) {
                if (i == j)
                    continue;
                desc = _lineCardList[j][_lineCardList[j].Count - 1];
                if (CheckValidCardPattern(src._poolName, desc._poolName)) {
                    if (desc._cardNum == src._cardNum - 1) {
                        return true;
                    }
                }
                else {
                    continue;
                }
            }

            for (int j = _appearCardList.Count - 1; j >= 0; j--) {
                desc = _appearCardList[j];

                if (desc._cardNum == 1) {
                    return true;
                }

                bool isOk = false;
                switch (_appManager.UserOption.game_mode) {
                    case GameMode.One:
                        isOk = true;
                        break;
                    case GameMode.Three:
                        if (j % 3 == 0) {
                            isOk = true;
                        }
                        break;
                }
                if (isOk) {
                    if (CheckValidCardPattern(src._poolName, desc._poolName)) {
                        if (desc._cardNum == src._cardNum - 1) {
                            return true;
                        }
                    }
                    else {
                        continue;
                    }
                }
                else {
                    continue;
                }

            }
        }

        return false;
    }

    /// <summary>
    /// Walks _cardBaseList in dealing order and stores each card's identity and state. Row 0 cards
    /// store their base column in _parentBase and -1 as parent; the others store their parent's
    /// _index and -1 as base. Stock cards follow without parent data. It only appends, so the
    /// caller clears _reTryCardInfo first, as GameStartCallBack does.
    /// </summary>
    private void SaveRetryInfo() {
        CCard card = null;
        int index = 0;

        for (int i = 0; i < 7; i++) {
            for (int j = i; j < 7; j++) {
                RETRY_INFO info = new RETRY_INFO();

                card = _cardBaseList[index];
                info._index = card._index;
                info._cardLine = card._cardLine;
                info._cardNum = card._cardNum;
                info._depth = card._depth;
                info._poolName = card._poolName;
                info._position = card._position;
                info._status = card._status;

                if (i > 0) {
                    info._parent = card._parentCard._index;
                    info._parentBase = -1;
                }
                else {
                    info._parentBase = j;
                    info._parent = -1;
                }

                _reTryCardInfo.Add(info);
                index++;
            }
        }

        for (int i = 0; i < _appearCardList.Count; i++) {
            card = _appearCardList[i];
            RETRY_INFO info = new RETRY_INFO();

            info._index = card._index;
            info._cardLine = card._cardLine;
            info._cardNum = card._cardNum;
            info._depth = card._depth;
            info._poolName = card._poolName;
            info._position = card._position;
            info._status = card._status;

            _reTryCardInfo.Add(info);
        }
    }

    /// <summary>
    /// Searches for a card of rank CardNum in the opposite color, first in column positions below
    /// row height, then in the stock; rank below 1 gives null. Row i is scanned only in columns
    /// above checkDown, which starts at 5 and drops after each scanned row: with height 7, row 6
    /// checks column 6 and row 5 columns 5 and 6, matching a fresh deal. Skipped rows don't lower
    /// checkDown, so with height 4 row 3 checks only column 6.
    /// </summary>
    private CCard GetChangeCard_OneMinus(int CardNum, POOL_NAME poolName, int height) {
        if (CardNum < 1)
            return null;

        int checkDown = 5;

        for (int i = 6; i > 0; i--) {
            if (i >= height) {
                continue;
            }

            for (int j = 6; j > checkDown; j--) {
                _shuffleDesc = _lineCardList[j][i];

                if (_shuffleDesc._cardNum == CardNum) {
                    if (CheckValidCardPattern(poolName, _shuffleDesc._poolName)) {
                        return _shuffleDesc;
                    }
                }
                else {
                    continue;
                }
            }
            checkDown -= 1;
        }

        for (int i = 0; i < _appearCardList.Count; i++) {
            _shuffleDesc = _appearCardList[i];
            if (_shuffleDesc._cardNum == CardNum && _shuffleDesc._cardNum == CardNum) {
                if (CheckValidCardPattern(poolName, _shuffleDesc._poolName)) {
                    return _shuffleDesc;
                }
            }
            else {
                continue;
            }
        }

        return null;
    }

    /// <summary>
    /// First card with this rank and suit, columns before stock, or null.
    /// </summary>
    private CCard GetChangeCard_UpNumbe(int CardNum, POOL_NAME poolName) {
        for (int i = 0; i < _lineCardList.Length; i++) {
            for (int j = 0; j < _lineCardList[i].Count; j++) {
                _shuffleDesc = _lineCardList[i][j];

                if (_shuffleDesc._cardNum == CardNum && _shuffleDesc._poolName == poolName) {
                    return _shuffleDesc;
                }
            }
        }

        for (int i = 0; i < _appearCardList.Count; i++) {
            _shuffleDesc = _appearCardList[i];
            if (_shuffleDesc._cardNum == CardNum && _shuffleDesc._poolName == poolName) {
                return _shuffleDesc;
            }
        }

        return null;
    }

    /// <summary>
    /// First card of rank CardNum or higher whose _index isn't listed in _changeIndex, columns
    /// before stock, or null.
    /// </summary>
    private CCard GetChangeCard_UpNumber(int CardNum) {
        for (int i = 0; i < _lineCardList.Length; i++) {
            for (int j = 0; j < _lineCardList[i].Count; j++) {
                _shuffleDesc = _lineCardList[i][j];

                if (_shuffleDesc._cardNum >= CardNum && !_changeIndex.Contains(_shuffleDesc._index)) {
                    return _shuffleDesc;
                }
            }
        }

        for (int i = 0; i < _appearCardList.Count; i++) {
            _shuffleDesc = _appearCardList[i];
            if (_shuffleDesc._cardNum >= CardNum && !_changeIndex.Contains(_shuffleDesc._index)) {
                return _shuffleDesc;
            }
        }

        return null;
    }

    /// <summary>
    /// Card indices that GetChangeCard_UpNumber skips.
    /// </summary>
    private List<int> _changeIndex = new List<int>();

    /// <summary>
    /// Starts each column card's deal animation three frames apart in dealing order, then waits
    /// until all 28 have reported through UpCountFirstEvent before enabling clicks, saving and the
    /// GAMEPLAY status.
    /// </summary>
    private IEnumerator CardBotAppearProc() {
        _firstCardEventCount = 0;
        SetCanCardClick(false);

        CCard card = null;
        int index = 0;
        for (int i = 0; i < _cardBaseList.Count; i++) {
            card = _cardBaseList[i];
            card.StartCoroutine(card.CardFirstEvent());
            while (index < 3) {
                index++;
                yield return null;
            }
            index = 0;
        }

        yield return null;
        while (_firstCardEventCount < _firstBottomCardCount) {
            yield return null;
        }
        for (int i = 0; i < _cardBaseList.Count; i++) {
            _cardBaseList[i].InitRotation();
        }

        if (_isRestart)
            _uiWinningStreak.OnWinningStreakObj();

        _stageManager.SetStartTime(0f);
        SetCanCardClick(true);
        _isCardShuffle = false;
        _stageManager.SetGameGiveUp(false);
        _stageManager.CanSaveGame(true);
        _appManager.SetTotalGameCount();
        _appManager.UserInfoSave();

        SetCardProcessing(false);

        // A first-time player gets the tutorial, with saving off until TutorialEnd turns it back
        // on.
        if (_appManager.UserPlay.tutorialIndex == 0) {
            _stageManager.CanSaveGame(false);
            _tutorialManager.Init();
            _stageManager.SetTutorialPopupOn(true);
        }
        _stageManager.SetGameStatus(GAME_STATUS.GAMEPLAY);
    }

    /// <summary>
    /// Re-enables the saving that the tutorial start turned off.
    /// </summary>
    public void TutorialEnd() {
        _stageManager.CanSaveGame(true);
        _stageManager.SetTutorialPopupOn(false);
    }

#region FullAd
    /// <summary>
    /// Shows an interstitial when CheckFullBanner says the start count is reached, polls every half
    /// second until it closes, then runs callback; without an ad the callback runs right away. The
    /// count only resets when an ad was actually shown, so a failed show makes the next start try
    /// again.
    /// </summary>
    private IEnumerator FullAdShow(EventDelegate.Callback callback) {
        bool IsFullAdShowing = CheckFullBanner();
        WaitForSeconds fullAdMonitor = new WaitForSeconds(0.5f);
        if (IsFullAdShowing) {
            if (UnitySingleton<AdsManager>.Instance.ShowFullBanner(false)) {
                while (UnitySingleton<AdsManager>.Instance._isFullBannerShow)
                    yield return fullAdMonitor;
                _checkGameCountForFullBanner = 0;
            }
            yield return new WaitForEndOfFrame();
        }
        callback();
    }

    private int _checkGameCountForFullBanner;
    /// <summary>
    /// Counts starts while online and compares the count with a remote threshold chosen by the
    /// highest unlocked store id: 1 uses entry 0, 2 uses entry 1, anything else entry 2. With a
    /// threshold of 3 the third online start returns true. Offline starts are not counted.
    /// </summary>
    private bool CheckFullBanner() {
        if (!AppManager.IsNetworkConnected()) {
            return false;
        }
        _checkGameCountForFullBanner++;
        int checkCount = 0;
        switch (_dataManager.GetCookStoreUnlockMaxID()) {
            case 1:
                checkCount = UnitySingleton<FirebaseDatabaseManager>.Instance._gameCountFullBanner[0];
                break;
            case 2:
                checkCount = UnitySingleton<FirebaseDatabaseManager>.Instance._gameCountFullBanner[1];
                break;
            default:
                checkCount = UnitySingleton<FirebaseDatabaseManager>.Instance._gameCountFullBanner[2];
                break;
        }

        if (_checkGameCountForFullBanner >= checkCount) {
            return true;
        }
        return false;
    }
#endregion

    /// <summary>
    /// Replays the current deal: the game in progress is saved first, then after any interstitial
    /// RetryCallBack rebuilds the cards from _reTryCardInfo.
    /// </summary>
    public void ReTry() {
        UnitySingleton<BotUI>.Instance.SwitchAutoCompleteBtn(false);
        _isLuckyBonus = _appManager.UserLuckyCard.IsLuckyRewardItem(_appManager.UserItem.currentCardDeck);
        if (_isLuckyBonus) {
            _luckyBonusCount = _appManager.UserLuckyCard.itemCount;
            _luckyBonusKind = _appManager.UserLuckyCard.luckyItem;
        }

        _stageManager._gameSaveData.SaveGamePlayData();

        UnitySingleton<AppsFlyerManager>.Instance.SendEvent(APPSFLYER_EVENT.GAME_RETRY);

        StartCoroutine(FullAdShow(RetryCallBack));
    }

    /// <summary>
    /// Resets per-game state like GameStartCallBack but rebuilds the stored deal instead of
    /// dealing, and keeps _reTryCardInfo so the same deal can be retried again. Mission results are
    /// not checked; the user data is saved regardless.
    /// </summary>
    private void RetryCallBack() {
        _isRetry = true;

        _appManager.UserDailyMission.UpdateDailyMission2(0, 1, 0, 0, 0, 0, 0, 0, 0);       // 일일역전승
        switch (_appManager.UserOption.game_mode) {
            case GameMode.One:
                _appManager.UserDailyMission.UpdateDailyMission3(0, 0, 1, 0, 0, 0, 0, 0, 0);
                break;
            case GameMode.Three:
                _appManager.UserDailyMission.UpdateDailyMission3(0, 1, 0, 0, 0, 0, 0, 0, 0);
                break;
        }
        if (FastEnumConvert.ToInt32<CARD_DECK_KIND>(_preCardDeckKind) != _appManager.UserItem.currentCardDeck) {
            _appManager.UserDailyMission.UpdateDailyMission3(0, 0, 0, 1, 0, 0, 0, 0, 0);
        }
        _preCardDeckKind = (CARD_DECK_KIND)_appManager.UserItem.currentCardDeck;

        _appManager.UserInfoSave();

        _stageManager.CanSaveGame(false);
        _stageManager._adsBalloon.InitAdsCount();
        _topUI.SetCoinIcon(UICookingTower.Instance.IsExistNextRestaurant);
        _preShuffleFirstCard = null;
        SetIsIngame(true);
        _comboCardList.Clear();
        _currentClickCardIndex = 0;
        _isAutoCompleteYes = false;
        _isAutoCompleteBtnOn = false;
        _moveCount = 0;
        _isCardPushPullCount = 0;
        _clickShuffleCount = 0;
        _isCardShuffle = true;
        _soundManager.InitNoteClip();
        SetCardProcessing(true);
        SetClickCardIndex();
        _isHIntPlay = false;
        _stageManager.InitShareClick();
        _topUI.InitTime();
        _stageManager.InitGameVariable();
        _topUI.RefreshComboLabel(0);

        _gameClear = false;
        _isReleaseAllCombo = false;
        _canAutoCheckClick = _canAppearCard = true;

        _currentAppearIndex = _canUndoCount = _appearThreeCardCount = 0;

        for (int i = 0; i < _wholeCardList.Count; i++) {
            if (null != _wholeCardList[i])
                _wholeCardList[i].ObjectOff();
        }

        _upLineCardList.Clear();
        _bottomLineCardList.Clear();

        _shuffleList.Clear();

        _appear1Card = null;
        _appear2Card = null;
        _appear3Card.Clear();
        _wholeCardList.Clear();
        _appearCardList.Clear();
        _upCardBaseList.Clear();
        _cardBaseList.Clear();
        _moveInfoStack.Clear();

        _isMoveOneMoreCard.Clear();
        _isMoveOneMoreCard.Add(0);  // 카드 셔플시 마지막 무브 관리   

        // Column counts after the deal are fixed: column j holds j + 1 cards.
        _cardLineCount = new int[7];

        for (int i = 0; i < _cardLineCount.Length; i++) {
            _cardLineCount[i] = i + 1;
        }

        for (int i = 0; i < _lineCardList.Length; i++) {
            _lineCardList[i].Clear();
        }

        for (int i = 0; i < _resultCardList.Length; i++) {
            _resultCardList[i].Clear();
        }

        for (int i = 0; i < _upBase.Length; i++) {
            _upBase[i].SwitchCollider(true);
            _upBase[i].Init();
        }

        for (int i = 0; i < _botBase.Length; i++) {
            _botBase[i].SwitchCollider(false);
        }

        int indexer = 0;
        CCard card = null;

        // Reads the first 28 entries in the same row-by-column order they were saved; the card at
        // row i == j is its column's last card and the only one made active.
        for (int i = 0; i < 7; i++) {
            for (int j = i; j < 7; j++) {
                RETRY_INFO info = _reTryCardInfo[indexer++];

                card = _objectPool.GetObject<CCard>(POOL_NAME.CARD);

                card.SetPosition(_cardBasePoses[j].localPosition, info._index, info._cardNum, info._poolName);
                card.SetStatus(info._status, info._position, info._cardLine, false);

                if (j == i) {
                    card.SetActiveCard(true);
                }
                else {
                    card.SetActiveCard(false);
                }

                _lineCardList[j].Add(card);
                _cardBaseList.Add(card);
                _wholeCardList.Add(card);
            }
        }

        // Entries 28..51 are the stock, restored face down with their saved depths.
        for (int i = _firstBottomCardCount; i < _cardCount; i++) {
            RETRY_INFO info = _reTryCardInfo[i];

            card = _objectPool.GetObject<CCard>(POOL_NAME.CARD);
            card.SetPosition(_backCardPos.localPosition, info._index, info._cardNum, info._poolName);
            card.SetStatus(CARD_STATUS.BACK, CARD_POSITION.TOP, false, false, CARD_LINE.ONE);
            card.SetActiveCard(false);
            card.SetDepth(info._depth, true);

            _appearCardList.Add(card);
            _wholeCardList.Add(card);
        }

        // Parents are linked only after all column cards exist: saved parent indices are matched
        // against _index, and row 0 cards attach to their saved base.
        for (int i = 0; i < _cardBaseList.Count; i++) {
            RETRY_INFO info = _reTryCardInfo[i];
            CCard retryCard = _cardBaseList[i];

            if (info._parent >= 0) {
                for (int j = 0; j < _cardBaseList.Count; j++) {
                    if (info._parent == _cardBaseList[j]._index) {
                        retryCard.SetStartGameParent(_cardBaseList[j]);
                        break;
                    }
                }
            }

            if (info._parentBase >= 0) {
                retryCard.SetStartGameParent(_botBase[info._parentBase]);
            }

            _cardBaseList[i] = retryCard;
        }

        StartCoroutine("CardBotAppearRetryProc");
    }

    /// <summary>
    /// Same deal animation as CardBotAppearProc, but a retry always shows the winning-streak object
    /// and deletes the saved game once play resumes.
    /// </summary>
    private IEnumerator CardBotAppearRetryProc() {
        _firstCardEventCount = 0;
        _stageManager.InitGameVariable();
        SetCanCardClick(false);

        CCard card = null;
        int index = 0;
        for (int i = 0; i < _cardBaseList.Count; i++) {
            card = _cardBaseList[i];
            card.StartCoroutine(card.CardFirstEvent());
            while (index < 3) {
                index++;
                yield return null;
            }
            index = 0;
        }

        while (_firstCardEventCount < _firstBottomCardCount) {
            yield return null;
        }

        for (int i = 0; i < _cardBaseList.Count; i++) {
            _cardBaseList[i].InitRotation();
        }

        _stageManager.SetStartTime(0f);
        SetCanCardClick(true);
        _isCardShuffle = false;
        _stageManager.SetGameGiveUp(false);
        _stageManager.CanSaveGame(true);
        _appManager.SetTotalGameCount();
        _appManager.UserInfoSave();
        _uiWinningStreak.OnWinningStreakObj();

        SetCardProcessing(false);
        _stageManager._gameSaveData.DeleteData();
        _stageManager.SetGameStatus(GAME_STATUS.GAMEPLAY);
    }

    /// <summary>
    /// One deal animation has finished.
    /// </summary>
    public void UpCountFirstEvent() {
        _firstCardEventCount++;
    }

    /// <summary>
    /// Every recorded move also counts toward _moveCount, including the stock resets that
    /// ResetAppearCard records.
    /// </summary>
    public void SetMoveInfo(int myIndex, int pre, int result, int depth, bool parentIsBack, int gameKindThree_PreIndex, int score,
        CARD_STATUS status, CARD_POSITION pos, CARD_LINE lineIndex, int preResultCount) {
        _moveCount++;
        MOVE_INFO info = new MOVE_INFO(myIndex, pre, result, depth, parentIsBack, gameKindThree_PreIndex, score, status, pos, lineIndex, preResultCount);
        _moveInfoStack.Push(info);
    }

    public void SetMoveInfo(MOVE_INFO info) {
        _moveCount++;
        _moveInfoStack.Push(info);
    }

    public void AppearCardOne() {
        _currentAppearIndex++;
    }

    /// <summary>
    /// Turns up to three stock cards. indexer is the next undrawn card: with 24 stock cards and
    /// none drawn it is 23, so cards 23, 22 and 21 go to slots 3, 2 and 1, the last drawn being
    /// playable. Waste cards already showing are pushed onto slot 3 first. Two or one remaining
    /// cards take the shorter branches; none remaining does nothing.
    /// </summary>
    public void ClickAppearCardThree() {
        int max = _appearCardList.Count - 1;
        int indexer = max - _currentAppearIndex;

        if (indexer >= 2) {
            _appearThreeCardCount = 3;

            PushAppearThreePoses(3);

            AppearCardOne();

            _appearCardList[indexer].CardAppearThree(2, 0, 1.2f);
            AddAppearCard(_appearCardList[indexer], 3);
            indexer--;

            AppearCardOne();
            _appearCardList[indexer].CardAppearThree(1, 0, 1f);
            AddAppearCard(_appearCardList[indexer], 2);
            indexer--;

            AppearCardOne();
            _appearCardList[indexer].CardAppearThree(0, 2, 0.8f);
            AddAppearCard(_appearCardList[indexer], 1);

        }
        else if (indexer == 1) {
            _appearThreeCardCount = 2;

            PushAppearThreePoses(2);

            AppearCardOne();
            _appearCardList[indexer].CardAppearThree(1, 0, 1.2f);
            AddAppearCard(_appearCardList[indexer], 2);
            indexer--;

            AppearCardOne();
            _appearCardList[indexer].CardAppearThree(0, 1, 1f);
            AddAppearCard(_appearCardList[indexer], 1);

        }
        else if (indexer == 0) {
            _appearThreeCardCount = 1;

            PushAppearThreePoses(1);

            AppearCardOne();
            _appearCardList[indexer].CardAppearThree(0, 0, 1f);
            AddAppearCard(_appearCardList[indexer], 1);
        }
    }

    public void MinuseAppearThreeCardCount() {
        _appearThreeCardCount--;
    }

    /// <summary>
    /// Returns all waste cards to the stock. Unless isComplete, it refuses while a card is
    /// processing; an empty stock only clears processing. Card i gets depth (i + 1) * 4 and the
    /// last card is flagged. The reset is recorded as an APPEAR to APPEARBASE move carrying the
    /// current coin total, so ClickUndo can lay the pass back out.
    /// </summary>
    public void ResetAppearCard(bool isComplete = false) {
        if (!isComplete && _isCardProcessing) {
            return;
        }

        if (_appearCardList.Count == 0) {
            SetCardProcessing(false);
            return;
        }

        SetCardProcessing(true);
        SetHintPlay(false);

        _currentAppearIndex = 0;
        _appear1Card = null;
        _appear2Card = null;
        _appear3Card.Clear();

        _soundManager.PlayEFT(SoundClip.RESET_CARD, 1f);

        for (int i = 0; i < _appearCardList.Count; i++) {
            _appearCardList[i].ResetCardAppear((i + 1) * 4, isComplete, i == _appearCardList.Count - 1);
        }

        MOVE_INFO info = new MOVE_INFO();
        info._preIndex = FastEnumConvert.ToInt32<INDEX_KIND>(INDEX_KIND.APPEAR);
        info._resultIndex = FastEnumConvert.ToInt32<INDEX_KIND>(INDEX_KIND.APPEARBASE);
        info._parentIsBack = false;
        info._coin = _stageManager._coin;

        SetMoveInfo(info);

        // _isMoveOneMoreCard keeps one counter per pass through the stock, raised when a waste
        // card is played. A pass that played none, last counter 0, costs _APPEARONECIRCLE coins
        // (fallback -3); a new counter then starts for the next pass.
        if (_isMoveOneMoreCard.Count > 0 && _isMoveOneMoreCard[_isMoveOneMoreCard.Count - 1] == 0) {
            _stageManager.SetAddGameCoin(_APPEARONECIRCLE, true);
        }

        _stageManager.InitCombo(false);
        _isMoveOneMoreCard.Add(0);
    }

    public void SetCurrentClickCard(int index) {
        _currentClickCardIndex = index;
    }

    /// <summary>
    /// -1 means no card selected.
    /// </summary>
    public void SetClickCardIndex(int index = -1) {
        _clickCardIndex = index;
    }

    public void SetCardPushPull(bool value) {
        if (value) {
            _isCardPushPullCount++;
        }
        else {
            _isCardPushPullCount--;
        }
    }

    public void SetCardProcessing(bool value) {
        _isCardProcessing = value;
    }

    /// <summary>
    /// Adds count to a column's card count and turns the base collider on only when the column is
    /// empty: a column of 1 given -1 reaches 0 and then accepts a king.
    /// </summary>
    public void CardLineCalc(int index, int count) {
        _cardLineCount[index] += count;

        if (_cardLineCount[index] == 0) {
            _botBase[index].SwitchCollider(true);
        }
        else {
            _botBase[index].SwitchCollider(false);
        }
    }

    private void PurchaseUndo(bool value) {
    }

    /// <summary>
    /// Undoes the top move. It refuses during the tutorial, while a card is processing, after
    /// _gameClear, without undo items (offering the shop instead), outside GAMEPLAY, with nothing
    /// recorded, or while earlier undo animations are pending. The popped entry's coin value
    /// replaces the current total, and the branch on _preIndex decides how the card goes back.
    /// </summary>
    public void ClickUndo() {
        if (_tutorialManager._isTutorialOn) {
            return;
        }

        if (_isCardProcessing) {
            return;
        }

        if (_gameClear) {
            _soundManager.PlayEFT(SoundClip.NO_HINT, 1f);
            return;
        }

        if (_appManager.UserItem.undo <= 0) {
            UIPopupBase popupBase = UIPopupBase.Push(UIPopupPrefab.OkCancel);
            popupBase.popupTween = UIPopupTween.Tween;
            popupBase.PopupTitle = _dataManager.GetGameText("notice");
            popupBase.PopupText = _dataManager.GetGameText("noundoitem");
            popupBase.onPopupMessage = (popup) => {
                UIPopupBase.Pop(popup);
                switch (popup.popupParam.msg) {
                    case UIPopupMsg.Ok:
                        UIPopupShop shopPopup = UIPopupBase.Push("ui_popup_shop", true) as UIPopupShop;
                        shopPopup.SetShopKind(SHOP_KIND.ITEM, true);
                        shopPopup.FocusItemScroll(ITEM_SCROLL_FOCUS.ITEM);
                        shopPopup.onPopupMessage = (shopPopupBase) => {
                            UIPopupBase.Pop(shopPopupBase);
                        };
                        break;
                }
            };
            return;
        }

        switch ((GAME_STATUS)_stageManager.CurrentState) {
            case GAME_STATUS.GAMEPLAY:
                break;
            default:
                return;
        }

        if (_moveInfoStack.Count == 0) {
            return;
        }

        if (_canUndoCount > 0) {
            return;
        }

        _soundManager.PlayEFT(SoundClip.ITEM_USE, 1f);

        SetCardProcessing(true);
        SetHintPlay(false);

        // _preIndex holds either an INDEX_KIND value or, in the default branch, the _index of the
        // card the moved card had been on.
        MOVE_INFO info = _moveInfoStack.Pop();

        _stageManager.SetGameCoin(info._coin);

        for (int i = 0; i < _wholeCardList.Count; i++) {
            if (_wholeCardList[i]._index == info._myIndex) {
                _undoCard = _wholeCardList[i];
                break;
            }
        }

        switch (info._preIndex) {
            case (int)INDEX_KIND.APPEAR:
                switch (info._resultIndex) {
                    // Undo of a stock reset: the whole waste is laid out again. Card 0 refills
                    // slot 1, card 1 slot 2, and the rest pass through _appear3CardRevers so that
                    // card 2 ends on top of slot 3. Depths run down from (Count - 1) * 6 for card
                    // 0 to 0 for the last card.
                    case (int)INDEX_KIND.APPEARBASE:
                        int indexer = 0;

                        _appear3Card.Clear();
                        _appear3CardRevers.Clear();

                        // Each card's animation is pending, so further undos and hints wait for
                        // all of them.
                        _canUndoCount = _appearCardList.Count;
                        bool isLastIndex = false;
                        _currentAppearIndex = 0;

                        for (int i = 0; i < _appearCardList.Count; i++) {
                            AppearCardOne();

                            switch (i) {
                                case 0:
                                    indexer = 0;
                                    AddAppearCard(_appearCardList[i], 1);
                                    break;
                                case 1:
                                    indexer = 1;
                                    AddAppearCard(_appearCardList[i], 2);
                                    break;
                                default:
                                    indexer = 2;
                                    _appear3CardRevers.Push(_appearCardList[i]);
                                    break;
                            }

                            isLastIndex = i == _appearCardList.Count - 1;

                            info._depth = (_appearCardList.Count - 1 - i) * _cardAddDepth;

                            _appearCardList[i].UndoCard(UNDO_KIND.BASETOAPPEAR, info, null, null, indexer, isLastIndex);
                        }

                        for (int i = _appear3CardRevers.Count - 1; i >= 0; i--) {
                            AddAppearCard(_appear3CardRevers.Pop(), 3);
                        }

                        // Drops the pass counter that the reset had started.
                        if (_isMoveOneMoreCard.Count > 0) {
                            _isMoveOneMoreCard.RemoveAt(_isMoveOneMoreCard.Count - 1);
                        }

                        _soundManager.PlayEFT(SoundClip.RESET_CARD, 1f);

                        break;
                    // The card had left waste slot 1: slots 1 and 2 shift right, it takes slot 1
                    // again, and the current pass loses one counted play.
                    default:
                        _canUndoCount++;

                        PushAppearPoses();

                        AddAppearCard(_undoCard, 1);
                        _undoCard.UndoCard(UNDO_KIND.TOP, info, null, null, 0, false);

                        if (_isMoveOneMoreCard.Count > 0) {
                            _isMoveOneMoreCard[_isMoveOneMoreCard.Count - 1]--;
                        }

                        break;
                }
                break;
            // The card had left an empty column; UndoCard puts it back on that column's base.
            case (int)INDEX_KIND.BASE1:
                _canUndoCount++;
                _undoCard.UndoCard(UNDO_KIND.BOTTOM, info, null, _botBase[0]);
                break;
            case (int)INDEX_KIND.BASE2:
                _canUndoCount++;
                _undoCard.UndoCard(UNDO_KIND.BOTTOM, info, null, _botBase[1]);
                break;
            case (int)INDEX_KIND.BASE3:
                _canUndoCount++;
                _undoCard.UndoCard(UNDO_KIND.BOTTOM, info, null, _botBase[2]);
                break;
            case (int)INDEX_KIND.BASE4:
                _canUndoCount++;
                _undoCard.UndoCard(UNDO_KIND.BOTTOM, info, null, _botBase[3]);
                break;
            case (int)INDEX_KIND.BASE5:
                _canUndoCount++;
                _undoCard.UndoCard(UNDO_KIND.BOTTOM, info, null, _botBase[4]);
                break;
            case (int)INDEX_KIND.BASE6:
                _canUndoCount++;
                _undoCard.UndoCard(UNDO_KIND.BOTTOM, info, null, _botBase[5]);
                break;
            case (int)INDEX_KIND.BASE7:
                _canUndoCount++;
                _undoCard.UndoCard(UNDO_KIND.BOTTOM, info, null, _botBase[6]);
                break;
            // The card had left an empty foundation.
            case (int)INDEX_KIND.RESULT1:
                _canUndoCount++;
                _undoCard.UndoCard(UNDO_KIND.RESULT, info, null, _upBase[0]);
                break;
            case (int)INDEX_KIND.RESULT2:
                _canUndoCount++;
                _undoCard.UndoCard(UNDO_KIND.RESULT, info, null, _upBase[1]);
                break;
            case (int)INDEX_KIND.RESULT3:
                _canUndoCount++;
                _undoCard.UndoCard(UNDO_KIND.RESULT, info, null, _upBase[2]);
                break;
            case (int)INDEX_KIND.RESULT4:
                _canUndoCount++;
                _undoCard.UndoCard(UNDO_KIND.RESULT, info, null, _upBase[3]);
                break;
            // The card was drawn from the stock. In Three mode _gameKindThree_PreIndex 0, 1 or 2
            // means the draw turned one, two or three cards, and the extra cards' entries are
            // popped as well, so those entries must sit directly below on the stack.
            case (int)INDEX_KIND.APPEARBASE:
                switch (_appManager.UserOption.game_mode) {
                    case GameMode.One:
                        _canUndoCount++;
                        _undoCard.UndoCard(UNDO_KIND.APPEARTOBASE, info, null, null);
                        _currentAppearIndex--;
                        break;
                    case GameMode.Three:
                        PullAppearThreeCard(info._gameKindThree_PreIndex);
                        switch (info._gameKindThree_PreIndex) {
                            case 0:
                                _canUndoCount++;
                                _undoCard.UndoCard(UNDO_KIND.APPEARTOBASE, info, null, null);
                                _currentAppearIndex--;
                                break;
                            case 1:
                                _canUndoCount += 2;

                                _undoCard.UndoCard(UNDO_KIND.APPEARTOBASE, info, null, null);
                                info = _moveInfoStack.Pop();
                                for (int i = 0; i < _wholeCardList.Count; i++) {
                                    if (_wholeCardList[i]._index == info._myIndex) {
                                        _undoCard = _wholeCardList[i];
                                        break;
                                    }
                                }

                                _undoCard.UndoCard(UNDO_KIND.APPEARTOBASE, info, null, null);
                                _currentAppearIndex -= 2;
                                break;
                            case 2:
                                _canUndoCount += 3;

                                _undoCard.UndoCard(UNDO_KIND.APPEARTOBASE, info, null, null);
                                info = _moveInfoStack.Pop();
                                for (int i = 0; i < _wholeCardList.Count; i++) {
                                    if (_wholeCardList[i]._index == info._myIndex) {
                                        _undoCard = _wholeCardList[i];
                                        break;
                                    }
                                }

                                _undoCard.UndoCard(UNDO_KIND.APPEARTOBASE, info, null, null);
                                info = _moveInfoStack.Pop();
                                for (int i = 0; i < _wholeCardList.Count; i++) {
                                    if (_wholeCardList[i]._index == info._myIndex) {
                                        _undoCard = _wholeCardList[i];
                                        break;
                                    }
                                }

                                _undoCard.UndoCard(UNDO_KIND.APPEARTOBASE, info, null, null);
                                _currentAppearIndex -= 3;
                                break;
                        }
                        break;
                }

                break;
            // The card had been on another card; that card is found by _index and passed as the
            // target.
            default:
                for (int i = 0; i < _wholeCardList.Count; i++) {
                    if (_wholeCardList[i]._index == info._preIndex) {
                        _canUndoCount++;
                        _undoCard.UndoCard(UNDO_KIND.CARD, info, _wholeCardList[i], null);
                        break;
                    }
                }
                break;
        }

        // Any undo breaks the combo and uses one undo item.
        _stageManager.InitCombo(false);
        _appManager.SetUndoItem(-1);
        _appManager.UserDailyMission.UpdateDailyMission2(0, 0, 0, 0, 0, 0, 0, 0, 1);    // 일일조치
        _appManager.UserMission.UpdateCount(10, 1);       // 도전과제
        _appManager.UserInfoSave();

        UnitySingleton<BotUI>.Instance.SetUndo();

        _undoCard = null;
    }

    /// <summary>
    /// Depth for a card entering slot 1: one step above slot 2, or 4 when slot 2 is empty.
    /// </summary>
    public int GetAppearDepth() {
        if (null != _appear2Card) {
            return _appear2Card._depth + _cardAddDepth;
        }
        else {
            return 4;
        }
    }

    /// <summary>
    /// With 5 cards drawn this gives 30.
    /// </summary>
    public int GetAppearThreeDepth() {
        return (_currentAppearIndex) * _cardAddDepth;
    }

    /// <summary>
    /// Makes room before a three-card draw. A one-card draw shifts slot 2 to slot 3 and slot 1 to
    /// slot 2; two or three push both onto slot 3, slot 2 first so slot 1's card ends on top.
    /// </summary>
    public void PushAppearThreePoses(int count) {
        switch (count) {
            case 1:
                if (null != _appear2Card) {
                    _appear2Card.MoveToAppearPoses(_appearCardPoses[2].position, 3);
                    AddAppearCard(_appear2Card, 3);
                }

                if (null != _appear1Card) {
                    _appear1Card.MoveToAppearPoses(_appearCardPoses[1].position, 2);
                    AddAppearCard(_appear1Card, 2);
                }

                break;
            default:
                if (null != _appear2Card) {
                    _appear2Card.MoveToAppearPoses(_appearCardPoses[2].position, 3);
                    AddAppearCard(_appear2Card, 3);
                }

                if (null != _appear1Card) {
                    _appear1Card.MoveToAppearPoses(_appearCardPoses[2].position, 3);
                    AddAppearCard(_appear1Card, 3);
                }

                break;
        }
    }

    /// <summary>
    /// Refills the waste after undoing a three-card draw. Case 0: slot 2 moves to slot 1 and the
    /// top of slot 3 to slot 2. Case 1: the top two of slot 3 go to slots 1 and 2. Case 2: both
    /// slots clear, the top of slot 3 is dropped from the stack, and the next two refill slots 1
    /// and 2.
    /// </summary>
    public void PullAppearThreeCard(int index) {
        switch (index) {
            case 0:
                if (null != _appear1Card) {
                    _appear1Card = null;
                }

                if (null != _appear2Card) {
                    _appear2Card.MoveToAppearPoses(_appearCardPoses[0].position, 1);
                    AddAppearCard(_appear2Card, 1);
                    _appear2Card = null;
                }

                if (_appear3Card.Count > 0) {
                    _tempAppear3Card = _appear3Card.Pop();
                    _tempAppear3Card.MoveToAppearPoses(_appearCardPoses[1].position, 2);
                    AddAppearCard(_tempAppear3Card, 2);
                }
                break;
            case 1:
                for (int i = 0; i < 2; i++) {
                    if (_appear3Card.Count > 0) {
                        _tempAppear3Card = _appear3Card.Pop();
                        _tempAppear3Card.MoveToAppearPoses(_appearCardPoses[i].position, i + 1);
                        AddAppearCard(_tempAppear3Card, i + 1);
                    }
                }
                break;
            case 2:
                _appear1Card = null;
                _appear2Card = null;
                if (_appear3Card.Count > 0) {
                    _appear3Card.Pop();
                }

                for (int i = 0; i < 2; i++) {
                    if (_appear3Card.Count > 0) {
                        _tempAppear3Card = _appear3Card.Pop();
                        _tempAppear3Card.MoveToAppearPoses(_appearCardPoses[i].position, i + 1);
                        AddAppearCard(_tempAppear3Card, i + 1);
                    }
                }
                break;
        }

        _tempAppear3Card = null;
    }

    /// <summary>
    /// Shifts the waste right by one: slot 2 onto the slot-3 stack, slot 1 into slot 2; slot 1 is
    /// left for the caller to fill.
    /// </summary>
    public void PushAppearPoses() {
        if (null != _appear2Card) {
            _appear2Card.MoveToAppearPoses(_appearCardPoses[2].position, 3);
            AddAppearCard(_appear2Card, 3);
        }

        if (null != _appear1Card) {
            _appear1Card.MoveToAppearPoses(_appearCardPoses[1].position, 2);
            AddAppearCard(_appear1Card, 2);
        }
    }

    /// <summary>
    /// Counterpart of PushAppearPoses after slot 1 is played: slot 2 moves to slot 1 and the top of
    /// slot 3 to slot 2.
    /// </summary>
    public void PullAppearCard() {
        if (null != _appear1Card) {
            _appear1Card = null;
        }

        if (null != _appear2Card) {
            _appear2Card.MoveToAppearPoses(_appearCardPoses[0].position, 1);
            AddAppearCard(_appear2Card, 1);
            _appear2Card = null;
        }

        if (_appear3Card.Count > 0) {
            _tempAppear3Card = _appear3Card.Pop();
            _tempAppear3Card.MoveToAppearPoses(_appearCardPoses[1].position, 2);
            AddAppearCard(_tempAppear3Card, 2);
        }

        _tempAppear3Card = null;
    }

    /// <summary>
    /// Only slot 1 is made active; slots 2 and 3 are display only. An index other than 1..3 does
    /// nothing.
    /// </summary>
    public void AddAppearCard(CCard card, int index) {
        switch (index) {
            case 1:
                _appear1Card = card;
                card.SetActiveCard(true);
                break;
            case 2:
                _appear2Card = card;
                card.SetActiveCard(false);
                break;
            case 3:
                card.SetActiveCard(false);
                _appear3Card.Push(card);
                break;
        }
    }

    /// <summary>
    /// Moves a card between the pooled lists (stock, columns, foundations) by _index, applies
    /// coins, then checks for the end of the game. Coins for column-to-foundation and
    /// foundation-to-column moves are skipped while undo animations are pending, so a replayed move
    /// neither earns nor costs twice. Returning to TOP re-sorts the stock list with
    /// CompareAppearCardIndex.
    /// </summary>
    public void MoveCardList(CARD_POSITION prePos, CARD_POSITION currPos, int index) {
        switch (prePos) {
            case CARD_POSITION.TOP:
                for (int i = 0; i < _appearCardList.Count; i++) {
                    if (_appearCardList[i]._index == index) {
                        _moveCardIndex = i;
                        break;
                    }
                }

                // Leaving TOP always lowers the drawn count, whatever the destination.
                _currentAppearIndex--;
                _moveCardListCard = _appearCardList[_moveCardIndex];

                switch (currPos) {
                    case CARD_POSITION.BOTTOM:
                        _cardBaseList.Add(_moveCardListCard);
                        _appearCardList.RemoveAt(_moveCardIndex);
                        _stageManager.SetAddGameCoin(_DOWNFROMWASTE, false);
                        break;
                    case CARD_POSITION.RESULT:
                        _upCardBaseList.Add(_moveCardListCard);
                        _appearCardList.RemoveAt(_moveCardIndex);
                        _stageManager.SetAddGameCoin(_UPTORESULT, false);
                        break;
                }
                break;
            case CARD_POSITION.BOTTOM:
                for (int i = 0; i < _cardBaseList.Count; i++) {
                    if (_cardBaseList[i]._index == index) {
                        _moveCardIndex = i;
                        break;
                    }
                }

                _moveCardListCard = _cardBaseList[_moveCardIndex];

                switch (currPos) {
                    case CARD_POSITION.TOP:
                        _appearCardList.Add(_moveCardListCard);
                        _cardBaseList.RemoveAt(_moveCardIndex);
                        _appearCardList.Sort(new CompareAppearCardIndex());
                        AppearCardOne();
                        break;
                    case CARD_POSITION.RESULT:
                        bool isCombo = _moveCardListCard._isComboCard;

                        _upCardBaseList.Add(_moveCardListCard);
                        _cardBaseList.RemoveAt(_moveCardIndex);

                        if (_canUndoCount == 0) {
                            _stageManager.SetAddGameCoin(_UPTORESULT, false);
                        }
                        break;
                }
                break;
            case CARD_POSITION.RESULT:
                for (int i = 0; i < _upCardBaseList.Count; i++) {
                    if (_upCardBaseList[i]._index == index) {
                        _moveCardIndex = i;
                        break;
                    }
                }

                _moveCardListCard = _upCardBaseList[_moveCardIndex];

                switch (currPos) {
                    case CARD_POSITION.TOP:
                        _appearCardList.Add(_moveCardListCard);
                        _appearCardList.Sort(new CompareAppearCardIndex());
                        _upCardBaseList.RemoveAt(_moveCardIndex);
                        AppearCardOne();
                        break;
                    case CARD_POSITION.BOTTOM:
                        _cardBaseList.Add(_moveCardListCard);
                        _upCardBaseList.RemoveAt(_moveCardIndex);

                        if (_canUndoCount == 0) {
                            // Taking a card off a foundation costs the same coins that placing it
                            // there earned, and breaks the combo.
                            _stageManager.SetAddGameCoin(-_UPTORESULT, true);
                            _stageManager.InitCombo(false);
                        }
                        break;
                }
                break;
        }

        // The first time no column card is face down, _gameClear is set and auto-complete is
        // offered. After that, unless auto-complete was accepted, each move counts full
        // foundations, and four piles of 13 end the game.
        if (!_gameClear) {
            if (AutoCompleteCheck()) {
                _gameClear = true;
                _stageManager.InitCombo(false);
                UIPopupBase popupBase = UIPopupBase.Push(UIPopupPrefab.OkCancel);
                popupBase.popupTween = UIPopupTween.Tween;
                popupBase.PopupTitle = _dataManager.GetGameText("notice");
                popupBase.PopupText = _dataManager.GetGameText("autocomplete");
                popupBase.onPopupMessage = (popup) => {
                    switch (popup.popupParam.msg) {
                        case UIPopupMsg.Ok:
                            OkAutoComplete(true);
                            break;
                        case UIPopupMsg.Cancel:
                            NoAutoComplete(true);
                            break;
                    }
                    UIPopupBase.Pop(popup);
                };
            }
        }
        else {
            if (!_isAutoCompleteYes) {
                int checker = 0;
                for (int i = 0; i < _resultCardList.Length; i++) {
                    if (_resultCardList[i].Count == _oneKindCardCount) {
                        checker++;
                    }
                }

                if (checker == 4) {
                    SetIsIngame(false);
                    UnitySingleton<BotUI>.Instance.SwitchAutoCompleteBtn(false);
                    _stageManager._gameSaveData.SaveGamePlayData();
                    CardDirectPlay();
                }
            }
        }
    }

    /// <summary>
    /// Manual auto-complete button, offered after the popup was declined.
    /// </summary>
    public void ClickManualAutoComplete() {
        UnitySingleton<BotUI>.Instance.SwitchAutoCompleteBtn(false);
        OkAutoComplete(true);
    }

    /// <summary>
    /// Locks clicks and starts GameClearProc; the flag stops MoveCardList from ending the game
    /// itself.
    /// </summary>
    private void OkAutoComplete(bool vlaue) {
        _uiWinningStreak.OffWinningStreakObj(false);
        _isAutoCompleteYes = true;
        _gameClear = true;
        _stageManager._adsBalloon.Stop();
        SetCanCardClick(false);
        StartCoroutine(GameClearProc());
    }

    /// <summary>
    /// Declining shows the manual auto-complete button instead.
    /// </summary>
    private void NoAutoComplete(bool value) {
        _stageManager._adsBalloon.Stop();
        _isAutoCompleteYes = false;
        _isAutoCompleteBtnOn = true;
        UnitySingleton<BotUI>.Instance.SwitchAutoCompleteBtn(true);
    }

    /// <summary>
    /// Plays automatic moves one at a time: each pass asks AutoCompleteProc for one move, counts
    /// each foundation once when it first reaches 13, and waits until processing and the push/pull
    /// counter clear. After all four are full it ends the game and starts the win show.
    /// </summary>
    private IEnumerator GameClearProc() {
        _stageManager._gameSaveData.SaveGamePlayData();
        _stageManager.CanSaveGame(false);
        int index = 0;
        bool Line1 = false;
        bool Line2 = false;
        bool Line3 = false;
        bool Line4 = false;
        while (index < 4) {
            SetCardProcessing(true);
            AutoCompleteProc();
            if (!Line1 && _resultCardList[0].Count == _oneKindCardCount) { index++; Line1 = true; }
            if (!Line2 && _resultCardList[1].Count == _oneKindCardCount) { index++; Line2 = true; }
            if (!Line3 && _resultCardList[2].Count == _oneKindCardCount) { index++; Line3 = true; }
            if (!Line4 && _resultCardList[3].Count == _oneKindCardCount) { index++; Line4 = true; }
            if (index == 4) {
                SetCardProcessing(false);
            }
            else {
                while (_isCardProcessing) {
                    yield return null;
                }
            }
            while (_isCardPushPullCount > 0) {
                yield return null;
            }
        }
        SetIsIngame(false);
        SetCanCardClick(true);
        CardDirectPlay();
    }

    /// <summary>
    /// Starts the win show: sets foundation card depths for the chosen effect, then starts the
    /// effect and the music wait. Only the first four CARD_DIRECT values can be drawn. Any
    /// exception skips the show and goes straight to RESULT.
    /// </summary>
    private void CardDirectPlay() {
        try {
            UnitySingleton<BotUI>.Instance.GameEndSwitchUI();
            UnitySingleton<BotUI>.Instance.SiwtchBtnBg(false);
            ReleaseAllComboCard();
            _stageManager._adsBalloon.Stop();
            SwitchAllBackCardSpr(false);
            _gameDirectAudioSrc = _soundManager.PlayETCBGM(_soundManager.GetSoundData(SoundClip.CARD_DIRECT.ToString()).clip, false);
            _stageManager.SetGameStatus(GAME_STATUS.CARD_DIRECT);
            _directCompleteIndex = 0;
            _directWholeCompleteIndex = _wholeCardList.Count;
            _directComplete = false;
            _directBgmComplete = false;
            CARD_DIRECT dir = (CARD_DIRECT)Random.Range(0, 4);

            switch (dir) {
                case CARD_DIRECT.JUMP_DISAPPEAR:
                case CARD_DIRECT.RAIN_SHOWER:
                case CARD_DIRECT.ROT_CORNER:
                case CARD_DIRECT.BUTTERFLY:
                case CARD_DIRECT.SHOT:
                    // Depth by rank, then foundation: the aces get 0, 6, 12 and 18, then the twos
                    // start at 24. Short piles are skipped by the count check.
                    int indexer = 0;
                    for (int i = 0; i < _oneKindCardCount; i++) {
                        for (int j = 0; j < _resultCardList.Length; j++) {
                            if (_resultCardList[j].Count > i) {
                                _resultCardList[j][i].SetDepth(indexer);
                                indexer += _cardAddDepth;
                            }
                        }
                    }
                    break;
                // Depth by foundation, then rank: foundation 0 takes 0 to 72 and foundation 1
                // starts at 78. This and the other whole-pile branches read all 13 cards of each
                // pile.
                case CARD_DIRECT.FIREWORKS:
                    indexer = 0;
                    for (int i = 0; i < _resultCardList.Length; i++) {
                        for (int j = 0; j < _oneKindCardCount; j++) {
                            _resultCardList[i][j].SetDepth(indexer);
                            indexer += _cardAddDepth;
                        }
                    }
                    break;
                // The left layout runs the same foundation-major numbering from foundation 3 down
                // to 0.
                case CARD_DIRECT.TRAIN_ROT:
                    indexer = 0;
                    switch (_appManager.UserOption.card_pos) {
                        case CardPos.Left:
                            for (int i = _resultCardList.Length - 1; i >= 0; i--) {
                                for (int j = 0; j < _oneKindCardCount; j++) {
                                    _resultCardList[i][j].SetDepth(indexer);
                                    indexer += _cardAddDepth;
                                }
                            }
                            break;
                        case CardPos.Right:
                            for (int i = 0; i < _resultCardList.Length; i++) {
                                for (int j = 0; j < _oneKindCardCount; j++) {
                                    _resultCardList[i][j].SetDepth(indexer);
                                    indexer += _cardAddDepth;
                                }
                            }
                            break;
                    }
                    break;
                case CARD_DIRECT.SPEED:
                    indexer = 0;
                    for (int i = 0; i < _resultCardList.Length; i++) {
                        for (int j = 0; j < _oneKindCardCount; j++) {
                            _resultCardList[i][j].SetDepth(indexer);
                            indexer += _cardAddDepth;
                        }
                    }
                    break;
            }

            _cardDirectProc = CardDirectProc(dir);
            StartCoroutine(_cardDirectProc);
            StartCoroutine(WaitCompleteDirectCheck());
        }
        catch (System.Exception) {
            _directBgmComplete = true;
            UnitySingleton<GameWin>.Instance.StopGameWin(false);
            _cardDirectProc = null;
            _stageManager.SetGameStatus(GAME_STATUS.RESULT);
        }
    }

    /// <summary>
    /// Waits one frame, then until both the effect has finished and the music clip length has
    /// passed. A tap ends it at once: it stops the effect coroutine, switches to RESULT and pushes
    /// the timer past the limit.
    /// </summary>
    private IEnumerator WaitCompleteDirectCheck() {
        yield return new WaitForEndOfFrame();
        float limit = _gameDirectAudioSrc.clip.length;
        float fs = 0f;

        while (!_directComplete || fs < limit) {
            fs += Time.deltaTime;
        
            if (Input.GetMouseButtonDown(0)) {
                if(_cardDirectProc != null) {
                    StopCoroutine(_cardDirectProc);
                    _cardDirectProc = null;
                }
                _stageManager.SetGameStatus(GAME_STATUS.RESULT);
                _directComplete = true;
                fs = limit + 10f;
            }
            yield return null;
        }
        _directBgmComplete = true;
        UnitySingleton<GameWin>.Instance.StopGameWin(false);
    }

    /// <summary>
    /// Plays the chosen effect card by card after 0.3 s, then waits for both the card reports and
    /// the music before switching to RESULT.
    /// </summary>
    private IEnumerator CardDirectProc(CARD_DIRECT direct) {
        UnitySingleton<GameWin>.Instance.StartGameWin();
        float fs = 0f;
        float interval = 0f;

        while (fs < 0.3f) {
            fs += Time.deltaTime;
            yield return null;
        }
        fs = 0f;

        switch (direct) {
            case CARD_DIRECT.JUMP_DISAPPEAR:
                // Kings first, foundations right to left, one card per frame, with 0.23 s between
                // ranks.
                for (int j = 12; j >= 0; j--) {
                    for (int i = _resultCardList.Length - 1; i >= 0; i--) {
                        _resultCardList[i][j].PlayDirection(direct);
                        yield return null;
                    }

                    fs = 0f;
                    while (fs < 0.23f) {
                        fs += Time.deltaTime;
                        yield return null;
                    }
                }
                break;
            case CARD_DIRECT.RAIN_SHOWER:
                // Depth bands for this effect: 400, 600, 800 and so on.
                for (int j = 0; j < CardDirect._depth_2.Length; j++) {
                    CardDirect._depth_2[j] = 400 + j * 200;
                }

                interval = 0.037f;
                for (int i = 12; i >= 0; i--) {
                    for (int j = _resultCardList.Length - 1; j >= 0; j--) {
                        _resultCardList[j][i].PlayDirection(direct);
                        fs = 0f;
                        yield return null;
                        while (fs < interval) {
                            fs += Time.deltaTime;
                            yield return null;
                        }
                    }
                }
                break;
            case CARD_DIRECT.SPEED:
                // Builds five random waypoints per slot. Scales run 0.6 to 1.2 in steps of 0.1 and
                // set alpha: 0.7 gives 0.6, 0.9 gives 0.75, 1.0 gives 0.9. Waypoints after the
                // first alternate sides of the table.
                for (int i = 0; i < CardDirect._endPos_3.Length; i++) {
                    CardDirect._endPos_3[i] = new Vector3[5];
                    CardDirect._scale_3[i] = new float[5];
                    CardDirect._alpha_3[i] = new float[5];

                    CardDirect._scale_3[i][0] = 1f;
                    CardDirect._alpha_3[i][0] = 1f;
                    switch (_appManager.UserOption.card_pos) {
                        case CardPos.Left:
                            CardDirect._endPos_3[i][0] = new Vector3(Random.Range(-7, -12) * 0.1f, Random.Range(-10, 10) * 0.1f, 0f);
                            break;
                        case CardPos.Right:
                            CardDirect._endPos_3[i][0] = new Vector3(Random.Range(7, 12) * 0.1f, Random.Range(-10, 10) * 0.1f, 0f);
                            break;
                    }

                    for (int j = 1; j < CardDirect._endPos_3[i].Length; j++) {
                        CardDirect._scale_3[i][j] = Random.Range(6, _oneKindCardCount) * 0.1f;
                        if (CardDirect._scale_3[i][j] < 0.8) {
                            CardDirect._alpha_3[i][j] = 0.6f;
                        }
                        else if (CardDirect._scale_3[i][j] < 0.95f) {
                            CardDirect._alpha_3[i][j] = 0.75f;
                        }
                        else if (CardDirect._scale_3[i][j] < 1.1f) {
                            CardDirect._alpha_3[i][j] = 0.9f;
                        }
                        else {
                            CardDirect._alpha_3[i][j] = 1f;
                        }

                        switch (_appManager.UserOption.card_pos) {
                            case CardPos.Left:
                                if (j % 2 == 0) {
                                    CardDirect._endPos_3[i][j] = new Vector3(Random.Range(-7, -12) * 0.1f, Random.Range(-10, 10) * 0.1f, 0f);
                                }
                                else {
                                    CardDirect._endPos_3[i][j] = new Vector3(Random.Range(7, 12) * 0.1f, Random.Range(-10, 10) * 0.1f, 0f);
                                }
                                break;
                            case CardPos.Right:
                                if (j % 2 == 0) {
                                    CardDirect._endPos_3[i][j] = new Vector3(Random.Range(7, 12) * 0.1f, Random.Range(-10, 10) * 0.1f, 0f);
                                }
                                else {
                                    CardDirect._endPos_3[i][j] = new Vector3(Random.Range(-7, -12) * 0.1f, Random.Range(-10, 10) * 0.1f, 0f);
                                }
                                break;
                        }
                    }
                }

                // Foundation 3 starts alone; each tick releases the next card from the top of
                // every active foundation. When the newest active foundation (closer) has released
                // 7 cards, the one to its left joins, so foundation 2 joins after 7 ticks. The
                // loop ends once all 52 are released.
                int indexer = 0;
                int[] index = new int[] { 12, 12, 12, 12 };
                bool[] isPlay = new bool[] { false, false, false, true };
                int closer = 3;
                int equailCheck = 0;

                while (indexer < _cardCount) {
                    for (int i = isPlay.Length - 1; i >= 0; i--) {
                        if (isPlay[i]) {
                            _resultCardList[i][index[i]--].PlayDirection(direct, i);
                            indexer++;

                            if (closer == i) {
                                equailCheck++;
                            }

                            if (index[i] < 0) {
                                isPlay[i] = false;
                            }
                        }
                    }

                    fs = 0f;
                    interval = 0.03f;
                    while (fs < interval) {
                        fs += Time.deltaTime;
                        yield return null;
                    }

                    if (closer > 0)
                        if (equailCheck == 7) {
                            isPlay[--closer] = true;
                            equailCheck = 0;
                        }
                    yield return null;
                }
                break;
            case CARD_DIRECT.ROT_CORNER:
                // Each tick releases one rank from all four foundations in the same frame, kings
                // first.
                CardDirect._isRight = Random.Range(0, 2) == 0;
                for (int i = 12; i >= 0; i--) {
                    for (int j = 0; j < _resultCardList.Length; j++) {
                        _resultCardList[j][i].PlayDirection(direct, j);
                    }

                    yield return null;
                    fs = 0f;
                    interval = 0.05f;
                }

                break;
            case CARD_DIRECT.BUTTERFLY:
                // Only foundations 0 and 1 call PlayDirection, each paired with foundation 2 or 3,
                // so completion counts half the cards.
                _directWholeCompleteIndex = _wholeCardList.Count / 2;

                interval = 0.2f;
                for (int i = 12; i >= 0; i--) {
                    _resultCardList[0][i].PlayDirection(direct, _resultCardList[0][i]._cardSprObject.transform, _resultCardList[2][i]._cardSprObject.transform);
                    _resultCardList[1][i].PlayDirection(direct, _resultCardList[1][i]._cardSprObject.transform, _resultCardList[3][i]._cardSprObject.transform);
                    fs = 0f;

                    while (fs < interval) {
                        fs += Time.deltaTime;
                        yield return null;
                    }
                }
                break;
            case CARD_DIRECT.FIREWORKS:
                _ingameUiController.CheckCornerPos();
                _directWholeCompleteIndex = _wholeCardList.Count;

                interval = 1f;
                Vector3 pos = Vector3.zero;
                float fireworksSpinSpeed = 0f;
                bool isRight = true;
                float spinTime = 0f;
                float timer = 0f;
                // Foundation 3 starts at once and each foundation to its left waits 0.7 s more, up
                // to 2.1 s for foundation 0; the spin direction alternates per foundation.
                for (int i = _resultCardList.Length - 1; i >= 0; i--) {
                    timer = 0.7f * (_resultCardList.Length - i - 1);
                    pos = IngameUIController._cardPanelCenter;
                    fireworksSpinSpeed = 140f;
                    isRight = !isRight;
                    spinTime = 2f;
                    for (int j = 12; j >= 0; j--) {
                        _resultCardList[i][j].PlayDirection(direct, pos, j, fireworksSpinSpeed, isRight, spinTime, timer);
                    }
                }
                break;
            case CARD_DIRECT.TRAIN_ROT:
                bool isDirKind = true;

                _ingameUiController.CheckCornerPos();
                _directWholeCompleteIndex = _wholeCardList.Count;

                interval = 0.1f;
                Vector3 dirPos = Vector3.zero;
                float trainSpinSpeed = 0f;
                float randomStart = 0f;

                // Left queues foundations 3 down to 0 in one frame; Right runs 0 up to 3 with one
                // frame per card. The order number passed is the foundation's place in that
                // sequence.
                switch (_appManager.UserOption.card_pos) {
                    case CardPos.Left:
                        isDirKind = true;
                        for (int i = _resultCardList.Length - 1; i >= 0; i--) {
                            dirPos = IngameUIController._cardPanelCenter;
                            trainSpinSpeed = 600f;
                            spinTime = 1.2f;
                            randomStart = interval * 11f;
                            for (int j = 12; j >= 0; j--) {
                                _resultCardList[i][j].PlayDirection(direct, dirPos, trainSpinSpeed, isDirKind, spinTime, _resultCardList.Length - 1 - i, randomStart, interval, 12 - j);
                            }
                        }
                        break;
                    case CardPos.Right:
                        isDirKind = false;

                        for (int i = 0; i < _resultCardList.Length; i++) {
                            dirPos = IngameUIController._cardPanelCenter;
                            trainSpinSpeed = 600f;
                            spinTime = 1.2f;
                            randomStart = interval * 11f;
                            for (int j = 12; j >= 0; j--) {
                                _resultCardList[i][j].PlayDirection(direct, dirPos, trainSpinSpeed, isDirKind, spinTime, i, randomStart, interval, 12 - j);
                                yield return null;
                            }
                        }
                        break;
                }
                break;
            case CARD_DIRECT.SHOT:
                // Kings first, all four foundations per step, 0.15 s apart.
                interval = 0.15f;
                for (int j = 12; j >= 0; j--) {
                    for (int i = _resultCardList.Length - 1; i >= 0; i--) {
                        _resultCardList[i][j].PlayDirection(direct);
                    }

                    fs = 0f;

                    while (fs < interval) {
                        fs += Time.deltaTime;
                        yield return null;
                    }
                }
                break;
        }

        while (!_directComplete || !_directBgmComplete) {
            yield return null;
        }

        _cardDirectProc = null;
        _stageManager.SetGameStatus(GAME_STATUS.RESULT);
    }

    /// <summary>
    /// One card's effect has ended; the show is complete when the count reaches
    /// _directWholeCompleteIndex.
    /// </summary>
    public void CheckDirectComplete() {
        _directCompleteIndex++;
        if (_directCompleteIndex >= _directWholeCompleteIndex) {
            _directComplete = true;
        }
    }

    /// <summary>
    /// True when no column card is face down; in Three mode at most one stock/waste card may also
    /// remain. One mode ignores the stock.
    /// </summary>
    private bool AutoCompleteCheck() {
        bool isComplete = true;

        for (int i = 0; i < _lineCardList.Length; i++) {
            for (int j = 0; j < _lineCardList[i].Count; j++) {
                if (_lineCardList[i][j]._status == CARD_STATUS.BACK) {
                    isComplete = false;
                    return isComplete;
                }
            }
        }

        switch (_appManager.UserOption.game_mode) {
            case GameMode.One:
                break;
            case GameMode.Three:
                if (_appearCardList.Count > 1) {
                    isComplete = false;
                    return isComplete;
                }
                break;
        }

        return isComplete;
    }

    /// <summary>
    /// Keeps the per-column and per-foundation lists in step with a move. A card from TOP is only
    /// added to its target list, since the stock list is MoveCardList's job, and it raises the
    /// current pass counter. Cards from a column or foundation are removed from preline before
    /// being added to curline. Any move stops a running hint.
    /// </summary>
    public void MoveCheckCardList(CARD_POSITION prePos, CARD_POSITION currPos, int index, CARD_LINE preline, CARD_LINE curline) {
        switch (prePos) {
            case CARD_POSITION.TOP:
                for (int i = 0; i < _appearCardList.Count; i++) {
                    if (_appearCardList[i]._index == index) {
                        _moveCardIndex = i;
                        break;
                    }
                }

                if (_isMoveOneMoreCard.Count > 0) {
                    _isMoveOneMoreCard[_isMoveOneMoreCard.Count - 1]++;
                }

                _moveCardListCard = _appearCardList[_moveCardIndex];

                switch (currPos) {
                    case CARD_POSITION.BOTTOM:
                        _lineCardList[FastEnumConvert.ToInt32<CARD_LINE>(curline)].Add(_moveCardListCard);
                        break;
                    case CARD_POSITION.RESULT:
                        _resultCardList[FastEnumConvert.ToInt32<CARD_LINE>(curline)].Add(_moveCardListCard);
                        break;
                }
                break;
            case CARD_POSITION.BOTTOM:
                for (int i = 0; i < _cardBaseList.Count; i++) {
                    if (_cardBaseList[i]._index == index) {
                        _moveCardIndex = i;
                        break;
                    }
                }

                for (int i = 0; i < _lineCardList[FastEnumConvert.ToInt32<CARD_LINE>(preline)].Count; i++) {
                    _moveCardListCard = _cardBaseList[_moveCardIndex];

                    if (_lineCardList[FastEnumConvert.ToInt32<CARD_LINE>(preline)][i]._index == _moveCardListCard._index) {
                        _lineCardList[FastEnumConvert.ToInt32<CARD_LINE>(preline)].RemoveAt(i);
                        break;
                    }
                }

                switch (currPos) {
                    case CARD_POSITION.RESULT:
                        _resultCardList[FastEnumConvert.ToInt32<CARD_LINE>(curline)].Add(_moveCardListCard);
                        break;
                    case CARD_POSITION.BOTTOM:
                        _lineCardList[FastEnumConvert.ToInt32<CARD_LINE>(curline)].Add(_moveCardListCard);
                        break;
                }
                break;
            case CARD_POSITION.RESULT:
                for (int i = 0; i < _upCardBaseList.Count; i++) {
                    if (_upCardBaseList[i]._index == index) {
                        _moveCardIndex = i;
                        break;
                    }
                }

                for (int i = 0; i < _resultCardList[FastEnumConvert.ToInt32<CARD_LINE>(preline)].Count; i++) {
                    _moveCardListCard = _upCardBaseList[_moveCardIndex];

                    if (_resultCardList[FastEnumConvert.ToInt32<CARD_LINE>(preline)][i]._index == _moveCardListCard._index) {
                        _resultCardList[FastEnumConvert.ToInt32<CARD_LINE>(preline)].RemoveAt(i);
                        break;
                    }
                }

                switch (currPos) {
                    case CARD_POSITION.BOTTOM:
                        _lineCardList[FastEnumConvert.ToInt32<CARD_LINE>(curline)].Add(_moveCardListCard);
                        break;
                    case CARD_POSITION.RESULT:
                        _resultCardList[FastEnumConvert.ToInt32<CARD_LINE>(curline)].Add(_moveCardListCard);
                        break;
                }
                break;
        }

        SetHintPlay(false);
    }

    private void PurchaseHint(bool value) {
    }

    public void SetHintPlay(bool value) {
        _isHIntPlay = value;
    }

    /// <summary>
    /// Starts the hint animation and uses one hint item.
    /// </summary>
    private void Hint(CCard card, Vector3 endPos) {
        SetHintPlay(true);

        _soundManager.PlayEFT(SoundClip.ITEM_USE, 1f);

        _playHintProc = PlayHintProc(card, endPos);
        StartCoroutine(_playHintProc);

        _appManager.SetHintItem(-1);
        _appManager.UserDailyMission.UpdateDailyMission2(0, 0, 0, 0, 0, 0, 0, 1, 0);    // 일일조치
        _appManager.UserMission.UpdateCount(9, 1);           // 도전과제
        _appManager.UserInfoSave();

        UnitySingleton<BotUI>.Instance.SetHint();
    }

    private IEnumerator _playHintProc;

    /// <summary>
    /// Sends a suit-matched hint card from the card toward endPos and spawns a new one each time
    /// the previous one deactivates, until hint play is switched off; then removes the last hint
    /// card if still visible.
    /// </summary>
    private IEnumerator PlayHintProc(CCard card, Vector3 endPos) {
        Vector3 startPos = card._transform.position;
        POOL_NAME hintPool = POOL_NAME.HEARTHINT;

        while (_isHIntPlay) {
            switch (card._poolName) {
                case POOL_NAME.SPADE:
                    hintPool = POOL_NAME.SPADEHINT;
                    break;
                case POOL_NAME.DIAMOND:
                    hintPool = POOL_NAME.DIAMONDHINT;
                    break;
                case POOL_NAME.CLOVER:
                    hintPool = POOL_NAME.CLOVERHINT;
                    break;
                case POOL_NAME.HEART:
                    hintPool = POOL_NAME.HEARTHINT;
                    break;
            }

            _hintCard = _objectPool.GetObject(hintPool).InitHintCard(card, startPos, endPos, 500);

            while (_hintCard._gameobject.activeSelf && _isHIntPlay) {
                yield return null;
            }
        }

        if (_hintCard._gameobject.activeSelf) {
            _hintCard.ObjectOff();
        }

        _hintCard = null;
        _playHintProc = null;
    }

    /// <summary>
    /// Uses a shuffle item to redistribute hidden cards. Refused outside GAMEPLAY, after
    /// _gameClear, during processing, without items (offering the shop), during a hint, or with an
    /// empty stock, which shows the no-shuffle toast.
    /// </summary>
    public void ClickShuffle() {
        if (_tutorialManager._isTutorialOn) {
            return;
        }

        switch ((GAME_STATUS)_stageManager.CurrentState) {
            case GAME_STATUS.GAMEPLAY:
                break;
            default:
                _soundManager.PlayEFT(SoundClip.NO_HINT, 1f);
                return;
        }

        if (_gameClear) {
            _soundManager.PlayEFT(SoundClip.NO_HINT, 1f);
            return;
        }

        if (_isCardProcessing) {
            _soundManager.PlayEFT(SoundClip.NO_HINT, 1f);
            return;
        }

        if (_appManager.UserItem.shuffle <= 0) {
            UIPopupBase popupBase = UIPopupBase.Push(UIPopupPrefab.OkCancel);
            popupBase.popupTween = UIPopupTween.Tween;
            popupBase.PopupTitle = _dataManager.GetGameText("notice");
            popupBase.PopupText = _dataManager.GetGameText("noshuffleitem");
            popupBase.onPopupMessage = (popup) => {
                UIPopupBase.Pop(popup);
                switch (popup.popupParam.msg) {
                    case UIPopupMsg.Ok:
                        UIPopupShop shopPopup = UIPopupBase.Push("ui_popup_shop", true) as UIPopupShop;
                        shopPopup.SetShopKind(SHOP_KIND.ITEM, true);
                        shopPopup.FocusItemScroll(ITEM_SCROLL_FOCUS.ITEM);
                        shopPopup.onPopupMessage = (shopPopupBase) => {
                            UIPopupBase.Pop(shopPopupBase);
                        };
                        break;
                }
            };
            return;
        }

        if (_isHIntPlay) {
            return;
        }

        if (_appearCardList.Count <= 0) {
            _soundManager.PlayEFT(SoundClip.NO_HINT, 1f);
            ShowNoMoreHint(false);
            return;
        }

        _soundManager.PlayEFT(SoundClip.ITEM_USE, 1f);
        _appManager.SetShuffleItem(-1);
        _appManager.UserMission.UpdateCount(8, 1);           // 도전과제
        _appManager.UserDailyMission.UpdateDailyMission2(0, 0, 0, 0, 0, 0, 1, 0, 0);    // 일일조치
        _appManager.UserInfoSave();

        UnitySingleton<BotUI>.Instance.SetShuffle();
        StartCoroutine("CardShuffleProc");
    }

    /// <summary>
    /// The dictionary is keyed by _index, so a card is kept once however many rules match it.
    /// </summary>
    private void SaveShuffleList(CCard card) {
        if (!shuffleDescDic.ContainsKey(card._index)) {
            shuffleDescDic.Add(card._index, card);
        }
    }

    private List<CCard> shuffleDescList = new List<CCard>();
    private Dictionary<int, CCard> shuffleDescDic = new Dictionary<int, CCard>();

    /// <summary>
    /// Waste cards are first returned to the stock without an undo entry. The identities of all
    /// stock cards and all face-down column cards are then dealt back over those same cards in
    /// random order, and a buried ace trades with the first stock card. The candidate list is built
    /// next, the moved cards animate, and the undo history is dropped.
    /// </summary>
    private IEnumerator CardShuffleProc() {
        _clickShuffleCount++;
        SetCanCardClick(false);
        SetCardProcessing(true);

        if (_appearCardList.Count > 0) {
            if (_currentAppearIndex != 0) {
                SetHintPlay(false);
                _currentAppearIndex = 0;
                _appear1Card = null;
                _appear2Card = null;
                _appear3Card.Clear();
                for (int i = 0; i < _appearCardList.Count; i++) {
                    _appearCardList[i].ResetCardAppear((i + 1) * 4, false, i == _appearCardList.Count - 1);
                }

                // Starts a new pass counter, since the waste was reset.
                _isMoveOneMoreCard.Add(0);

                while (_isCardProcessing) {
                    yield return null;
                }

                SetCardProcessing(true);
            }
        }


        for (int i = 0; i < _appearCardList.Count; i++) {
            _appearCardList[i].OnAppearCardShuffleDepth();
        }

        int appearCardCount = _appearCardList.Count;
        int botBackCardCount = 0;

        _shuffleBottomCardIndexList.Clear();

        // Snapshot order: stock cards first, then face-down column cards, never a column's last
        // card. Their total n is the size of the permutation.
        for (int i = 0; i < appearCardCount; i++) {
            _shuffleBottomCardIndexList.Add(new SHUFFLE_BOTTOM_CARD_INDEX(_appearCardList[i]));
        }

        _bottomLineCardList.Clear();

        for (int i = 0; i < _lineCardList.Length; i++) {
            if (_lineCardList[i].Count == 0) {
                _bottomLineCardList.Add(null);
            }
            else {
                _bottomLineCardList.Add(_lineCardList[i][_lineCardList[i].Count - 1]);

                for (int j = 0; j < _lineCardList[i].Count - 1; j++) {
                    if (_lineCardList[i][j]._status.Equals(CARD_STATUS.BACK)) {
                        _shuffleBottomCardIndexList.Add(new SHUFFLE_BOTTOM_CARD_INDEX(_lineCardList[i][j]));
                        botBackCardCount++;
                    }
                }
            }
        }

        int indexer = 0;

        _shuffleRandomList.Clear();
        _shuffleList.Clear();
        for (int i = 0; i < appearCardCount + botBackCardCount; i++) {
            _shuffleRandomList.Add(i);
        }

        // Random permutation of 0..n-1: with n = 3 one outcome is 2, 0, 1, so the first stock card
        // takes snapshot 2.
        for (int i = 0; i < appearCardCount + botBackCardCount; i++) {
            indexer = Random.Range(0, _shuffleRandomList.Count);
            _shuffleList.Add(_shuffleRandomList[indexer]);
            _shuffleRandomList.RemoveAt(indexer);
        }

        indexer = 0;
        for (int i = 0; i < appearCardCount; i++) {
            _appearCardList[i].SetShuffleInfo(_shuffleBottomCardIndexList[_shuffleList[indexer++]]);

            // Remembers which identity the last stock card received.
            if (i == appearCardCount - 1) {
                if (_preShuffleFirstCard == null) {
                    _preShuffleFirstCard = new PreShuffleInfo();
                }

                _preShuffleFirstCard._cardNum = _shuffleBottomCardIndexList[_shuffleList[indexer - 1]]._cardNum;
                _preShuffleFirstCard._poolName = _shuffleBottomCardIndexList[_shuffleList[indexer - 1]]._poolName;
            }
        }

        for (int i = 0; i < _lineCardList.Length; i++) {
            if (_lineCardList[i].Count.Equals(0)) {
                continue;
            }

            for (int j = 0; j < _lineCardList[i].Count - 1; j++) {
                if (_lineCardList[i][j]._status.Equals(CARD_STATUS.BACK)) {
                    _lineCardList[i][j].SetShuffleInfo(_shuffleBottomCardIndexList[_shuffleList[indexer++]]);
                }
            }
        }

        SHUFFLE_BOTTOM_CARD_INDEX[] _shuffleDescInfo = new SHUFFLE_BOTTOM_CARD_INDEX[2];
        bool isAUp = false;

        // With more than one stock card, the first face-down column card that is now an ace trades
        // its identity with stock card 0.
        if (appearCardCount > 1) {
            for (int i = 0; i < _lineCardList.Length; i++) {

                if (_lineCardList[i].Count.Equals(0)) {
                    continue;
                }

                for (int j = 0; j < _lineCardList[i].Count - 1; j++) {
                    if (_lineCardList[i][j]._status == CARD_STATUS.BACK) {
                        if (_lineCardList[i][j]._cardNum.Equals(1)) {
                            _shuffleDescInfo[0] = new SHUFFLE_BOTTOM_CARD_INDEX(_lineCardList[i][j]);
                            _shuffleDescInfo[1] = new SHUFFLE_BOTTOM_CARD_INDEX(_appearCardList[0]);

                            _lineCardList[i][j].SetShuffleInfo(_shuffleDescInfo[1]);
                            _appearCardList[0].SetShuffleInfo(_shuffleDescInfo[0]);
                            isAUp = true;
                            break;
                        }
                    }
                }
                if (isAUp) {
                    break;
                }
            }
        }

        _upLineCardList.Clear();

        for (int i = 0; i < _resultCardList.Length; i++) {
            if (_resultCardList[i].Count.Equals(0)) {
                _upLineCardList.Add(null);
            }
            else {
                _upLineCardList.Add(_resultCardList[i][_resultCardList[i].Count - 1]);
            }
        }

        _shuffleBottomCardIndexList.Clear();

        shuffleDescList.Clear();
        shuffleDescDic.Clear();

        // Collects cards that could be placed right after the shuffle: stock cards and face-down
        // column cards one rank below a column tail or foundation top in the opposite color. Stock
        // positions are filtered by mode: One mode skips the last position and needs more than one
        // card; Three mode skips position 0 for up to three cards and position Count - 3
        // otherwise.
        for (int i = 0; i < _bottomLineCardList.Count; i++) {
            _shuffleSrc = _bottomLineCardList[i];

            if (null == _shuffleSrc) {
                continue;
            }

            for (int j = 0; j < appearCardCount; j++) {
                _shuffleDesc = _appearCardList[j];
                if (CheckValidCardPattern(_shuffleSrc._poolName, _shuffleDesc._poolName)) {
                    if (_shuffleDesc._cardNum == _shuffleSrc._cardNum - 1) {
                        switch (_appManager.UserOption.game_mode) {
                            case GameMode.One:
                                if (appearCardCount > 1 && j != appearCardCount - 1) {
                                    SaveShuffleList(_shuffleDesc);
                                }
                                break;
                            case GameMode.Three:
                                if (appearCardCount <= 3) {
                                    if (j != 0) {
                                        SaveShuffleList(_shuffleDesc);
                                    }
                                }
                                else {
                                    if (j != appearCardCount - 3) {
                                        SaveShuffleList(_shuffleDesc);
                                    }
                                }
                                break;
                        }
                    }
                }
                else {
                    continue;
                }
            }
        }

        for (int i = 0; i < _bottomLineCardList.Count; i++) {
            _shuffleSrc = _bottomLineCardList[i];

            if (null == _shuffleSrc) {
                continue;
            }

            for (int j = 0; j < _lineCardList.Length; j++) {
                if (_lineCardList[j].Count == 0) {
                    continue;
                }

                for (int k = 0; k < _lineCardList[j].Count - 1; k++) {
                    _shuffleDesc = _lineCardList[j][k];

                    if (_shuffleDesc._status == CARD_STATUS.BACK) {
                        if (CheckValidCardPattern(_shuffleSrc._poolName, _shuffleDesc._poolName)) {
                            if (_shuffleDesc._cardNum == _shuffleSrc._cardNum - 1) {
                                SaveShuffleList(_shuffleDesc);
                            }
                        }
                        else {
                            continue;
                        }
                    }
                }
            }
        }

        for (int i = 0; i < _upLineCardList.Count; i++) {
            _shuffleSrc = _upLineCardList[i];

            if (null == _shuffleSrc) {
                continue;
            }

            for (int j = 0; j < appearCardCount; j++) {
                _shuffleDesc = _appearCardList[j];
                if (CheckValidCardPattern(_shuffleSrc._poolName, _shuffleDesc._poolName)) {
                    if (_shuffleDesc._cardNum == _shuffleSrc._cardNum - 1) {
                        switch (_appManager.UserOption.game_mode) {
                            case GameMode.One:
                                if (appearCardCount > 1 && j != appearCardCount - 1) {
                                    SaveShuffleList(_shuffleDesc);
                                }
                                break;
                            case GameMode.Three:
                                if (appearCardCount <= 3) {
                                    if (j != 0) {
                                        SaveShuffleList(_shuffleDesc);
                                    }
                                }
                                else {
                                    if (j != appearCardCount - 3) {
                                        SaveShuffleList(_shuffleDesc);
                                    }
                                }
                                break;
                        }
                    }
                }
                else {
                    continue;
                }
            }
        }

        for (int i = 0; i < _upLineCardList.Count; i++) {
            _shuffleSrc = _upLineCardList[i];

            if (null == _shuffleSrc) {
                continue;
            }

            for (int j = 0; j < _lineCardList.Length; j++) {
                if (_lineCardList[j].Count == 0) {
                    continue;
                }

                for (int k = 0; k < _lineCardList[j].Count - 1; k++) {
                    _shuffleDesc = _lineCardList[j][k];

                    if (_shuffleDesc._status == CARD_STATUS.BACK) {
                        if (CheckValidCardPattern(_shuffleSrc._poolName, _shuffleDesc._poolName)) {
                            if (_shuffleDesc._cardNum == _shuffleSrc._cardNum - 1) {
                                SaveShuffleList(_shuffleDesc);
                            }
                        }
                        else {
                            continue;
                        }
                    }
                }
            }
        }

        // With an empty column, the first king in the stock (same position filter) and every
        // face-down king in the columns also count.
        bool isEmptySpaceCheck = false;
        for (int i = 0; i < _bottomLineCardList.Count; i++) {
            _shuffleSrc = _bottomLineCardList[i];

            if (null == _shuffleSrc) {
                isEmptySpaceCheck = true;
                break;
            }
        }

        if (isEmptySpaceCheck) {
            for (int i = 0; i < appearCardCount; i++) {
                _shuffleSrc = _appearCardList[i];
                if (_shuffleSrc._cardNum == _oneKindCardCount) {
                    switch (_appManager.UserOption.game_mode) {
                        case GameMode.One:
                            if (appearCardCount > 1 && i != appearCardCount - 1) {
                                SaveShuffleList(_shuffleSrc);
                            }
                            break;
                        case GameMode.Three:
                            if (appearCardCount <= 3) {
                                if (i != 0) {
                                    SaveShuffleList(_shuffleSrc);
                                }
                            }
                            else {
                                if (i != appearCardCount - 3) {
                                    SaveShuffleList(_shuffleSrc);
                                }
                            }
                            break;
                    }
                    break;
                }
            }
        }

        if (isEmptySpaceCheck) {
            for (int i = 0; i < _lineCardList.Length; i++) {
                for (int j = 0; j < _lineCardList[i].Count; j++) {
                    _shuffleSrc = _lineCardList[i][j];
                    if (_shuffleSrc._status == CARD_STATUS.BACK && _shuffleSrc._cardNum == _oneKindCardCount) {
                        SaveShuffleList(_shuffleSrc);
                    }
                }
            }
        }

        // The deduplicated cards become shuffleDescList.
        System.Collections.IEnumerator it = shuffleDescDic.Values.GetEnumerator();
        while (it.MoveNext()) {
            shuffleDescList.Add((CCard)it.Current);
        }
        shuffleDescDic.Clear();

        float fs = 0f;
        // Face-down column cards animate one every 0.1 s; when there are none, the stock cards
        // animate instead.
        bool isNoLineBackCard = true;
        for (int i = 0; i < _lineCardList.Length; i++) {
            for (int j = 0; j < _lineCardList[i].Count; j++) {
                if (_lineCardList[i][j]._status == CARD_STATUS.BACK) {
                    isNoLineBackCard = false;
                    _lineCardList[i][j].ShuffleMove(false);

                    fs = 0f;
                    while (fs < 0.1f) {
                        fs += Time.deltaTime;
                        yield return null;
                    }
                }
            }
        }

        if (isNoLineBackCard) {
            for (int i = 0; i < appearCardCount; i++) {
                _appearCardList[i].ShuffleMove(isNoLineBackCard);

                fs = 0f;
                while (fs < 0.1f) {
                    fs += Time.deltaTime;
                    yield return null;
                }
            }
        }

        // Moves recorded before the shuffle refer to identities that have changed, so the history
        // is cleared.
        _moveInfoStack.Clear();

        fs = 0f;
        while (fs < 1f) {
            fs += Time.deltaTime;
            yield return null;
        }

        for (int i = 0; i < _appearCardList.Count; i++) {
            _appearCardList[i].OffAppearCardShuffleDepth();
        }

        SetCanCardClick(true);
        SetCardProcessing(false);

        _shuffleSrc = null;
        _shuffleDesc = null;
    }

    /// <summary>
    /// Finds the first available move in a fixed order and shows it: a column-tail ace, then the
    /// waste ace, to an empty foundation; a column tail, then the waste card, onto its foundation;
    /// a face-up column card onto another column; then the waste card to a column. With no move it
    /// plays the no-hint sound and toast, and no item is used.
    /// </summary>
    public void ClickHint() {
        if (_tutorialManager._isTutorialOn) {
            return;
        }

        switch ((GAME_STATUS)_stageManager.CurrentState) {
            case GAME_STATUS.GAMEPLAY:
                break;
            default:
                return;
        }

        if (_gameClear) {
            _soundManager.PlayEFT(SoundClip.NO_HINT, 1f);
            return;
        }

        if (_canUndoCount > 0) {
            return;
        }

        if (_isCardProcessing) {
            return;
        }

        if (_isHIntPlay) {
            return;
        }

        if (_appManager.UserItem.hint <= 0) {
            UIPopupBase popupBase = UIPopupBase.Push(UIPopupPrefab.OkCancel);
            popupBase.popupTween = UIPopupTween.Tween;
            popupBase.PopupTitle = _dataManager.GetGameText("notice");
            popupBase.PopupText = _dataManager.GetGameText("nohintitem");
            popupBase.onPopupMessage = (popup) => {
                UIPopupBase.Pop(popup);
                switch (popup.popupParam.msg) {
                    case UIPopupMsg.Ok:
                        UIPopupShop shopPopup = UIPopupBase.Push("ui_popup_shop", true) as UIPopupShop;
                        shopPopup.SetShopKind(SHOP_KIND.ITEM, true);
                        shopPopup.FocusItemScroll(ITEM_SCROLL_FOCUS.ITEM);
                        shopPopup.onPopupMessage = (shopPopupBase) => {
                            UIPopupBase.Pop(shopPopupBase);
                        };
                        break;
                }
            };
            return;
        }

        int indexer = 0;
        int indexer2 = 0;

        for (int i = 0; i < _lineCardList.Length; i++) {
            indexer = _lineCardList[i].Count;

            if (indexer == 0) {
                continue;
            }

            _tempHintBase = _lineCardList[i][indexer - 1];

            if (_tempHintBase._cardNum == 1) {
                for (int j = 0; j < _resultCardList.Length; j++) {
                    if (_resultCardList[j].Count == 0) {
                        Hint(_tempHintBase, _upBase[j]._transform.position);
                        _tempHintBase = null;
                        return;
                    }
                }
            }
        }

        // 어펄에서 A일 경우
        if (null != _appear1Card && _appear1Card._cardNum == 1) {
            for (int j = 0; j < _resultCardList.Length; j++) {
                if (_resultCardList[j].Count == 0) {
                    Hint(_appear1Card, _upBase[j]._transform.position);
                    return;
                }
            }
        }

        for (int i = 0; i < _lineCardList.Length; i++) {
            indexer = _lineCardList[i].Count;

            if (indexer == 0) {
                continue;
            }

            _tempHintBase = _lineCardList[i][indexer - 1];

            for (int j = 0; j < _resultCardList.Length; j++) {
                indexer2 = _resultCardList[j].Count;

                if (indexer2 == 0) {
                    continue;
                }

                _tempHintCheck = _resultCardList[j][indexer2 - 1];

                if (_tempHintBase._poolName == _tempHintCheck._poolName && _tempHintCheck._cardNum == _tempHintBase._cardNum - 1) {
                    Hint(_tempHintBase, _tempHintCheck._transform.position);
                    _tempHintBase = null;
                    _tempHintCheck = null;
                    return;
                }
            }
        }

        _tempHintBase = null;
        _tempHintCheck = null;

        if (null != _appear1Card) {
            for (int j = 0; j < _resultCardList.Length; j++) {
                indexer2 = _resultCardList[j].Count;

                if (indexer2 == 0) {
                    continue;
                }

                _tempHintCheck = _resultCardList[j][indexer2 - 1];

                if (_appear1Card._poolName == _tempHintCheck._poolName && _tempHintCheck._cardNum == _appear1Card._cardNum - 1) {
                    Hint(_appear1Card, _tempHintCheck._transform.position);
                    _tempHintCheck = null;
                    return;
                }
            }
        }

        // Walks each column's face-up run from the tail upward. A king that has a parent goes to
        // the first other empty column. Any card goes onto another column's tail one rank higher
        // in the opposite color, unless its own face-up parent already has that rank, which would
        // only swap between equal spots.
        for (int i = 0; i < _lineCardList.Length; i++) {
            indexer = _lineCardList[i].Count;

            if (indexer == 0) {
                continue;
            }

            for (int j = indexer - 1; j >= 0; j--) {
                _tempHintBase = _lineCardList[i][j];

                if (_tempHintBase._status == CARD_STATUS.BACK) {
                    break;
                }

                if (_tempHintBase._cardNum == _oneKindCardCount) {
                    if (null == _tempHintBase._parentCard)
                        continue;

                    for (int k = 0; k < _lineCardList.Length; k++) {
                        if (i == k)
                            continue;

                        if (_lineCardList[k].Count == 0) {
                            Hint(_tempHintBase, _botBase[k]._transform.position);
                            _tempHintBase = null;
                            return;
                        }
                    }
                }

                for (int k = 0; k < _lineCardList.Length; k++) {
                    if (i == k)
                        continue;

                    indexer2 = _lineCardList[k].Count;

                    if (indexer2 == 0) {
                        continue;
                    }

                    _tempHintCheck = _lineCardList[k][indexer2 - 1];

                    if (_tempHintCheck._cardNum != _tempHintBase._cardNum + 1) {
                        continue;
                    }

                    if (CheckValidCardPattern(_tempHintBase._poolName, _tempHintCheck._poolName)) {
                        if (null != _tempHintBase._parentCard && _tempHintBase._parentCard._isActiveCard) {
                            if (_tempHintBase._parentCard._cardNum == _tempHintCheck._cardNum) {
                                continue;
                            }
                        }

                        Hint(_tempHintBase, _tempHintCheck._transform.position);
                        _tempHintBase = null;
                        _tempHintCheck = null;
                        return;
                    }
                    else {
                        continue;
                    }
                }
            }
        }

        _tempHintBase = null;
        _tempHintCheck = null;

        // Waste card: a king goes to the first empty column; other cards go onto a column tail one
        // rank higher in the opposite color.
        if (null != _appear1Card) {
            for (int i = 0; i < _lineCardList.Length; i++) {
                if (_appear1Card._cardNum == _oneKindCardCount) {
                    for (int j = 0; j < _lineCardList.Length; j++) {
                        if (i == j)
                            continue;

                        if (_lineCardList[j].Count == 0) {
                            Hint(_appear1Card, _botBase[j]._transform.position);
                            return;
                        }
                    }
                }

                indexer = _lineCardList[i].Count;
                if (indexer == 0) {
                    continue;
                }

                _tempHintCheck = _lineCardList[i][indexer - 1];

                if (_tempHintCheck._cardNum != _appear1Card._cardNum + 1) {
                    continue;
                }

                if (CheckValidCardPattern(_appear1Card._poolName, _tempHintCheck._poolName)) {
                    Hint(_appear1Card, _tempHintCheck._transform.position);
                    _tempHintCheck = null;
                    return;
                }
                else {
                    continue;
                }
            }
        }

        _tempHintBase = null;
        _tempHintCheck = null;

        _soundManager.PlayEFT(SoundClip.NO_HINT, 1f);
        ShowNoMoreHint(true);
    }

    /// <summary>
    /// Makes one automatic move or none: a column-tail ace, then any stock ace (flipped if face
    /// down), to the first empty foundation; then a column tail onto its suit's foundation; then
    /// any stock card one above a foundation top of its suit. Moved cards are raised to depth 200.
    /// </summary>
    private void AutoCompleteProc() {
        int indexer = 0;
        int indexer2 = 0;

        for (int i = 0; i < _lineCardList.Length; i++) {
            indexer = _lineCardList[i].Count;

            if (indexer == 0) {
                continue;
            }

            _tempAutoCompleteBase = _lineCardList[i][indexer - 1];

            if (_tempAutoCompleteBase._cardNum == 1) {
                for (int j = 0; j < _resultCardList.Length; j++) {
                    if (_resultCardList[j].Count == 0) {
                        _tempAutoCompleteBase.SetDepth(200, true);
                        _tempAutoCompleteBase.MoveToResult(_upBase[j], true);
                        _tempAutoCompleteBase = null;
                        return;
                    }
                }
            }
        }

        for (int i = 0; i < _appearCardList.Count; i++) {
            if (_appearCardList[i]._cardNum == 1) {
                for (int j = 0; j < _resultCardList.Length; j++) {
                    if (_resultCardList[j].Count == 0) {
                        if (_appearCardList[i]._status == CARD_STATUS.BACK) {
                            _appearCardList[i].AutoCompleteRotateForward();
                        }

                        _appearCardList[i].SetDepth(200, true);
                        _appearCardList[i].MoveToResult(_upBase[j], true);
                        return;
                    }
                }
            }
        }

        for (int i = 0; i < _lineCardList.Length; i++) {
            indexer = _lineCardList[i].Count;

            if (indexer == 0) {
                continue;
            }

            _tempAutoCompleteBase = _lineCardList[i][indexer - 1];

            for (int j = 0; j < _resultCardList.Length; j++) {
                indexer2 = _resultCardList[j].Count;

                if (indexer2 == 0) {
                    continue;
                }

                _tempAutoCompleteCheck = _resultCardList[j][indexer2 - 1];

                if (_tempAutoCompleteBase._poolName == _tempAutoCompleteCheck._poolName && _tempAutoCompleteCheck._cardNum == _tempAutoCompleteBase._cardNum - 1) {
                    _tempAutoCompleteBase.SetDepth(200, true);
                    _tempAutoCompleteBase.MoveToCard(_tempAutoCompleteCheck, true);
                    _tempAutoCompleteBase = null;
                    _tempAutoCompleteCheck = null;
                    return;
                }
            }
        }

        _tempAutoCompleteBase = null;
        _tempAutoCompleteCheck = null;

        for (int i = 0; i < _resultCardList.Length; i++) {
            indexer = _resultCardList[i].Count;

            if (indexer == 0) {
                continue;
            }

            _tempAutoCompleteCheck = _resultCardList[i][indexer - 1];

            for (int j = 0; j < _appearCardList.Count; j++) {
                if (_appearCardList[j]._poolName == _tempAutoCompleteCheck._poolName && _tempAutoCompleteCheck._cardNum == _appearCardList[j]._cardNum - 1) {
                    if (_appearCardList[j]._status == CARD_STATUS.BACK) {
                        _appearCardList[j].AutoCompleteRotateForward();
                    }

                    _appearCardList[j].SetDepth(200, true);
                    _appearCardList[j].MoveToCard(_tempAutoCompleteCheck, true);
                    _tempAutoCompleteCheck = null;
                    return;
                }
            }
        }

        _tempAutoCompleteCheck = null;
    }

    /// <summary>
    /// Tap-to-move for a face-up card: an ace to the first empty foundation, a card without
    /// children onto its suit's foundation, then a king to an empty column or any card onto an
    /// opposite-color tail one rank higher, skipping its own column. Foundation cards never move.
    /// Returns true when a move started.
    /// </summary>
    public bool CheckAutoMove(CCard card) {
        if (!_canAutoCheckClick) {
            return false;
        }

        // Closed here; AutoCheckComplte opens it again.
        _canAutoCheckClick = false;

        if (card._status == CARD_STATUS.BACK) {
            _soundManager.PlayEFT(SoundClip.CARD_LOCK, 1f);
            return false;
        }

        int indexer = 0;

        switch (card._position) {
            case CARD_POSITION.BOTTOM:
            case CARD_POSITION.TOP:
                if (card._cardNum == 1) {
                    for (int i = 0; i < _resultCardList.Length; i++) {
                        if (_resultCardList[i].Count == 0) {
                            card.MoveToResult(_upBase[i]);
                            return true;
                        }
                    }
                }

                if (null == card._childCard) {
                    for (int i = 0; i < _resultCardList.Length; i++) {
                        indexer = _resultCardList[i].Count;

                        if (indexer == 0) {
                            continue;
                        }

                        _tempCheckCard = _resultCardList[i][indexer - 1];

                        if (_tempCheckCard._poolName == card._poolName && _tempCheckCard._cardNum == card._cardNum - 1) {
                            card.MoveToCard(_tempCheckCard);
                            _tempCheckCard = null;
                            return true;
                        }
                    }
                }

                for (int i = 0; i < _lineCardList.Length; i++) {
                    if (card._position == CARD_POSITION.BOTTOM && i == FastEnumConvert.ToInt32<CARD_LINE>(card._cardLine)) {
                        continue;
                    }

                    indexer = _lineCardList[i].Count;

                    if (card._cardNum == _oneKindCardCount) {
                        if (indexer == 0) {
                            card.MoveToBottom(_botBase[i]);
                            return true;
                        }
                    }
                    else {
                        if (indexer > 0) {
                            _tempCheckCard = _lineCardList[i][indexer - 1];

                            if (CheckValidCardPattern(card._poolName, _tempCheckCard._poolName)) {
                                if (_tempCheckCard._cardNum != card._cardNum + 1) {
                                    continue;
                                }

                                card.MoveToCard(_tempCheckCard);
                                _tempCheckCard = null;
                                return true;
                            }
                            else {
                                continue;
                            }
                        }
                        else {
                            continue;
                        }
                    }
                }

                _tempCheckCard = null;
                break;
            case CARD_POSITION.RESULT:
                break;
        }

        return false;
    }

    /// <summary>
    /// True only for opposite colors, SPADE or CLOVER against DIAMOND or HEART; same colors and any
    /// other pool name give false.
    /// </summary>
    public bool CheckValidCardPattern(POOL_NAME src, POOL_NAME desc) {
        switch (src) {
            case POOL_NAME.SPADE:
            case POOL_NAME.CLOVER:
                switch (desc) {
                    case POOL_NAME.SPADE:
                    case POOL_NAME.CLOVER:
                        return false;
                    case POOL_NAME.DIAMOND:
                    case POOL_NAME.HEART:
                        return true;
                }
                break;
            case POOL_NAME.DIAMOND:
            case POOL_NAME.HEART:
                switch (desc) {
                    case POOL_NAME.SPADE:
                    case POOL_NAME.CLOVER:
                        return true;
                    case POOL_NAME.DIAMOND:
                    case POOL_NAME.HEART:
                        return false;
                }
                break;
        }

        return false;
    }

    public void SetCanAppearCard(bool value) {
        _canAppearCard = value;
    }

    /// <summary>
    /// Lowers the pending undo count; at zero, undo and hints are allowed again.
    /// </summary>
    public void UndoCompleteThree() {
        _canUndoCount--;
    }

    public void AutoCheckComplte() {
        _canAutoCheckClick = true;
    }

    /// <summary>
    /// Applies the left or right layout, then snaps face-down stock cards, the waste slots and
    /// foundation cards to their new spots so none stays at the old layout.
    /// </summary>
    public void SwitchCardPos() {
        switch (_appManager.UserOption.card_pos) {
            case CardPos.Left:
                _backCardPos.localPosition = _leftPos[0];

                _upCardBasePoses[0].localPosition = _leftPos[1];
                _upCardBasePoses[1].localPosition = _leftPos[2];
                _upCardBasePoses[2].localPosition = _leftPos[3];
                _upCardBasePoses[3].localPosition = _leftPos[4];

                _appearCardPos.localPosition = _leftPos[5];

                _appearCardPoses[0].localPosition = _leftPos[6];
                _appearCardPoses[1].localPosition = _leftPos[7];
                _appearCardPoses[2].localPosition = _leftPos[8];
                break;
            case CardPos.Right:
                _backCardPos.localPosition = _rightPos[0];

                _upCardBasePoses[0].localPosition = _rightPos[1];
                _upCardBasePoses[1].localPosition = _rightPos[2];
                _upCardBasePoses[2].localPosition = _rightPos[3];
                _upCardBasePoses[3].localPosition = _rightPos[4];

                _appearCardPos.localPosition = _rightPos[5];

                _appearCardPoses[0].localPosition = _rightPos[6];
                _appearCardPoses[1].localPosition = _rightPos[7];
                _appearCardPoses[2].localPosition = _rightPos[8];
                break;
        }

        for (int i = 0; i < _appearCardList.Count; i++) {
            if (_appearCardList[i]._status == CARD_STATUS.BACK) {
                _appearCardList[i]._transform.position = _backCardPos.position;
            }
        }

        if (null != _appear1Card) {
            _appear1Card._transform.position = _appearCardPoses[0].position;
        }

        if (null != _appear2Card) {
            _appear2Card._transform.position = _appearCardPoses[1].position;
        }

        CCard[] cards = _appear3Card.ToArray();
        for (int i = 0; i < cards.Length; i++) {
            cards[i]._transform.position = _appearCardPoses[2].position;
        }

        for (int i = 0; i < _resultCardList.Length; i++) {
            for (int j = 0; j < _resultCardList[i].Count; j++) {
                _resultCardList[i][j]._transform.position = _upCardBasePoses[i].position;
            }
        }
    }

    private bool _tutorialComboCard;

    /// <summary>
    /// Picks the next combo card. On the first call of a tutorial game it returns the face-up
    /// clover ace at a column tail with a scripted animation, without adding it to _comboCardList.
    /// Otherwise it takes the active, non-combo column tails, sorts them with CompareCardNum, marks
    /// the first and tracks it. Returns null when there is no candidate.
    /// </summary>
    public CCard GetComboCompleteCard() {
        if (_appManager.UserPlay.tutorialIndex == 0 && _tutorialComboCard) {
            _tutorialComboCard = false;

            CCard tempCard = null;
            for (int i = 0; i < _lineCardList.Length; i++) {
                if (_lineCardList[i].Count > 0) {
                    tempCard = _lineCardList[i][_lineCardList[i].Count - 1];
                    if (!tempCard._isComboCard && tempCard._isActiveCard && tempCard._poolName == POOL_NAME.CLOVER && tempCard._cardNum == 1) {
                        tempCard.SetIsComboCard(true);

                        Animation tutorialAni = tempCard._gameobject.AddComponent<Animation>();
                        tutorialAni.clip = _tutorialComboAni;
                        tutorialAni.AddClip(_tutorialComboAni, "comboAni");
                        tutorialAni.Play("comboAni");
                        
                        return tempCard;
                    }
                }
            }

            return null;
        }

        List<CCard> tempList = new List<CCard>();
        CCard card = null;
        for (int i = 0; i < _lineCardList.Length; i++) {
            if (_lineCardList[i].Count > 0) {
                card = _lineCardList[i][_lineCardList[i].Count - 1];
                if (!card._isComboCard && card._isActiveCard) {
                    tempList.Add(card);
                }
            }
            else {
                continue;
            }
        }

        card = null;
        if (tempList.Count > 0) {
            tempList.Sort(new CompareCardNum());
            int indexer = 0;
            int max = tempList.Count;
            CCard tempCard = tempList[indexer];
            while (tempCard._isComboCard) {
                indexer++;
                if (indexer < max) {
                    tempCard = tempList[indexer];
                }
                else {
                    break;
                }
            }

            if (!tempCard._isComboCard) {
                tempCard.SetIsComboCard(true);
                _comboCardList.Add(tempCard);
                return tempCard;
            }
            else {
                return null;
            }
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Unmarks every tracked combo card, empties the list and sets the release flag.
    /// </summary>
    public void ReleaseAllComboCard() {
        if (_comboCardList.Count > 0) {
            for (int i = _comboCardList.Count - 1; i >= 0; i--) {
                if (null != _comboCardList[i])
                    _comboCardList[i].SetIsComboCard(false);
            }

            _comboCardList.Clear();
        }

        _isReleaseAllCombo = true;
    }

    /// <summary>
    /// Drops one combo card by _index; with none left the tick-tock sound stops.
    /// </summary>
    public void ReleaseComboEndCard(int index) {
        for (int i = 0; i < _comboCardList.Count; i++) {
            if (_comboCardList[i]._index.Equals(index)) {
                _comboCardList.RemoveAt(i);
                break;
            }
        }

        if (ComboCardCount <= 0) {
            _soundManager.TickTockStop();
        }
    }

    /// <summary>
    /// Jumps straight to the result screen.
    /// </summary>
    public void CheatComplete() {
        SetIsIngame(false);
        _stageManager.SetGameStatus(GAME_STATUS.RESULT);
    }

    public void UpDownTransform(bool isUp) {
        StartCoroutine(UpDownProc(isUp));
    }

    /// <summary>
    /// Plays the root animation and waits for it; going up then switches the tap-to-play control
    /// on.
    /// </summary>
    private IEnumerator UpDownProc(bool isUp) {
        if (isUp) {
            _resultAni.Play(_aniName[1]);
        }
        else {
            _resultAni.Play(_aniName[0]);
        }

        while (_resultAni.isPlaying) {
            yield return null;
        }

        if(isUp)
            _ingameUiController.SwitchTabToPlay(true);
    }

    public void SetCanClickDropDownBtn(bool value) {
        _canClickDropdownBtn = value;
    }

    /// <summary>
    /// Toggles the table between mid and down. Only in LOBBY, not during the first lobby visit or
    /// the tutorial, and themed tables also need a next restaurant.
    /// </summary>
    public void OnCLickDropDown() {
        if (!_canClickDropdownBtn) {
            return;
        }

        if (_appManager._isFirstCallLobby) {
            return;
        }

        if (_appManager.UserPlay.tutorialIndex == 0) {
            return;
        }

        if (_appManager.ThemeID != 0 && UICookingTower.Instance.IsExistNextRestaurant == false) {
            return;
        }

        switch ((GAME_STATUS)_stageManager.CurrentState) {
            case GAME_STATUS.LOBBY:
                _soundManager.PlayEFT(SoundClip.LOBBY_UPDOWN, 1f);
                break;
            default:
                return;
        }

        switch (_currentCardParentPos) {
            case CARD_PARENT_POS.MID:
                DownCardPos();
                break;
            case CARD_PARENT_POS.DOWN:
                MidCardPos();
                break;
        }
    }

    /// <summary>
    /// Raises the table with isMatch, so the match game starts instead of a solitaire game.
    /// </summary>
    public void StartMatchGame() {
        SetCanCardClick(false);
        DropDownHide(true);
    }

    public void RetryMatchGame() {
        SetCanCardClick(false);
        StartCoroutine(RetryMatchProc());
    }

    /// <summary>
    /// Replays the reveal of the same cards and waits for all 24 show reports before clicks return.
    /// </summary>
    private IEnumerator RetryMatchProc() {
        _checkShowCount = 0;
        for (int i = 0; i < _matchCardList.Count; i++) {
            _matchCardList[i].StopAni();
            _matchCardList[i].ShowCard();
        }

        while (_checkShowCount < _wholeMatchCardCount) {
            yield return null;
        }

        _isMatchGameStart = true;

        SetCanCardClick(true);
    }

    /// <summary>
    /// Stops a running up move before starting a new one, so only one coroutine drives the table.
    /// </summary>
    public void DropDownHide(bool isMatch = false) {
        if (_upIngameCardPosProc != null) {
            StopCoroutine(_upIngameCardPosProc);
        }

        SetCanClickDropDownBtn(false);
        _upIngameCardPosProc = UpIngameCardPosProc(isMatch);
        StartCoroutine(_upIngameCardPosProc);
    }

    /// <summary>
    /// Waits for the result animation, shows the table, moves it and the decoration to the in-game
    /// layout over about 1/3 second (three times the smoothed frame time), then starts solitaire or
    /// the match game.
    /// </summary>
    private IEnumerator UpIngameCardPosProc(bool isMatch) {
        while (_resultAni.isPlaying) {
            yield return null;
        }
        yield return null;
        _widget.alpha = 1f;
        UnitySingleton<BotUI>.Instance.DownLobbyIcon(false, 3f, false);
        _ingameUiController.SwitchTabToPlay(false);

        Vector3 start = _parentTr.localPosition;
        Vector3 end = _cardParentPos[2];

        UICookingTower cookingTower = UICookingTower.Instance;
        // Camera target: where UITopPos will sit once the root has moved.
        Vector3 tower_end = _parentTr.TransformPoint(((end - start) + _UITopPosTr.localPosition));
        cookingTower.SetCameraZoomIn(false, false, 0.25f);
        cookingTower.UIScreenViewChange(tower_end, false, 0.4f);

        float anchorHeight = _decoAnchorHeight[0];
        Vector3 decoStart = _decoLocalPos[0];
        Vector3 decoEnd = _decoLocalPos[1];
        switch ((TABLE_KIND)_appManager.UserItem.currentTable) {
            case TABLE_KIND.HALLOWEEN:
                decoEnd = _decoLocalPos[2];
                anchorHeight = _decoAnchorHeight[1];
                break;
        }

        float fs = 0f;
        while (fs < 1f) {
            fs += Time.smoothDeltaTime * 3f;
            _parentTr.localPosition = Vector3.Lerp(start, end, fs);
            _bgDecoTr.localPosition = Vector3.Lerp(decoStart, decoEnd, fs);
            yield return null;
        }

        _parentTr.localPosition = end;
        _bgDecoTr.localPosition = decoEnd;
        SetDecoAnchor(anchorHeight);

        if (!isMatch) {
            _stageManager.GameStart(true);
            // The decoration star shows only on table 16 with the default theme.
            if (_appManager.ThemeID == 0 && _appManager.UserItem.currentTable == 16) {
                SetDecoStar(true);
            }
        }
        else {
            MatchCardGameStart();
        }
        _dropArrowCol.enabled = false;
        _dropdownAni.Play(_dropAniName[1]);
        _upIngameCardPosProc = null;
    }

    /// <summary>
    /// isNow snaps to the mid layout; otherwise UpDownProc animates. While a move is running the
    /// call does nothing and the target layout stays as it was.
    /// </summary>
    public void MidCardPos(bool isNow = false) {
        if (_upDownProc != null)
            return;
        _currentCardParentPos = CARD_PARENT_POS.MID;
        if (isNow) {
            _parentTr.localPosition = _cardParentPos[1];
            _dropArrowSpr.flip = UIBasicSprite.Flip.Vertically;
            _dropdownAni.Play(_dropAniName[0]);
            _dropArrowCol.enabled = true;
            _widget.alpha = 1f;
            _uiWinningStreak.OffWinningStreakObj(true);
            _uiWinningStreak.OnWinningStreakObj();
            UICookingTower.Instance.SetCameraZoomIn(true, false , 0.25f);
            UICookingTower.Instance.UIScreenViewChange(_UITopPosTr.position, false, 0.4f);
            _bgDecoTr.localPosition = _decoLocalPos[0];
            SetDecoAnchor(0f);
        }
        else {
            _upDownProc = UpDownProc(_currentCardParentPos);
            StartCoroutine(_upDownProc);
        }
    }

    /// <summary>
    /// Shifts the decoration's anchors by height: 450 gives bottom 192 and top 668 relative to the
    /// background, 588 gives 330 and 806, and 0 restores -258 and 218.
    /// </summary>
    private void SetDecoAnchor(float height = 0f) {
        float bottomAnchorHeight = _decoBaseAnchorHeight[0] + height;
        float topAnchorHeight = _decoBaseAnchorHeight[1] + height;
        _bgDecoWidget.bottomAnchor.Set(_bgTr, 0, bottomAnchorHeight);
        _bgDecoWidget.topAnchor.Set(_bgTr, 0, topAnchorHeight);
        _bgDecoWidget.ResetAndUpdateAnchors();
    }

    /// <summary>
    /// Down uses BotUI's world position instead of a local one and hides the table.
    /// </summary>
    public void DownCardPos(bool isNow = false) {
        if (_upDownProc != null)
            return;
        _currentCardParentPos = CARD_PARENT_POS.DOWN;
        if (isNow) {
            _parentTr.position = UnitySingleton<BotUI>.Instance._cardDownPosTr.position;
            _dropArrowSpr.flip = UIBasicSprite.Flip.Nothing;
            _dropdownAni.Play(_dropAniName[0]);
            _dropArrowCol.enabled = true;
            _ingameUiController.SwitchTabToPlay(false);
            _widget.alpha = 0f;
            _uiWinningStreak.OffWinningStreakObj(true);
            UICookingTower.Instance.UIScreenViewChange(_UITopPosTr.position, true, 0.4f);
            _bgDecoTr.localPosition = _decoLocalPos[0];
            SetDecoAnchor(0f);
            if (_appManager.ThemeID != 0) {
                _ingameUiController.OnReturnToHome();
            }
        }
        else {
            _upDownProc = UpDownProc(_currentCardParentPos);
            StartCoroutine(_upDownProc);
        }
    }

    /// <summary>
    /// Up is the in-game layout; with isNow it repeats the end state of UpIngameCardPosProc without
    /// starting a game.
    /// </summary>
    public void UpCardPos(bool isNow = false) {
        if (_upDownProc != null)
            return;
        SetDecoStar(false);
        _currentCardParentPos = CARD_PARENT_POS.UP;
        if (isNow) {
            _parentTr.localPosition = _cardParentPos[2];
            _dropArrowSpr.flip = UIBasicSprite.Flip.Vertically;
            _dropdownAni.Play(_dropAniName[1]);
            _dropArrowCol.enabled = false;
            _widget.alpha = 1f;
            _uiWinningStreak.OnWinningStreakObj();
            UICookingTower.Instance.UIScreenViewChange(_UITopPosTr.position, true, 0.4f);
            Vector3 deco = _decoLocalPos[1];
            float height = _decoAnchorHeight[0];
            switch ((TABLE_KIND)_appManager.UserItem.currentTable) {
                case TABLE_KIND.HALLOWEEN:
                    deco = _decoLocalPos[2];
                    height = _decoAnchorHeight[1];
                    break;
            }
            _bgDecoTr.localPosition = deco;
            SetDecoAnchor(height);
            if (_appManager.ThemeID == 0 && _appManager.UserItem.currentTable == 16) {
                SetDecoStar(true);
            }
        }
        else {
            _upDownProc = UpDownProc(_currentCardParentPos);
            StartCoroutine(_upDownProc);
        }
    }

    /// <summary>
    /// Animates the table root to a layout. Themed tables first wait for the pumpkin graph to
    /// finish, and the camera target is sent once at the start.
    /// </summary>
    private IEnumerator UpDownProc(CARD_PARENT_POS pos) {
        if (_appManager.ThemeID != 0) {
            while (_ingameUiController._isPumpkinGraphProc) {
                yield return null;
            }
        }

        float fs = 0f;
        float alphaDelay = 0.5f;
        float alphaFs = 0f;
        float speed = 0f;
        Vector3 start; Vector3 end;
        Vector3 decoStart, decoEnd;
        float currentAlpha = _widget.alpha;
        Vector3 tower_end = Vector3.zero;
        float anchorHeight = _decoAnchorHeight[0];

        switch (pos) {
            case CARD_PARENT_POS.UP:
                speed = 4f;
                start = _parentTr.localPosition;
                end = _cardParentPos[2];
                decoStart = _decoLocalPos[0];
                decoEnd = _decoLocalPos[1];
                switch ((TABLE_KIND)_appManager.UserItem.currentTable) {
                    case TABLE_KIND.HALLOWEEN:
                        decoEnd = _decoLocalPos[2];
                        anchorHeight = _decoAnchorHeight[1];
                        break;
                }
                _uiWinningStreak.OnWinningStreakObj();
                Vector3 end_local_forUp = (end - _parentTr.localPosition) + _UITopPosTr.localPosition;
                tower_end = _parentTr.TransformPoint(end_local_forUp);
                break;
            case CARD_PARENT_POS.MID:
                SetDecoStar(false);
                speed = 4f;
                start = _parentTr.localPosition;
                end = _cardParentPos[1];
                decoStart = _decoLocalPos[0];
                decoEnd = _decoLocalPos[0];
                anchorHeight = 0f;
                _uiWinningStreak.OnWinningStreakObj();
                Vector3 end_local_forMid = (end - _parentTr.localPosition) + _UITopPosTr.localPosition;
                tower_end = _parentTr.TransformPoint(end_local_forMid);
                break;
            default:
                SetDecoStar(false);
                speed = 4f;
                _ingameUiController.SwitchTabToPlay(false);
                if (_appManager.ThemeID != 0) {
                    _ingameUiController.OnReturnToHome();
                }
                start = _parentTr.position;
                end = UnitySingleton<BotUI>.Instance._cardDownPosTr.position;
                decoStart = _decoLocalPos[0];
                decoEnd = _decoLocalPos[0];
                anchorHeight = 0f;
                _uiWinningStreak.OffWinningStreakObj(false);
                tower_end = end + (_UITopPosTr.position - start);
                break;

        }

        UICookingTower.Instance.UIScreenViewChange(tower_end, false, 0.4f);

        // Ease-out: progress grows by frame time times speed, and speed falls by 8 per second from
        // 4 to a floor of 1. Up and mid fade in once progress reaches 0.5, at 6 per second; down
        // fades out only while progress is at most 0.5.
        float smoothDeltaTime = Time.smoothDeltaTime;
        while (fs < 1f) {
            smoothDeltaTime = Time.smoothDeltaTime;
            fs += smoothDeltaTime * speed;
            speed -= smoothDeltaTime * 8f;
            speed = Mathf.Max(speed, 1f);
            switch (pos) {
                case CARD_PARENT_POS.UP:
                case CARD_PARENT_POS.MID:
                    _parentTr.localPosition = Vector3.Lerp(start, end, fs);
                    _bgDecoTr.localPosition = Vector3.Lerp(decoStart, decoEnd, fs);
                    if (fs >= alphaDelay) {
                        alphaFs += smoothDeltaTime * 3f * 2;
                    }
                    _widget.alpha = Mathf.Lerp(currentAlpha, 1f, alphaFs);
                    break;
                default:
                    _parentTr.position = Vector3.Lerp(start, end, fs);
                    _bgDecoTr.localPosition = Vector3.Lerp(decoStart, decoEnd, fs);
                    if (fs <= alphaDelay) {
                        alphaFs += smoothDeltaTime * 3f * 2;
                    }
                    _widget.alpha = Mathf.Lerp(currentAlpha, 0f, alphaFs);
                    break;
            }
            yield return null;
        }

        switch (pos) {
            case CARD_PARENT_POS.UP:
            case CARD_PARENT_POS.MID:
                _parentTr.localPosition = end;
                _bgDecoTr.localPosition = decoEnd;
                _dropArrowSpr.flip = UIBasicSprite.Flip.Vertically;

                _ingameUiController.SwitchTabToPlay(true);
                _widget.alpha = 1f;
                break;
            default:
                _parentTr.position = end;
                _bgDecoTr.localPosition = decoEnd;
                _dropArrowSpr.flip = UIBasicSprite.Flip.Nothing;
                _widget.alpha = 0f;
                break;
        }
        SetDecoAnchor(anchorHeight);
        switch (pos) {
            case CARD_PARENT_POS.UP:
                if (_appManager.ThemeID == 0 && _appManager.UserItem.currentTable == 16) {
                    SetDecoStar(true);
                }
                break;
        }
        // Clearing the handle opens MidCardPos, DownCardPos and UpCardPos again.
        _upDownProc = null;
    }

    /// <summary>
    /// Shows the drop arrow flipped, plays its up clip and makes it clickable when the lobby opens.
    /// </summary>
    public void LobbyEnterDropDown() {
        _dropArrowSpr.flip = UIBasicSprite.Flip.Vertically;
        _dropdownAni.Play(_dropAniName[0]);
        _dropArrowCol.enabled = true;
    }

    /// <summary>
    /// While in game, rebuilds the foundations as a finished game: ranks 1 to 13 are gathered in
    /// turn, SPADE to pile 0, DIAMOND 1, CLOVER 2, HEART 3, each card parented to the previous card
    /// of its pile. The loop runs until 52 cards are placed. Depths are then set by rank across
    /// piles, 5 apart, starting from the last spade's depth.
    /// </summary>
    private void SetClearCard() {
        if (!_isInGame) {
            return;
        }

        int count = 0;
        int checker = 1;
        int z = 0;

        for (int j = 0; j < _resultCardList.Length; j++) {
            _resultCardList[j].Clear();
        }

        while (count < _cardCount) {
            for (int i = 0; i < _wholeCardList.Count; i++) {
                if (_wholeCardList[i]._cardNum.Equals(checker)) {
                    switch (_wholeCardList[i]._poolName) {
                        case POOL_NAME.SPADE:
                            _resultCardList[0].Add(_wholeCardList[i]);
                            _wholeCardList[i].SetClearCard();
                            if (checker.Equals(1)) {
                                _wholeCardList[i]._transform.parent = _transform;
                                _wholeCardList[i]._transform.position = _upBase[0]._transform.position;
                            }
                            else {
                                _wholeCardList[i]._transform.parent = _resultCardList[0][_resultCardList[0].Count - 2]._transform;
                                _wholeCardList[i]._transform.localPosition = Vector3.zero;
                            }
                            z = _resultCardList[0][_resultCardList[0].Count - 1]._depth;
                            count++;
                            break;
                        case POOL_NAME.DIAMOND:
                            _resultCardList[1].Add(_wholeCardList[i]);
                            _wholeCardList[i].SetClearCard();
                            if (checker.Equals(1)) {
                                _wholeCardList[i]._transform.parent = _transform;
                                _wholeCardList[i]._transform.position = _upBase[1]._transform.position;
                            }
                            else {
                                _wholeCardList[i]._transform.parent = _resultCardList[1][_resultCardList[1].Count - 2]._transform;
                                _wholeCardList[i]._transform.localPosition = Vector3.zero;
                            }
                            count++;
                            break;
                        case POOL_NAME.CLOVER:
                            _resultCardList[2].Add(_wholeCardList[i]);
                            _wholeCardList[i].SetClearCard();
                            if (checker.Equals(1)) {
                                _wholeCardList[i]._transform.parent = _transform;
                                _wholeCardList[i]._transform.position = _upBase[2]._transform.position;
                            }
                            else {
                                _wholeCardList[i]._transform.parent = _resultCardList[2][_resultCardList[2].Count - 2]._transform;
                                _wholeCardList[i]._transform.localPosition = Vector3.zero;
                            }
                            count++;
                            break;
                        case POOL_NAME.HEART:
                            _resultCardList[3].Add(_wholeCardList[i]);
                            _wholeCardList[i].SetClearCard();
                            if (checker.Equals(1)) {
                                _wholeCardList[i]._transform.parent = _transform;
                                _wholeCardList[i]._transform.position = _upBase[3]._transform.position;
                            }
                            else {
                                _wholeCardList[i]._transform.parent = _resultCardList[3][_resultCardList[3].Count - 2]._transform;
                                _wholeCardList[i]._transform.localPosition = Vector3.zero;
                            }
                            count++;
                            break;
                    }
                }
            }
            checker++;
        }

        for (int i = 0; i < _oneKindCardCount; i++) {
            for (int j = 0; j < _resultCardList.Length; j++) {
                _resultCardList[j][i].SetDepth(z, true);
                z += 5;
            }
        }
    }

    /// <summary>
    /// First card of that suit and rank, or null.
    /// </summary>
    public CCard GetTutorialCardPos(POOL_NAME pool, int cardNum) {
        CCard card = null;
        for (int i = 0; i < _wholeCardList.Count; i++) {
            card = _wholeCardList[i];
            if (card._poolName.Equals(pool)) {
                if (card._cardNum.Equals(cardNum)) {
                    return card;
                }
            }
        }

        return null;
    }

    public Vector3 GetBasePos(int num) {
        return _cardBasePoses[num].position;
    }

    public Vector3 GetAPos(int num) {
        return _upCardBasePoses[num].position;
    }

    public void InitCardManagerPos() {
        _transform.localPosition = Vector3.zero;
        _bgTr.localPosition = new Vector3(0, -365f, 0);
    }

    public void SetCanCardClick(bool value) {
        _canCardClick = value;
    }

    /// <summary>
    /// The flag is also passed on to SetEditorClearObj.
    /// </summary>
    public void SetIsIngame(bool value) {
        _isInGame = value;
        SetEditorClearObj(_isInGame);
    }

    public void SetEditorClearObj(bool value) {
    }

    public void SetTutorialPopupOn(bool value) {
        _isTutorialPopupOn = value;
    }

    /// <summary>
    /// One match card has landed; SetMatchCard waits for all of them.
    /// </summary>
    public void CheckFlyingCount() {
        _checkFlyingCount++;
    }

    /// <summary>
    /// The first pick is stored; a second pick of a different card (by _index) starts the
    /// comparison, and tapping the first card again is ignored.
    /// </summary>
    public void CheckCard(CMatchCard card) {
        if (null == _first) {
            _first = card;
        }
        else {
            if (_first._index == card._index) {
                return;
            }

            _second = card;
            StartCoroutine(WrongCard());
        }
    }

    /// <summary>
    /// Stops a running match hint, then compares pair ids. A mismatch animates both cards, waits
    /// 0.5 s and turns them back; IsGameOver then decides between reopening clicks and the FAIL
    /// result. A match marks both correct and checks for clear. Both picks are cleared either way.
    /// </summary>
    private IEnumerator WrongCard() {
        if (_waitMatchHintProc != null) {
            StopCoroutine(_waitMatchHintProc);
            _waitMatchHintProc = null;
            _isHintProc = false;
        }

        if (null != _hintOne) {
            _hintOne.StopHintAni();
            _hintOne = null;
        }

        if (null != _hintTwo) {
            _hintTwo.StopHintAni();
            _hintTwo = null;
        }

        if (_first._id != _second._id) {
            bool isGameOver = IsGameOver();

            SetCanCardClick(false);
            _first.PlayAni();
            _second.PlayAni();
            _soundManager.PlayEFT(SoundClip.HINTEVENT, 1f);

            float fs = 0f;
            while (fs < 0.5f) {
                fs += Time.deltaTime;
                yield return null;
            }

            _first.ReturnCard();
            _second.ReturnCard();

            if (!isGameOver) {
                SetCanCardClick(true);
            }
            else {
                OpenResultPopup(MATCH_POPUP_KIND.FAIL);
            }
        }
        else {
            _first.CorrectCard();
            _second.CorrectCard();
            CheckGameClear();
            _soundManager.PlayEFT(SoundClip.EVENTSUCCESS, 1f);
        }

        _first = null;
        _second = null;
    }

    public bool IsGameOver() {
        return true;
    }

    /// <summary>
    /// Counts a pair, capped at 12, and opens the CLEAR result on the 12th.
    /// </summary>
    private void CheckGameClear() {
        _currentCorrectAnswer++;
        _currentCorrectAnswer = Mathf.Min(_currentCorrectAnswer, _finalCorrectAnswer);
        if (_finalCorrectAnswer == _currentCorrectAnswer) {
            OpenResultPopup(MATCH_POPUP_KIND.CLEAR);
        }
    }

    private void OpenResultPopup(MATCH_POPUP_KIND kind) {
        WinningCardWave(kind);
    }

    private void WinningCardWave(MATCH_POPUP_KIND kind) {
        _winningCardWaveProc = CardWaveProc(kind);
        StartCoroutine(_winningCardWaveProc);
    }

    /// <summary>
    /// Clears correct marks; on CLEAR it plays the music and a wave over the six columns, 0.3 s
    /// apart. The popup's custom param chooses: 0 returns to the lobby with a ribbon refresh, 1
    /// returns without it, 2 replays the same cards.
    /// </summary>
    private IEnumerator CardWaveProc(MATCH_POPUP_KIND kind) {
        float fs = 0f;
        for (int i = 0; i < _matchCardList.Count; i++) {
            _matchCardList[i].CorrectOff();
        }

        if (kind == MATCH_POPUP_KIND.CLEAR) {
            _soundManager.PlayETCBgmFadeSwitch(_soundManager.GetSoundData(SoundClip.NEW_RESTAURANT.ToString()).clip, true, 1f);
            fs = 0f;

            for (int i = 0; i < _clearMatchCardList.Count; i++) {
                CMatchCard[] cards = _clearMatchCardList[i];
                for (int j = 0; j < cards.Length; j++) {
                    cards[j].WaveAni();
                }

                while (fs < 0.3f) {
                    fs += Time.deltaTime;
                    yield return null;
                }

                fs = 0f;
            }

            fs = 0f;
        }

        UIPopupMatchresult resultPopup = UIPopupBase.Push("ui_popup_matchresult", true) as UIPopupMatchresult;
        resultPopup.IsKeyBackUsed = false;
        // The first popup of a session is flagged; the counter grows each time.
        resultPopup.OpenResult(kind, _continueIndex == 0);
        _continueIndex++;

        resultPopup.onPopupMessage = (popupBase) => {
            _isMatchGameStart = false;
            UIPopupBase.Pop(resultPopup);

            if (resultPopup.popupParam.msg == UIPopupMsg.Custom) {
                switch (resultPopup.popupParam.param) {
                    case 0:
                        SwitchAllBackCardSpr(true);
                        _stageManager.SetGameStatus(GAME_STATUS.LOBBY);
                        UnitySingleton<BotUI>.Instance.SwitchMatchItemIcon(false);
                        UnitySingleton<TopUI>.Instance.MenuPurchaseProcConfigBtnSwitch(true);
                        UnitySingleton<BotUI>.Instance.GameEndSwitchUI();
                        UICookingTower.Instance.RefreshRibbon(true);
                        ClearMatchCards();
                        SetEditorClearObj(false);
                        break;
                    case 1:
                        SwitchAllBackCardSpr(true);
                        _stageManager.SetGameStatus(GAME_STATUS.LOBBY);
                        UnitySingleton<BotUI>.Instance.SwitchMatchItemIcon(false);
                        UnitySingleton<TopUI>.Instance.MenuPurchaseProcConfigBtnSwitch(true);
                        UnitySingleton<BotUI>.Instance.GameEndSwitchUI();
                        ClearMatchCards();
                        SetEditorClearObj(false);
                        break;
                    case 2:
                        _stageManager.SetGameStatus(GAME_STATUS.MATCHGAMEPLAY);
                        RetryMatchGame();
                        break;
                }
            }
        };
    }

    private void ClearMatchCards() {
        for (int i = 0; i < _matchCardList.Count; i++) {
            _matchCardList[i].ObjectOff();
        }

        _matchCardList.Clear();
    }

    /// <summary>
    /// One match card has finished revealing.
    /// </summary>
    public void CheckShowCount() {
        _checkShowCount++;
    }

    /// <summary>
    /// Match hint, only in MATCHGAMEPLAY with no card picked, clicks open, before clear and with
    /// items left. Each game allows FirebaseDatabaseManager._matchHintCount hints. All cards play
    /// the hint animation and clicks stay off until each has reported through SetMatchHintCount.
    /// </summary>
    public void ClickMatchHint() {

        switch ((GAME_STATUS)_stageManager.CurrentState) {
            case GAME_STATUS.MATCHGAMEPLAY:
                break;
            default:
                return;
        }

        if (_isCardProcessing) {
            return;
        }

        if (null != _first) {
            return;
        }

        if (_isHintProc) {
            return;
        }

        if (!_canCardClick) {
            return;
        }

        if (_finalCorrectAnswer == _currentCorrectAnswer) {
            return;
        }

        if (_appManager.UserItem.hint <= 0) {
            UIPopupBase popupBase = UIPopupBase.Push(UIPopupPrefab.OkCancel);
            popupBase.popupTween = UIPopupTween.Tween;
            popupBase.PopupTitle = _dataManager.GetGameText("notice");
            popupBase.PopupText = _dataManager.GetGameText("nohintitem");
            popupBase.onPopupMessage = (popup) => {
                UIPopupBase.Pop(popup);
                switch (popup.popupParam.msg) {
                    case UIPopupMsg.Ok:
                        UIPopupShop shopPopup = UIPopupBase.Push("ui_popup_shop", true) as UIPopupShop;
                        shopPopup.SetShopKind(SHOP_KIND.ITEM, true);
                        shopPopup.FocusItemScroll(ITEM_SCROLL_FOCUS.ITEM);
                        shopPopup.onPopupMessage = (shopPopupBase) => {
                            UIPopupBase.Pop(shopPopupBase);
                        };
                        break;
                }
            };
            return;
        }

        // Counted before the check, so with a cap of 3 the fourth press only shows the notice and
        // uses no item, while the third dims the icon.
        _matchGameHintCount++;
        if (_matchGameHintCount > UnitySingleton<FirebaseDatabaseManager>.Instance._matchHintCount) {
            UIPopupBase popupBase = UIPopupBase.Push(UIPopupPrefab.Ok);
            popupBase.popupTween = UIPopupTween.Tween;
            popupBase.PopupTitle = _dataManager.GetGameText("notice");
            popupBase.PopupText = string.Format(_dataManager.GetGameText("usehintitem"), UnitySingleton<FirebaseDatabaseManager>.Instance._matchHintCount);
            popupBase.onPopupMessage = (popup) => {
                UIPopupBase.Pop(popup);
            };
            return;
        }
        else if (_matchGameHintCount == UnitySingleton<FirebaseDatabaseManager>.Instance._matchHintCount) {
            UnitySingleton<BotUI>.Instance.MatchHintIconAlpha(false);
        }

        _matchHintList.Clear();
        for (int i = 0; i < _matchCardList.Count; i++) {
            _matchHintList.Add(_matchCardList[i]);
        }

        if (_matchHintList.Count <= 2) {
            return;
        }

        _soundManager.PlayEFT(SoundClip.EVENTWRONG, 1f);

        SetCanCardClick(false);
        _matchHintCount = 0;
        for (int i = 0; i < _matchCardList.Count; i++) {
            _matchCardList[i].PlayHintAni();
        }
        _waitMatchHintProc = WaitMatchHintProc(_matchHintList.Count);
        StartCoroutine(_waitMatchHintProc);

        _appManager.SetHintItem(-1);
        _appManager.UserDailyMission.UpdateDailyMission2(0, 0, 0, 0, 0, 0, 0, 1, 0);    // 일일조치
        _appManager.UserMission.UpdateCount(9, 1);           // 도전과제
        _appManager.UserInfoSave();

        UnitySingleton<BotUI>.Instance.SetMatchHint();
    }

    /// <summary>
    /// Marks one random face-down, unsolved card and its partner with the same id as correct;
    /// nothing happens with fewer than two candidates or no partner.
    /// </summary>
    public void ClickEditorMatchHint() {
        switch ((GAME_STATUS)_stageManager.CurrentState) {
            case GAME_STATUS.MATCHGAMEPLAY:
                break;
            default:
                return;
        }
        if (_isCardProcessing) {
            return;
        }

        if (_isHintProc) {
            return;
        }

        _matchHintList.Clear();
        for (int i = 0; i < _matchCardList.Count; i++) {
            if (_matchCardList[i]._status == CARD_STATUS.BACK && !_matchCardList[i]._isCorrectCard) {
                _matchHintList.Add(_matchCardList[i]);
            }
        }

        if (_matchHintList.Count < 2) {
            return;
        }

        _soundManager.PlayEFT(SoundClip.EVENTWRONG, 1f);
        int rand = Random.Range(0, _matchHintList.Count);
        _hintOne = _matchHintList[rand];
        _hintTwo = null;
        for (int i = 0; i < _matchHintList.Count; i++) {
            _hintTwo = _matchHintList[i];

            if (rand != i && _hintTwo._id == _hintOne._id) {
                break;
            }
            _hintTwo = null;
        }

        if (null != _hintTwo) {
            _hintOne.EditorCorrectCard();
            _hintTwo.EditorCorrectCard();
        }
    }

    /// <summary>
    /// Waits until count hint animations have reported, then opens clicks again.
    /// </summary>
    private IEnumerator WaitMatchHintProc(int count) {
        while (_matchHintCount < count) {
            yield return null;
        }

        _isHintProc = false;
        _waitMatchHintProc = null;

        SetCanCardClick(true);
    }

    /// <summary>
    /// Stops a running hint wait and the hint animations of the two hint cards.
    /// </summary>
    public void CheckMatchCardHint() {
        if (_waitMatchHintProc != null) {
            StopCoroutine(_waitMatchHintProc);
            _waitMatchHintProc = null;
            _isHintProc = false;

            _hintOne.StopHintAni();
            _hintTwo.StopHintAni();
            _hintOne = null;
            _hintTwo = null;
        }
    }

    public void SetMatchHintCount() {
        _matchHintCount++;
    }

    /// <summary>
    /// Maps a slot to a menu sprite: the stored index gives the shop as index / 5 + 1 in two digits
    /// and the menu as index % 5 + 1, so 13 gives "shop03_menu4".
    /// </summary>
    public string GetMatchMenuSprName(int index) {
        index = _matchCardSprIndex[index];
        return string.Format("shop{0:00}_menu{1}", (index / 5 + 1), (index % 5 + 1));
    }

    public void SetMatchGameStoreData(ExportCookStore storeData) {
        _matchGameStoreData = storeData;
    }

    /// <summary>
    /// Identity given to the last stock card by the latest shuffle; cleared at each start, restore
    /// and retry.
    /// </summary>
    private PreShuffleInfo _preShuffleFirstCard;
}
