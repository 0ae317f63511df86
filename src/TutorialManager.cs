/*
 * Runs a scripted card tutorial and two guided UI sequences. Each one shows a talking chef, a
 * speech bubble that types out its text, a pulsing highlight and a pointing finger. Init fills
 * three parallel lists with the cards to move, their destinations and done flags, then starts
 * TutorialProc. TutorialProc walks the tutorial groups and steps defined in DataManager. Playable
 * steps unblock card input and wait until CheckTutorial marks the current move. Other steps wait
 * for ClickBubble. SkipTutorial asks for confirmation before TutorialEnd stops the coroutine, and
 * the backup and ribbon sequences briefly reparent real buttons under the popup while they are
 * highlighted.
 */
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

public class TutorialManager : MonoBehaviour {
    /// <summary>
    /// Set true by Init and by the two guide coroutines. Cleared by IsTutorialEnd, TutorialEnd and
    /// the end of each coroutine.
    /// </summary>
    public bool _isTutorialOn               { get; private set; }
    /// <summary>
    /// Raised while TutorialProc waits on a playable step. Lowered once that step's done flag has
    /// been set.
    /// </summary>
    public bool _canClickTutorialCard       { get; private set; }
    /// <summary>
    /// True while the skip confirmation popup opened by SkipTutorial is showing. The popup callback
    /// clears it whichever button is pressed.
    /// </summary>
    public bool _tutorialEndPopupOn         { get; private set; }

    // 풍선 UI 관련 멤버 변수
    private GameObject      _popup;
    private Transform       _popupTr;
    private Transform       _bubbleTr;
    private Animation       _bubbleAni;
    private UILabel         _message;
    private GameObject      _nextObj;
    private GameObject      _skipObj;
    private UIWidget        _skipWidget;
    /// <summary>
    /// Entry i is the card that must be moved in the i-th playable step. It is read together with
    /// the same index of the two lists below.
    /// </summary>
    private List<TutorialCard> _tutorialCardList;
    /// <summary>
    /// Entry i is the destination of move i. Its _posKind decides how TutorialProc finds the target
    /// position.
    /// </summary>
    private List<TutorialCard> _tutorialDescCardList;
    /// <summary>
    /// Entry i turns true when CheckTutorial is called while _tutorialCardIndex is i. TutorialProc
    /// polls it every frame.
    /// </summary>
    private List<bool>      _tutorialCardCheck;
    /// <summary>
    /// Counts finished moves, not tutorial steps. Only playable steps advance it, so non-playable
    /// steps leave it unchanged.
    /// </summary>
    private int             _tutorialCardIndex;
    /// <summary>
    /// Number of tutorial groups. Groups are numbered from 0, so this is the highest group id plus
    /// one.
    /// </summary>
    private int             _tutorialCount;
    private int             _currentTutorialCount;
    /// <summary>
    /// Set by ClickBubble only while _canBubbleClick is true. A waiting step polls it to continue.
    /// </summary>
    private bool            _isBubbleClick;
    /// <summary>
    /// Opened only when a step is ready to accept a Next press. This makes a click during typing
    /// count as a skip only.
    /// </summary>
    private bool            _canBubbleClick;
    /// <summary>
    /// Set by any ClickBubble. It stops the typewriter loop early, and each step or text line
    /// resets it.
    /// </summary>
    private bool            _isSkip;
    private Transform       _fingerTr;
    private UISprite        _fingerSpr;
    private Animation       _fingerAni;
    private UISprite        _fingerCircle;
    private Animation       _fingerCircleAni;
    private Transform       _dotRoundTr;
    private UISprite        _dotRoundSpr;
    private Animation       _dotRoundAni;
    /// <summary>
    /// Highlight sizes indexed by a tutorial step's round value. Each entry pairs with the same
    /// index in _dotRoundPosition.
    /// </summary>
    private Dimension[]     _dotRoundDimension          = new Dimension[] { new Dimension(694, 604),
                                                                            new Dimension(108, 150),
                                                                            new Dimension(422, 150),
                                                                            new Dimension(276, 64) };
    /// <summary>
    /// Highlight positions for the same round values. TutorialProc applies them as local positions,
    /// except entry 3, which Init overwrites with a TopUI world position and which is applied in
    /// world space.
    /// </summary>
    private Vector3[]       _dotRoundPosition           = new Vector3[] { new Vector3(-3f, -205f, 0f),
                                                                          new Vector3(299f, 158f, 0f),
                                                                          new Vector3(-148f, 158f, 0f),
                                                                          new Vector3(151f, 616f, 0f)};

    // 튜토리얼 카드 이동 관련 멤버 변수
    private CObject          _hintCard;
    /// <summary>
    /// Start card of the current move, found by suit and number. It anchors the finger and is
    /// passed to every hint card that PlayHintCard spawns.
    /// </summary>
    private CCard            _startCard;
    private CCard            _endCard;
    /// <summary>
    /// Handle to the running PlayHintCard coroutine, kept so it can be stopped before a restart, at
    /// the end of a step or in TutorialEnd.
    /// </summary>
    private IEnumerator      _playHintCardProc;
    /// <summary>
    /// Loop flag for PlayHintCard. It is set when the destination kind yields a target position and
    /// cleared to end the loop.
    /// </summary>
    private bool             isHintCardOn;
    private Vector3          _startPos;
    private Vector3          _endPos;

    // 쉐프 애니메이션 관련 멤버 변수
    private Animator _chefAnimator;
    /// <summary>
    /// The hash is computed once in Awake, and each SetBool uses it in place of the parameter name.
    /// </summary>
    private int _chefAniParam;

    // 스테이지 메니져 참조 변수
    private StageManager _stageManager;

    // 코루틴 변수
    private IEnumerator _tutorialProc;

    /// <summary>
    /// Caches the popup parts by child path. Transform.Find returns null for a missing path, so a
    /// renamed child makes the next member access throw. The finger, circle and highlight start
    /// hidden, Next and Skip start inactive, and the chef starts in the not-talking state.
    /// </summary>
    private void Awake() {
        _popup = transform.Find("Popup").gameObject;
        _popupTr = _popup.transform;
        _bubbleTr = _popupTr.Find("Bubble");
        _bubbleAni = _bubbleTr.GetComponent<Animation>();

        _message = _popupTr.Find("Bubble/Label").GetComponent<UILabel>();
        _nextObj = _popupTr.Find("Bubble/Next").gameObject;
        _nextObj.SetActive(false);
        _skipObj = _popupTr.Find("Bubble/Skip").gameObject;
        _skipWidget = _skipObj.GetComponent<UIWidget>();
        _skipObj.SetActive(false);

        _fingerTr = _popupTr.Find("Finger");
        _fingerSpr = _fingerTr.Find("FingerSpr").GetComponent<UISprite>();
        _fingerAni = _fingerSpr.GetComponent<Animation>();
        _fingerCircle = _fingerTr.Find("Sprite").GetComponent<UISprite>();
        _fingerCircleAni = _fingerCircle.GetComponent<Animation>();
        _fingerSpr.enabled = false;
        _fingerCircle.enabled = false;

        _dotRoundTr = _popupTr.Find("DotRoundPanel/Dot");
        _dotRoundSpr = _dotRoundTr.GetComponent<UISprite>();
        _dotRoundAni = _dotRoundTr.GetComponent<Animation>();
        _dotRoundSpr.enabled = false;

        _chefAnimator = _popupTr.Find("Character/Root").GetComponent<Animator>();
        _chefAniParam = Animator.StringToHash("talking");
        _chefAnimator.SetBool(_chefAniParam, false);

        // Looked up once. TutorialProc later reads and clears its _tutorialComboCard.
        _stageManager = FindObjectOfType<StageManager>();
    }

    /// <summary>
    /// Entry point of the card tutorial. It resets the move index, rebuilds the three move lists
    /// and starts the coroutine, which indexes those lists as soon as it reaches a playable step.
    /// </summary>
    public void Init() {
        // Highlight entry 3 follows the current combo marker position from TopUI, moved 0.03 world
        // units to the left. The array is an instance field, so each Init overwrites the same slot
        // again.
        _dotRoundPosition[3] = UnitySingleton<TopUI>.Instance._comboMPosition;
        _dotRoundPosition[3].x -= 0.03f;

        _isTutorialOn = true;
        _tutorialCardIndex = 0;
        // Existing lists are cleared rather than replaced on repeat calls. In both branches the
        // three lists start empty and stay the same length.
        if(null == _tutorialCardList) {
            _tutorialCardList = new List<TutorialCard>();
        }
        else {
            _tutorialCardList.Clear();
        }
        if(null == _tutorialDescCardList) {
            _tutorialDescCardList = new List<TutorialCard>();
        }
        else {
            _tutorialDescCardList.Clear();
        }
        if(null == _tutorialCardCheck) {
            _tutorialCardCheck = new List<bool>();
        }
        else {
            _tutorialCardCheck.Clear();
        }

        // 하트 12 -> 스페이드 13 
        _tutorialCardList.Add(new TutorialCard(POOL_NAME.HEART, 12, TUTORIAL_POS_KIND.CARD, 0));
        // Each block adds one entry to all three lists. With CARD the target is another card found
        // by suit and number, with BASE or A an empty slot is found by line number, and NONE
        // matches no case, so no hint card plays.
        _tutorialDescCardList.Add(new TutorialCard(POOL_NAME.SPADE, 13, TUTORIAL_POS_KIND.CARD, 0));
        _tutorialCardCheck.Add(false);

        // 클로버 11 -> 하트 12
        _tutorialCardList.Add(new TutorialCard(POOL_NAME.CLOVER, 11, TUTORIAL_POS_KIND.CARD, 0));
        _tutorialDescCardList.Add(new TutorialCard(POOL_NAME.HEART, 12, TUTORIAL_POS_KIND.CARD, 0));
        _tutorialCardCheck.Add(false);

        // 다이아 10 -> 클로버 11
        _tutorialCardList.Add(new TutorialCard(POOL_NAME.DIAMOND, 10, TUTORIAL_POS_KIND.CARD, 0));
        _tutorialDescCardList.Add(new TutorialCard(POOL_NAME.CLOVER, 11, TUTORIAL_POS_KIND.CARD, 0));
        _tutorialCardCheck.Add(false);

        // 스페이드 13 -> 비워진 베이스 1줄
        _tutorialCardList.Add(new TutorialCard(POOL_NAME.SPADE, 13, TUTORIAL_POS_KIND.CARD, 0));
        // For a BASE target only _lineNum is read, so the suit and number given here play no part
        // in where the move points.
        _tutorialDescCardList.Add(new TutorialCard(POOL_NAME.CLOVER, 11, TUTORIAL_POS_KIND.BASE, 0));
        _tutorialCardCheck.Add(false);

        // 다이아 1 -> A 1줄
        _tutorialCardList.Add(new TutorialCard(POOL_NAME.DIAMOND, 1, TUTORIAL_POS_KIND.CARD, 0));
        _tutorialDescCardList.Add(new TutorialCard(POOL_NAME.DIAMOND, 1, TUTORIAL_POS_KIND.A, 0));
        _tutorialCardCheck.Add(false);

        _tutorialCardList.Add(new TutorialCard(POOL_NAME.CLOVER, 1, TUTORIAL_POS_KIND.CARD, 0));
        _tutorialDescCardList.Add(new TutorialCard(POOL_NAME.DIAMOND, 1, TUTORIAL_POS_KIND.A, 1));
        _tutorialCardCheck.Add(false);

        _tutorialCardList.Add(new TutorialCard(POOL_NAME.SPADE, 9, TUTORIAL_POS_KIND.CARD, 0));
        // NONE matches no switch case in TutorialProc, so the finger marks the spade 9 but no hint
        // card animates and _endPos keeps its previous value.
        _tutorialDescCardList.Add(new TutorialCard(POOL_NAME.DIAMOND, 1, TUTORIAL_POS_KIND.NONE, 1));
        _tutorialCardCheck.Add(false);

        _tutorialCardList.Add(new TutorialCard(POOL_NAME.SPADE, 9, TUTORIAL_POS_KIND.CARD, 0));
        // The same spade 9 appears again. This time its destination is the diamond 10 card.
        _tutorialDescCardList.Add(new TutorialCard(POOL_NAME.DIAMOND, 10, TUTORIAL_POS_KIND.CARD, 0));
        _tutorialCardCheck.Add(false);

        // Called last because TutorialProc reads the lists just built above.
        StartTutorial();
    }

    /// <summary>
    /// Indexes the move list directly. Once every move is done the index equals the count, so this
    /// throws ArgumentOutOfRangeException until Init runs again.
    /// </summary>
    public TutorialCard CurrentMoveCard() {
        return _tutorialCardList[_tutorialCardIndex];
    }

    /// <summary>
    /// Has side effects. When the index reaches the list count (8 with the moves built in Init), it
    /// records tutorial progress in AppManager, saves user info and clears _isTutorialOn. Each
    /// further call repeats the save.
    /// </summary>
    public bool IsTutorialEnd() {
        if(_tutorialCardList.Count <= _tutorialCardIndex) {
            UnitySingleton<AppManager>.Instance.SetTutorialIndex();
            UnitySingleton<AppManager>.Instance.UserInfoSave();
            _isTutorialOn = false;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Shows the popup and launches TutorialProc.
    /// </summary>
    private void StartTutorial() {
        _popup.SetActive(true);

        // Example: a highest category of 4 gives five groups, 0 through 4, for the outer loop of
        // TutorialProc.
        _tutorialCount = UnitySingleton<DataManager>.Instance.MaxTutorialCategory() + 1;
        _currentTutorialCount = 0;

        // 튜토리얼 시작
        _tutorialProc = TutorialProc();
        StartCoroutine(_tutorialProc);
    }

    /// <summary>
    /// Opens an OK/Cancel popup with texts from DataManager. Either answer pops it and lowers
    /// _tutorialEndPopupOn, but only OK calls TutorialEnd.
    /// </summary>
    public void SkipTutorial() {
        // 튜토리얼을 넘길것인가에 대한 확인 팝업 출력
        _tutorialEndPopupOn = true;

        var popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
        popup.popupTween                = UIPopupTween.Tween;
        popup.PopupTitle                = UnitySingleton<DataManager>.Instance.GetGameText("notice");
        popup.PopupText                 = UnitySingleton<DataManager>.Instance.GetGameText("tutorialend");
        popup.onPopupMessage            = delegate (UIPopupBase popupBase) {
                                            UIPopupBase.Pop(popupBase);
                                            _tutorialEndPopupOn = false;

                                            // 스킵을 한 것이다.
                                            if (popupBase.popupParam.msg == UIPopupMsg.Ok) {
                                                TutorialEnd();
                                            }
                                        };
    }
    
    /// <summary>
    /// Does nothing unless TutorialProc is still running. After a natural end or an earlier skip
    /// _tutorialProc is null, so repeated calls are ignored. It undoes whatever a step stopped
    /// midway leaves active: finger, circle, highlight, hint-card loop and the card input block.
    /// </summary>
    private void TutorialEnd() {
        if(null != _tutorialProc) {
            StopCoroutine(_tutorialProc);
            _tutorialProc = null;

            // 손가락, 원, 회전 끄기
            _fingerAni.Stop();
            _fingerCircleAni.Stop();
            _fingerSpr.enabled = false;
            _fingerCircle.enabled = false;

            _dotRoundAni.Stop();
            _dotRoundSpr.enabled = false;

            // 카드 이동 연출 관련
            isHintCardOn = false;
            // The hint loop is stopped and the spawned hint card returned to the pool. Otherwise a
            // card could keep travelling after the popup closes.
            if(null != _playHintCardProc) {
                StopCoroutine(_playHintCardProc);
                _playHintCardProc = null;
            }
            if(null != _hintCard) {
                _hintCard.ObjectOff();
                _hintCard = null;
            }
            // Releases the card input block that TutorialProc sets at the start of every step.
            UnitySingleton<CardManager>.Instance.SetCardProcessing(false);

            // 튜토리얼 종료
            _popup.SetActive(false);
            //튜토리얼 종료
            UnitySingleton<AppManager>.Instance.SetTutorialIndex();

            //튜토리얼 종료후 아이템 개수 초기화
            int itemCount = UnitySingleton<FirebaseDatabaseManager>.Instance._firstItemCount;
            // Sets shuffle, hint and undo to the same starting count from FirebaseDatabaseManager,
            // refreshes each BotUI counter and saves. Skipping before the item step of
            // TutorialProc still grants the items.
            UnitySingleton<AppManager>.Instance.SetShuffleItem(itemCount);
            UnitySingleton<BotUI>.Instance.SetShuffle();
            UnitySingleton<AppManager>.Instance.SetHintItem(itemCount);
            UnitySingleton<BotUI>.Instance.SetHint();
            UnitySingleton<AppManager>.Instance.SetUndoItem(itemCount);
            UnitySingleton<BotUI>.Instance.SetUndo();
            UnitySingleton<AppManager>.Instance.UserInfoSave();

            // Hides Skip, which a playable or Next-waiting step may have left active.
            _skipObj.SetActive(false);
            _isTutorialOn = false;

            // CardManager is told last, after this object's state is already cleared.
            UnitySingleton<CardManager>.Instance.TutorialEnd();
        }
    }

    /// <summary>
    /// Maps a suit pool to its hint-card pool. Any other pool falls back to POOL_NAME.CARD.
    /// </summary>
    private POOL_NAME GetHintCardPoolName(POOL_NAME pool) {
        switch(pool) {
            case POOL_NAME.HEART: return POOL_NAME.HEARTHINT;
            case POOL_NAME.SPADE: return POOL_NAME.SPADEHINT;
            case POOL_NAME.CLOVER: return POOL_NAME.CLOVERHINT;
            case POOL_NAME.DIAMOND: return POOL_NAME.DIAMONDHINT;
        }

        // 해당 사항이 없을 경우
        return POOL_NAME.CARD;
    }

    /// <summary>
    /// Two nested loops. The outer one runs over groups 0 to _tutorialCount-1, and the inner one
    /// over step ids 0 to the group's id count minus one. Each step types its text, may show a
    /// highlight, then either waits for a card move (playable == 1) or for a Next click. Stopping
    /// it midway leaves cleanup to TutorialEnd.
    /// </summary>
    private IEnumerator TutorialProc() {
        int maxId = 0;
        int currentId = 0;
        ExportTutorial info = null;
        string text = string.Empty;
        string modifiText = string.Empty;
        int currentIndex = 0;
        int lenth = 0;
        float fs = 0f;

        // The outer condition is checked after each group. Group ids come from
        // _currentTutorialCount, which StartTutorial resets to 0.
        while(_currentTutorialCount < _tutorialCount) {
            // 1 그룹에서 나올수 있는 맥시멈 값
            maxId = UnitySingleton<DataManager>.Instance.GetTutorialCategoryIdCount(_currentTutorialCount);
            currentId = 0;

            // 1 그룹 튜토리얼 시작
            while (currentId < maxId) {
                // Cleared for every step so a click from the previous step does not cut this text
                // short.
                _isSkip = false;
                //======================================================================================//
                // 연출은 항상 블럭된 상태로 들어간다.
                // 풍선에 관한 연출은 언블럭
                // 카드에 관한 연출은 다시 블럭 막는다.
                UnitySingleton<CardManager>.Instance.SetCardProcessing(true);

                //======================================================================================//
                _isBubbleClick      = false;
                _canBubbleClick     = false;

                // 정보들을 가져 온다.
                info = UnitySingleton<DataManager>.Instance.GetTutorialInfo(_currentTutorialCount, currentId);
                text = UnitySingleton<DataManager>.Instance.GetTutorialDesc(_currentTutorialCount, currentId);
                lenth = text.Length;
                modifiText = string.Empty;
                currentIndex = 0;

                // 메세지 처리
                _message.text = string.Empty;
                _chefAnimator.SetBool(_chefAniParam, true);
                _bubbleAni.Play();
                // Typewriter loop that shows one more character per frame. NGUIText.ParseSymbol
                // moves currentIndex past a markup symbol found at that position, so tags appear
                // whole. For "ab", frame 1 shows "" and frame 2 shows "a", and the loop ends with
                // currentIndex 2.
                while(currentIndex < lenth && !_isSkip) {
                    NGUIText.ParseSymbol(text, ref currentIndex);
                    modifiText = text.Substring(0, currentIndex);
                    currentIndex++;
                    _message.text = modifiText;

                    yield return null;
                }
                _chefAnimator.SetBool(_chefAniParam, false);

                // 메세지를 강제로 모두 출력한다. (스킵 할경우를 대비해서
                _message.text = text;

                //자막 이후 표시 될 동그라미 영역 크기 연출 (0 이상 일경우 라운드 영역 연출)
                //======================================================================================//
                if (0 <= info.round) {
                    _dotRoundSpr.enabled = true;

                    _dotRoundSpr.SetDimensions(_dotRoundDimension[info.round].x, _dotRoundDimension[info.round].y);

                    // 골드 처리 예외
                    if (3 == info.round) {
                        _dotRoundTr.position = _dotRoundPosition[info.round];
                    }
                    else {
                        _dotRoundTr.localPosition = _dotRoundPosition[info.round];
                    }

                    _dotRoundAni.Play();
                }
                
                // 플레이 가능한가
                // 플레이 가능일 경우 카드 이펙트연출 처리
                if (info.playable == 1) {
                    UnitySingleton<CardManager>.Instance.SetCardProcessing(false);

                    _startCard = UnitySingleton<CardManager>.Instance.GetTutorialCardPos(_tutorialCardList[_tutorialCardIndex]._poolName, _tutorialCardList[_tutorialCardIndex]._cardNum);
                    _startPos = _startCard._transform.position;
                    isHintCardOn = false;
                    // Sets isHintCardOn only for CARD, BASE and A. Any other kind leaves it false,
                    // so only the finger is shown.
                    switch(_tutorialDescCardList[_tutorialCardIndex]._posKind) {
                        case TUTORIAL_POS_KIND.CARD:
                        _endCard = UnitySingleton<CardManager>.Instance.GetTutorialCardPos(_tutorialDescCardList[_tutorialCardIndex]._poolName, _tutorialDescCardList[_tutorialCardIndex]._cardNum);
                        _endPos = _endCard._transform.position;
                        isHintCardOn = true;
                        break;

                        case TUTORIAL_POS_KIND.BASE:
                        // 베이스 줄 비어 있는곳 찾고 연출 (항상 베이스 0번쨰 비어 있는 곳이 있게끔 튜토리얼 줄과 페이즈 카드 연출은 기획이 관리)
                        _endPos = UnitySingleton<CardManager>.Instance.GetBasePos(_tutorialDescCardList[_tutorialCardIndex]._lineNum);
                        isHintCardOn = true;
                        break;

                        case TUTORIAL_POS_KIND.A:
                        // A 줄 비어 있는곳 찾고 연출
                        _endPos = UnitySingleton<CardManager>.Instance.GetAPos(_tutorialDescCardList[_tutorialCardIndex]._lineNum);
                        isHintCardOn = true;
                        break;
                    }

                    _skipObj.SetActive(true);
                    // Both anchors are offsets from the bubble's right edge, 106 units apart. In
                    // this branch Skip takes the rightmost slot because Next stays hidden, and
                    // non-playable steps shift it left to make room for Next.
                    _skipWidget.leftAnchor.Set(_bubbleTr, 1f, -123f);
                    _skipWidget.rightAnchor.Set(_bubbleTr, 1f, -17f);
                    _skipWidget.ResetAndUpdateAnchors();

                    // Stops any earlier hint loop before starting one for this move, so two loops
                    // never spawn cards together.
                    if(isHintCardOn) {
                        if(null != _playHintCardProc) {
                            StopCoroutine(_playHintCardProc);
                        }
                        _playHintCardProc = PlayHintCard();
                        StartCoroutine(_playHintCardProc);
                    }

                    Vector3 pos = _startCard._transform.position;

                    // When the card to move is a 13, the finger sits 0.05 world units above the
                    // card's position rather than on it.
                    if (13 == CurrentMoveCard()._cardNum) {
                        pos.y += 0.05f;
                    }
                    _fingerSpr.enabled = true;
                    _fingerCircle.enabled = true;
                    _fingerTr.position = pos;
                    _fingerCircleAni.Play();
                    _fingerAni.Play();

                    _canClickTutorialCard = true;
                    // Waits until CheckTutorial marks this index. If nothing calls it, only
                    // TutorialEnd can end the wait.
                    while(false == _tutorialCardCheck[_tutorialCardIndex]) {
                        yield return null;
                    }
                    _skipObj.SetActive(false);

                    if(null != _playHintCardProc) {
                        StopCoroutine(_playHintCardProc);
                        _playHintCardProc = null;
                    }

                    // PlayHintCard sets _hintCard before its first yield, which runs inside
                    // StartCoroutine, so whenever isHintCardOn was true here a hint card exists to
                    // return to the pool.
                    if(isHintCardOn) {
                        _hintCard.ObjectOff();
                    }

                    // 처리 종료
                    _canClickTutorialCard = false;
                    _fingerAni.Stop();
                    _fingerCircleAni.Stop();
                    _fingerSpr.enabled = false;
                    _fingerCircle.enabled = false;
                    // The only place the move index advances. The next playable step then uses the
                    // next entry of all three lists.
                    _tutorialCardIndex++;
                }
                // 플레이 불가능일 경우
                else {
                    // Non-playable step. It optionally grants items, then shows Next and Skip and
                    // waits for a bubble click.
                    fs = 0f;

                    yield return null;
                    // Item step. It gives each item the starting count one frame apart and
                    // animates each BotUI counter up from 0. After about one second of accumulated
                    // Time.deltaTime it plays the item animations, which stop once Next is
                    // pressed.
                    if (info.item == 1) {
                        int end = UnitySingleton<FirebaseDatabaseManager>.Instance._firstItemCount;
                        fs = 0f;

                        // 아이템 개수 설정
                        UnitySingleton<AppManager>.Instance.SetShuffleItem(end);
                        UnitySingleton<BotUI>.Instance.SetLerpShuffle(0);
                        yield return null;

                        UnitySingleton<AppManager>.Instance.SetHintItem(end);
                        UnitySingleton<BotUI>.Instance.SetLerpHint(0);
                        yield return null;

                        UnitySingleton<AppManager>.Instance.SetUndoItem(end);
                        UnitySingleton<BotUI>.Instance.SetLerpUndo(0);
                        yield return null;

                        while(fs < 1f) {
                            fs += Time.deltaTime;
                            yield return null;
                        }

                        UnitySingleton<BotUI>.Instance.AllItemAni(true);
                    }
                    _nextObj.SetActive(true);
                    _skipObj.SetActive(true);
                    _skipWidget.leftAnchor.Set(_bubbleTr, 1f, -245f);
                    _skipWidget.rightAnchor.Set(_bubbleTr, 1f, -139f);
                    _skipWidget.ResetAndUpdateAnchors();
                    _canBubbleClick = true;
                    // Released only by ClickBubble while _canBubbleClick is true. _canBubbleClick
                    // is reset at the start of the next step.
                    while(false == _isBubbleClick) {
                        yield return null;
                    }

                    // 마무피료
                    if (info.item == 1) {
                        UnitySingleton<BotUI>.Instance.AllItemAni(false);
                    }
                    _nextObj.SetActive(false);
                    _skipObj.SetActive(false);
                }

                // After step id 1 of group 4, the combo card that StageManager marked has its
                // Animation stopped and removed and its scale reset to 1. The reference is then
                // cleared so this happens only once.
                if(4 == _currentTutorialCount && 1 == currentId) {
                    if(null != _stageManager._tutorialComboCard) {
                        Animation ani = _stageManager._tutorialComboCard.GetComponent<Animation>();
                        ani.Stop();
                        Destroy(ani);
                        _stageManager._tutorialComboCard._transform.localScale = Vector3.one;
                        _stageManager._tutorialComboCard = null;
                    }
                }
                //======================================================================================//
                _dotRoundAni.Stop();
                _dotRoundSpr.enabled = false;

                currentId++;
                yield return null;
            }
            
            // Moves on to the next group. The outer condition ends the loop after group
            // _tutorialCount-1.
            _currentTutorialCount++;
            yield return null;

        }

        // Natural end. It unblocks cards, hides the popup, records progress, saves and notifies
        // CardManager, but unlike TutorialEnd it does not reset item counts.
        UnitySingleton<CardManager>.Instance.SetCardProcessing(false);

        // 튜토리얼 종료
        _popup.SetActive(false);
        //튜토리얼 종료
        UnitySingleton<AppManager>.Instance.SetTutorialIndex();
        UnitySingleton<AppManager>.Instance.UserInfoSave();
        _isTutorialOn = false;

        UnitySingleton<CardManager>.Instance.TutorialEnd();
        // Clearing the handle makes any later TutorialEnd call a no-op.
        _tutorialProc = null;
    }

    /// <summary>
    /// Repeats while isHintCardOn. Each pass takes a hint card for the current move's suit from the
    /// pool, initializes it with the start card, _startPos, _endPos and 500, waits until it
    /// deactivates or the flag drops, then waits about one second.
    /// </summary>
    private IEnumerator PlayHintCard() {
        float fs = 0f;
        while(isHintCardOn) {
            _hintCard = UnitySingleton<ObjectPool>.Instance.GetObject(GetHintCardPoolName(_tutorialCardList[_tutorialCardIndex]._poolName)).InitHintCard(_startCard, _startPos, _endPos, 500);
            while(true == _hintCard._gameobject.activeSelf && true == isHintCardOn) {
                yield return null;
            }

            fs = 0f;
            while(1 > fs) {
                fs += Time.deltaTime;
                yield return null;
            }
        }
    }

    /// <summary>
    /// Any bubble click cuts the typing short, but it only counts as Next when a step is waiting.
    /// Example: a click during typing sets _isSkip only, so a second click is still needed to
    /// continue.
    /// </summary>
    public void ClickBubble() {
        _isSkip = true;
        if (_canBubbleClick) {
            _isBubbleClick = true;
        }
    }

    /// <summary>
    /// Marks the current move as done. TutorialProc sees it on its next frame and moves on. Calling
    /// it after all moves throws an index error.
    /// </summary>
    public void CheckTutorial() {
        _tutorialCardCheck[_tutorialCardIndex] = true;
    }

    //======================================================================================//
    // 데이터 복구 방법 튜토리얼 연출
    public void StartTutorialBackup() {
        // Runs the data-backup guide as a coroutine on this object. It does not touch TutorialProc
        // or the move lists.
        StartCoroutine(TutorialBackupProc());
    }

    /// <summary>
    /// Three text groups in order. Group 1 circles the BotUI settings button until it is pressed.
    /// Group 2 highlights the data-save control in the config popup until it is pressed. Group 3
    /// highlights the auto-sync block in the platform popup. Each target is moved under the popup
    /// while shown and put back afterwards.
    /// </summary>
    public IEnumerator TutorialBackupProc() {
        _isTutorialOn = true;
        DataManager dataManager = UnitySingleton<DataManager>.Instance;
        UISprite bgSprite = _popupTr.Find("BG").GetComponent<UISprite>();
        // The background sprite is stretched to 2500 units tall and given a collider.
        // NGUITools.UpdateWidgetCollider then sizes that collider to the enlarged sprite.
        BoxCollider2D bgCollider = bgSprite.gameObject.AddComponent<BoxCollider2D>();
        bgSprite.height = 2500;
        NGUITools.UpdateWidgetCollider(bgSprite.gameObject);        // 콜라이더 사이즈 조정

        _fingerCircle.transform.localPosition = Vector3.zero;       // 손가락 원형 이펙트 로컬 이동 초기화 

        UI2DSprite[] arr_chef_sprite = _chefAnimator.GetComponentsInChildren<UI2DSprite>(true);

        // Chef sprites are raised 50 depth levels here and lowered by the same amount at the end.
        for (int i = 0; i < arr_chef_sprite.Length; ++i) {
            arr_chef_sprite[i].depth += 50;
        }

        UIPanel pop_panel = _popup.GetComponent<UIPanel>();
        // The popup needs its own UIPanel to take depth 10000. A panel is added when none exists
        // and is destroyed when the sequence ends.
        if (null == pop_panel) {
            pop_panel = _popup.gameObject.AddComponent<UIPanel>();
        }

        UIPanel dot_panel = _dotRoundTr.parent.GetComponent<UIPanel>();
        if (null != dot_panel) {
            // Raises the highlight panel by 10000 so it draws above the raised popup panel. The
            // end of the sequence subtracts the same amount.
            dot_panel.depth += 10000;
        }

        _popup.SetActive(true);
        // Moves the popup 200 units up for this sequence. The end of the sequence resets it to
        // zero.
        _popup.transform.localPosition = new Vector3(0f, 200f);
        pop_panel.depth = 10000;
        pop_panel.ParentHasChanged();

        int text_group_id = 0;
        List<ExportHowBackupText> textList = null;

        // 설정을 통해 데이터 저장하기 눌러주세요.
        textList = dataManager.GetHowBackupTextListByGoup(++text_group_id);
        // For each line, click flags are reset, the line is typed, and Next is awaited. The last
        // line is the exception: it flows straight into the button prompt.
        for (int i = 0; i < textList.Count; ++i) {
            _isSkip = false;
            _canBubbleClick = false;
            _isBubbleClick = false;
            _nextObj.SetActive(false);

            // Yielding the nested enumerator makes Unity run TextAnimationProc to completion
            // before this loop continues.
            yield return TextAnimationProc(textList[i].Desc);
            if(i+1 < textList.Count) {
                _nextObj.SetActive(true);
                _canBubbleClick = true;
                while (_isBubbleClick == false) {
                    yield return null;
                }
            }
        }

        Transform settingTr = UnitySingleton<BotUI>.Instance._settingTr;
        Transform settingParentTr = settingTr.parent;
        // The settings button is moved under the popup while it is circled. MarkParentAsChanged
        // lets NGUI widgets find their new panel.
        settingTr.SetParent(_popupTr);
        NGUITools.MarkParentAsChanged(settingTr.gameObject);
        SetCircleAnimation(true, settingTr.position);

        bool is_btn_click = false;
        UIButtonEvent.Get(settingTr.gameObject).AddClickEvent(()=> {
            is_btn_click = true;
        }).oneShot = true;

        // Released by the click handler registered just above, which sets the captured local flag.
        while (is_btn_click == false) {
            yield return null;
        }

        SetCircleAnimation(false, Vector3.zero);
        settingTr.SetParent(settingParentTr);
        NGUITools.MarkParentAsChanged(settingTr.gameObject);

        // Waits half a second, then reads UIPopupBase.CurrentPopup and casts it to UIPopupConfig.
        yield return new WaitForSeconds(0.5f);

        // 설정 창에서, 데이터 저장하기을 눌러주세요.
        var popup_config = UIPopupBase.CurrentPopup() as UIPopupConfig;
        popup_config.IsKeyBackUsed = false;
        Transform dataSaveTr = popup_config._dataSaveTr;
        Transform dataSaveParentTr = dataSaveTr.parent;
        BoxCollider2D dataSaveCollider = dataSaveTr.GetComponent<BoxCollider2D>();

        textList = dataManager.GetHowBackupTextListByGoup(++text_group_id);
        for (int i = 0; i < textList.Count; ++i) {
            _isSkip = false;
            _canBubbleClick = false;
            _isBubbleClick = false;
            _nextObj.SetActive(false);
            yield return TextAnimationProc(textList[i].Desc);

            // On the first line the data-save control's collider is turned off and the control is
            // reparented under the popup. The highlight is then sized 30 units larger than its
            // sprite, so a 200x60 sprite gets a 230x90 highlight.
            if (0 == i) {
                dataSaveCollider.enabled = false;
                dataSaveTr.SetParent(_popupTr);
                NGUITools.MarkParentAsChanged(dataSaveTr.gameObject);
                _dotRoundTr.position = dataSaveTr.position;
                Vector2 size = popup_config._dataSaveSpr.localSize;
                _dotRoundSpr.SetDimensions((int)size.x + 30, (int)size.y + 30);
                _dotRoundSpr.enabled = true;
                _dotRoundAni.Play();
            }

            if (i + 1 < textList.Count) {
                _nextObj.SetActive(true);
                _canBubbleClick = true;
                while (_isBubbleClick == false) {
                    yield return null;
                }
            }
        }
        is_btn_click = false;
        // The collider comes back only after all text lines, so the control cannot be pressed
        // before the guide reaches that point.
        dataSaveCollider.enabled = true;

        UIButtonEvent.Get(dataSaveTr.gameObject).AddClickEvent(() => {
            is_btn_click = true;
        }).oneShot = true;

        while (is_btn_click == false) {
            yield return null;
        }
        _dotRoundSpr.enabled = false;
        _dotRoundAni.Stop();

        dataSaveTr.SetParent(dataSaveParentTr);
        NGUITools.MarkParentAsChanged(dataSaveTr.gameObject);

        yield return new WaitForSeconds(0.5f);

        // 플랫폼에서, 구글 로그인 자동 동기화 토글을 누르고 데이터 대조후 동기화로 하기를 눌러주세요.
        var popup_platform = UIPopupBase.CurrentPopup() as UIPopupPlatform;
        popup_platform.IsKeyBackUsed = false;

        Transform autoSyncTr = popup_platform.autoSyncTr;
        Transform autoSyncParentTr = autoSyncTr.parent;
        // Every collider under the auto-sync block, inactive ones included, stays off until the
        // last text line.
        BoxCollider2D[] boxColliders = autoSyncTr.GetComponentsInChildren<BoxCollider2D>(true);
        for (int i = 0; i < boxColliders.Length; ++i) {
            boxColliders[i].enabled = false;
        }

        textList = dataManager.GetHowBackupTextListByGoup(++text_group_id);
        for (int i = 0; i < textList.Count; ++i) {
            _isSkip = false;
            _canBubbleClick = false;
            _isBubbleClick = false;
            _nextObj.SetActive(false);
            yield return TextAnimationProc(textList[i].Desc);

            // The first line highlights auto-sync with a fixed 420x90 highlight. The last line
            // hides it, restores the colliders and puts the block back. Unlike the earlier groups,
            // Next is awaited after every line, the last one included.
            if (0 == i) {
                autoSyncTr.SetParent(_popupTr);
                NGUITools.MarkParentAsChanged(autoSyncTr.gameObject);
                _dotRoundTr.position = autoSyncTr.position;
                _dotRoundSpr.SetDimensions(420, 90);
                _dotRoundSpr.enabled = true;
                _dotRoundAni.Play();
            }
            else if (i + 1 == textList.Count) {
                _dotRoundSpr.enabled = false;
                _dotRoundAni.Stop();
                for (int j = 0; j < boxColliders.Length; ++j) {
                    boxColliders[j].enabled = true;
                }
                autoSyncTr.SetParent(autoSyncParentTr);
                NGUITools.MarkParentAsChanged(autoSyncTr.gameObject);
            }

            _nextObj.SetActive(true);
            _canBubbleClick = true;
            while (_isBubbleClick == false) {
                yield return null;
            }
        }

        // Undoes the setup: hides the popup, restores depths and position and destroys the panel.
        // It then clears _isTutorialOn and records progress.
        _popup.SetActive(false);
        for (int i = 0; i < arr_chef_sprite.Length; ++i) {
            arr_chef_sprite[i].depth -= 50;
        }
        dot_panel.depth -= 10000;
        _popup.transform.localPosition = Vector3.zero;
        Destroy(pop_panel);
        pop_panel = null;

        _isTutorialOn = false;
        //튜토리얼 종료
        UnitySingleton<AppManager>.Instance.SetTutorialIndex();
        UnitySingleton<AppManager>.Instance.UserInfoSave();

        yield break;
    }

    //======================================================================================//
    // 리본 모으는 방법 튜토리얼 연출
    public IEnumerator TutorialRibbonProc() {
        _isTutorialOn = true;
        DataManager dataManager = UnitySingleton<DataManager>.Instance;
        UISprite bgSprite = _popupTr.Find("BG").GetComponent<UISprite>();
        BoxCollider2D bgCollider = bgSprite.gameObject.AddComponent<BoxCollider2D>();
        bgSprite.height = 2500;
        NGUITools.UpdateWidgetCollider(bgSprite.gameObject);        // 콜라이더 사이즈 조정

        // The bubble is resized to 350 high and moved to local y 475. Its collider is updated to
        // match.
        UISprite _bobble_spr = _bubbleAni.GetComponent<UISprite>();
        if(_bobble_spr != null) {
            _bobble_spr.height = 350;
            _bobble_spr.transform.SetLocalPositionY(475f);
            NGUITools.UpdateWidgetCollider(_bobble_spr.gameObject);
        }

        UI2DSprite[] arr_chef_sprite = _chefAnimator.GetComponentsInChildren<UI2DSprite>(true);

        for (int i = 0; i < arr_chef_sprite.Length; ++i) {
            arr_chef_sprite[i].depth += 50;
        }

        UIPanel pop_panel = _popup.GetComponent<UIPanel>();
        if (null == pop_panel) {
            pop_panel = _popup.gameObject.AddComponent<UIPanel>();
        }

        UIPanel dot_panel = _dotRoundTr.parent.GetComponent<UIPanel>();
        if (null != dot_panel) {
            dot_panel.depth += 10000;
        }

        _popup.SetActive(true);
        _popup.transform.localPosition = new Vector3(0f, -350f);
        pop_panel.depth = 10000;
        pop_panel.ParentHasChanged();

        UICookingTower tower = UICookingTower.Instance;
        UICookStore first_cook_store = tower.FirstCookeStore;

        //해당 요리점 카메라 포커싱 줌인
        tower.SetCameraZoomInFocus(first_cook_store, 0.25f);

        int text_group_id = 0;
        List<ExportHowRibbonText> textList = null;

        // 매장 우측에 보이는 리본을 터치하면
        textList = dataManager.GetHowRibbonTextListByGoup(++text_group_id);
        for (int i = 0; i < textList.Count; ++i) {
            _isSkip = false;
            _canBubbleClick = false;
            _isBubbleClick = false;
            _nextObj.SetActive(false);
            yield return TextAnimationProc(textList[i].Desc);

            if (i + 1 < textList.Count) {
                _canBubbleClick = true;
                _nextObj.SetActive(true);
                while (_isBubbleClick == false) {
                    yield return null;
                }
            }
        }

        Transform ribbonTr = first_cook_store.ui_ribbon.transCache;
        Vector3 ribbonPosWorld = ribbonTr.position;
        Transform ribbonParentTr = ribbonTr.parent;
        BoxCollider2D ribbonCollider = first_cook_store.ui_ribbon.boxCollider;
       
        UICameraDrag camera_drag = ribbonTr.GetComponent<UICameraDrag>();
        // Camera dragging on the ribbon is turned off while it is highlighted and turned back on
        // after the tap.
        if (null != camera_drag) {
            camera_drag.enabled = false;
        }

        // The ribbon's world position is passed through screen space from the tower camera to
        // targetCamera. This keeps it on the same screen spot once it is under the popup.
        Vector3 screen_pos = tower.camera_cache.WorldToScreenPoint(ribbonPosWorld);
        ribbonTr.position = tower.targetCamera.ScreenToWorldPoint(screen_pos);
        ribbonTr.SetParent(_popupTr);
        NGUITools.MarkParentAsChanged(ribbonTr.gameObject);
        SetFingerAnimation(true, ribbonTr.position);

        bool is_btn_click = false;
        UIButtonEvent.Get(ribbonTr.gameObject).AddClickEvent(() => {
            is_btn_click = true;
        }).oneShot = true;

        while (is_btn_click == false) {
            yield return null;
        }

        if(null != camera_drag) {
            camera_drag.enabled = true;
        }
        // The collider is enabled and the original world position is restored before the ribbon
        // goes back to its old parent.
        ribbonCollider.enabled = true;
        ribbonTr.position = ribbonPosWorld;
        ribbonTr.SetParent(ribbonParentTr);
        NGUITools.MarkParentAsChanged(ribbonTr.gameObject);
        SetFingerAnimation(false, Vector3.zero);
        // Chef and bubble are hidden while the ribbon popup is up. They are shown again after the
        // play button is pressed.
        _chefAnimator.gameObject.SetActive(false);
        _bubbleAni.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.5f);

        // 시식해보기 버튼을 누르면 요리점을 시식합니다.
        var popup_ribbon = UIPopupBase.CurrentPopup() as UIPopupRibbon;
        popup_ribbon.IsKeyBackUsed = false;

        Transform playBtnTr = popup_ribbon.ButtonPlay.transform;
        Transform playBtnParentTr = playBtnTr.parent;
        playBtnTr.SetParent(_popupTr);
        NGUITools.MarkParentAsChanged(playBtnTr.gameObject);
        SetFingerAnimation(true, playBtnTr.position);

        is_btn_click = false;
        UIButtonEvent.Get(playBtnTr.gameObject).AddClickEvent(() => {
            is_btn_click = true;
        }).oneShot = true;

        while (is_btn_click == false) {
            yield return null;
        }
        playBtnTr.SetParent(playBtnParentTr);
        NGUITools.MarkParentAsChanged(playBtnTr.gameObject);
        SetFingerAnimation(false, Vector3.zero);
        _chefAnimator.gameObject.SetActive(true);
        _bubbleAni.gameObject.SetActive(true);

        _popup.SetActive(false);
        for (int i = 0; i < arr_chef_sprite.Length; ++i) {
            arr_chef_sprite[i].depth -= 50;
        }
        dot_panel.depth -= 10000;
        _popup.transform.localPosition = Vector3.zero;
        Destroy(pop_panel);
        pop_panel = null;

        _isTutorialOn = false;
        //튜토리얼 종료
        UnitySingleton<AppManager>.Instance.SetTutorialIndex();
        UnitySingleton<AppManager>.Instance.UserInfoSave();

        yield break;
    }

    /// <summary>
    /// Types a line the same way as TutorialProc, with the chef talking meanwhile. It always ends
    /// with the full text and the chef idle, even when cut short by _isSkip.
    /// </summary>
    private IEnumerator TextAnimationProc(string msg_text) {
        _chefAnimator.SetBool(_chefAniParam, true);
        _bubbleAni.Play();

        int currentIndex = 0;
        int msg_length = msg_text.Length;
        while (currentIndex < msg_length && _isSkip == false) {
            NGUIText.ParseSymbol(msg_text, ref currentIndex);
            _message.text = msg_text.Substring(0, currentIndex);
            currentIndex++;
            yield return null;
        }

        _message.text = msg_text;
        _chefAnimator.SetBool(_chefAniParam, false);
    }

    /// <summary>
    /// Shows only the finger. The circle is always turned off. When enabled, the finger sits 0.05
    /// right and 0.03 below the given world position.
    /// </summary>
    private void SetFingerAnimation(bool is_enable, Vector3 pos) {
        _fingerCircle.enabled = false;
        _fingerCircleAni.Stop();
        _fingerSpr.enabled = is_enable;
        if (is_enable == true) {
            _fingerTr.position = pos + new Vector3(0.05f, -0.03f);
            _fingerAni.Play();
        }
        else {
            _fingerAni.Stop();
        }
    }

    /// <summary>
    /// The reverse of SetFingerAnimation. It shows only the circle, placed exactly at the given
    /// world position, and always turns the finger off.
    /// </summary>
    private void SetCircleAnimation(bool is_enable, Vector3 pos) {
        _fingerSpr.enabled = false;
        _fingerAni.Stop();
        _fingerCircle.enabled = is_enable;
        if (is_enable == true) {
            _fingerTr.position = pos;
            _fingerCircleAni.Play();
        }
        else {
            _fingerCircleAni.Stop();
        }
    }
}
