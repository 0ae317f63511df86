/*
 * Plays the win celebration for one of three card decks. The current deck picks the Alice root,
 * the Oz root or the default curtain root, sets that root's Animator integer ResultFlow to 1, and
 * starts a matching entrance coroutine. The default path tints a 9×9 curtain grid, shuffles the
 * guest pool and lifts five guests into a row one after another. The Oz path places four shuffled
 * figures in a row with staggered starts, and the Alice path runs two figures to the right until
 * _isProcess is cleared. Each running coroutine is kept in a field so GuestOffProc can stop it,
 * and StopGameWin either hides everything at once or sets ResultFlow to 2, waits out the exit clip
 * and then hides the roots.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class GameWin : UnitySingleton<GameWin>
{
    /// <summary>
    /// Three alternative roots. StartGameWin shows only the one that matches the current deck, and
    /// every stop path hides all three.
    /// </summary>
    GameObject _gameWinObj = null;
    GameObject _gameWin_AliceObj = null;
    GameObject _gameWin_OzObj = null;

    /// <summary>
    /// Animators of those roots, driven through the one integer parameter hashed into _paramId: 1
    /// on start, 2 on stop.
    /// </summary>
    Animator _animator = null;
    Animator _gameWin_AliceAnimator = null;
    Animator _gameWin_OzAnimator = null;

    int _paramId = 0;

    /// <summary>
    /// Figure pools set from outside. _guests needs at least five entries and _oz at least four,
    /// because the entrance coroutines read that many shuffled indices. The Alice path uses entries
    /// 0 and 1 of _alice.
    /// </summary>
    public CookGuest[] _guests = null;
    public CookGuest[] _alice = null;
    public CookGuest[] _oz = null;

    // 바른 손님
    IEnumerator _guestProc = null;
    /// <summary>
    /// Handles of started coroutines, kept so GuestOffProc can stop whichever are still alive. Each
    /// coroutine sets its own field back to null when it finishes.
    /// </summary>
    IEnumerator _oneProc = null;
    IEnumerator _twoProc = null;
    IEnumerator _threeProc = null;
    IEnumerator _fourProc = null;
    IEnumerator _fiveProc = null;

    // 앨리스
    IEnumerator _aliceProc = null;
    IEnumerator _rabbitRunProc = null;
    IEnumerator _aliceRunProc = null;

    // 오즈
    IEnumerator _ozProc = null;
    IEnumerator _ozOneProc = null;
    IEnumerator _ozTwoProc = null;
    IEnumerator _ozThreeProc = null;
    IEnumerator _ozFourProc = null;

    /// <summary>
    /// Guest row positions are built on the first default win and reused afterwards, so the top
    /// anchor's y is read only that once.
    /// </summary>
    List<Vector3> _startPos = null; 
    List<Vector3> _endPos = null;

    Vector3 _aliceStartPos = Vector3.zero;
    Vector3 _aliceEndPos = Vector3.zero;

    List<Vector3> _ozStartPos = null;
    List<Vector3> _ozEndPos = null;


    /// <summary>
    /// _selectList holds the five guest indices picked for this run, and GuestOffProc hides exactly
    /// those. _randomList is the shrinking pool both shuffles draw from, and it is cleared before
    /// each use.
    /// </summary>
    List<int> _selectList = new List<int>();
    List<int> _randomList = new List<int>();
    List<int> _ozSelectList = new List<int>();

    // 커튼색상
    List<UI2DSprite> _color1SprList = new List<UI2DSprite>();
    List<UI2DSprite> _color2SprList = new List<UI2DSprite>();
    List<UI2DSprite> _color3SprList = new List<UI2DSprite>();

    /// <summary>
    /// True from StartGameWin until StopGameWin; the two Alice run loops poll it to know when to
    /// end.
    /// </summary>
    bool _isProcess = false;

    protected override void Init()
    {

        // transform.Find returns null for a missing child, so a renamed child makes the
        // .gameObject access throw here.
        _gameWinObj = transform.Find("GameWin").gameObject;
        _animator = _gameWinObj.GetComponent<Animator>();

        _gameWin_AliceObj = transform.Find("GameWin_Alice").gameObject;
        _gameWin_AliceAnimator = _gameWin_AliceObj.GetComponent<Animator>();
        _gameWin_OzObj = transform.Find("GameWin_oz").gameObject;
        _gameWin_OzAnimator = _gameWin_OzObj.GetComponent<Animator>();

        // Hashing once lets every later SetInteger call skip the string lookup.
        _paramId = Animator.StringToHash("ResultFlow");

        string rowName = "GameWinCurtain_Row0";
        string curtainName = "Curtain0";
        string strRow = string.Empty;
        string strCur = string.Empty;

        Transform backTrans = _gameWinObj.transform.Find("Root");

        // 커튼단계별 스프라이트 준비
        for (int i = 0; i < 9; i++)
        {
            // For i = 3 and j = 5 the lookup path is Root/GameWinCurtain_Row03/Curtain05.
            strRow = string.Format("{0}{1}", rowName, i);
            for (int j = 0; j < 9; j++)
            {
                strCur = string.Format("{0}{1}", curtainName, j);

                // Checkerboard split of the 9×9 grid. Even row with even column goes to band 3 (25
                // sprites), odd row with even column to band 2 (20), and any odd column to band 1
                // (36).
                if (i % 2 == 0)
                {
                    if (j % 2 == 0)
                        _color3SprList.Add(backTrans.Find(string.Format("{0}/{1}", strRow, strCur)).GetComponent<UI2DSprite>());
                    else
                        _color1SprList.Add(backTrans.Find(string.Format("{0}/{1}", strRow, strCur)).GetComponent<UI2DSprite>());
                }
                else
                {
                    if (j % 2 == 0)
                        _color2SprList.Add(backTrans.Find(string.Format("{0}/{1}", strRow, strCur)).GetComponent<UI2DSprite>());
                    else
                        _color1SprList.Add(backTrans.Find(string.Format("{0}/{1}", strRow, strCur)).GetComponent<UI2DSprite>());
                }
            }
        }
    }

    private void Start()
    {
        // Every figure starts hidden in state None. OrderDepth follows array position (10, 20, 30
        // …), and each pool restarts at 10.
        for (int i = 0; i < _guests.Length; i++)
        {
            _guests[i].OrderDepth = 10 * (i + 1);
            _guests[i].SetGuestState(CookGuest.GuestState.None);

            _guests[i].gameObject.SetActive(false);
        }

        for(int i=0; i < _alice.Length; i++)
        {
            _alice[i].OrderDepth = 10 * (i + 1);
            _alice[i].SetGuestState(CookGuest.GuestState.None);

            _alice[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < _oz.Length; i++)
        {
            _oz[i].OrderDepth = 10 * (i + 1);
            _oz[i].SetGuestState(CookGuest.GuestState.None);

            _oz[i].gameObject.SetActive(false);
        }
    }

    public void StartGameWin()
    {
        _isProcess = true;

        // The stored deck value is cast to CARD_DECK_KIND; any kind other than ALICE or OZ takes
        // the default curtain-and-guest path.
        switch ((CARD_DECK_KIND)UnitySingleton<AppManager>.Instance.UserItem.currentCardDeck)
        {
            case CARD_DECK_KIND.ALICE:
                _gameWin_AliceObj.SetActive(true);
                _gameWin_AliceAnimator.SetInteger(_paramId, 1);

                _aliceProc = AliceOnProc();
                StartCoroutine(_aliceProc);
                break;
            case CARD_DECK_KIND.OZ:
                _gameWin_OzObj.SetActive(true);
                _gameWin_OzAnimator.SetInteger(_paramId, 1);

                _ozProc = OzOnProc();
                StartCoroutine(_ozProc);
                break;
            default:
                _gameWinObj.SetActive(true);
                _animator.SetInteger(_paramId, 1);

                _guestProc = GuestOnProc();
                StartCoroutine(_guestProc);
                break;
        }
    }

    /// <summary>
    /// forced stops the character coroutines, hides the characters and hides the roots at once.
    /// A normal stop plays the out animation first and then hides the roots.
    /// </summary>
    public void StopGameWin(bool forced = false)
    {
        // Cleared first so the Alice run loops stop moving on either stop path.
        _isProcess = false;

        if (forced)
        {
            // StartCoroutine runs GuestOffProc up to its first yield right away, so all coroutines
            // are stopped and figures hidden before the roots below are switched off.
            StartCoroutine(GuestOffProc());

            if (_gameWinObj.activeSelf == true)
                _gameWinObj.SetActive(false);

            if (_gameWin_AliceObj.activeSelf == true)
                _gameWin_AliceObj.SetActive(false);

            if (_gameWin_OzObj.activeSelf == true)
                _gameWin_OzObj.SetActive(false);
        }
        else
        {
            StartCoroutine(GameWinStopProc());
        }
    }
    
    IEnumerator OzOnProc()
    {
        // Positions are built once. For four figures x runs -0.27, -0.09, 0.09, 0.27, and start
        // and end share the same point just above the top anchor.
        if (_ozStartPos == null)
        {
            float initX = -0.27f;

            _ozStartPos = new List<Vector3>();
            _ozEndPos = new List<Vector3>();

            for (int i = 0; i < _oz.Length; i++)
            {
                _ozStartPos.Add(new Vector3(initX, UnitySingleton<CardManager>.Instance.NewUITopPosTransform.position.y + 0.0002f, 0f));
                _ozEndPos.Add(new Vector3(initX, UnitySingleton<CardManager>.Instance.NewUITopPosTransform.position.y + 0.0002f, 0f));

                initX += 0.18f;
            }
        }

        _ozSelectList.Clear();
        _randomList.Clear();

        for (int i = 0; i < _oz.Length; i++)
            _randomList.Add(i);

        int rndIndex = 0;

        // Each pass picks a random remaining index and removes it, so _ozSelectList becomes a
        // permutation of all _oz indices; only its first four entries are used.
        for (int i = 0; i < _oz.Length; i++)
        {
            rndIndex = Random.Range(0, _randomList.Count);
            _ozSelectList.Add(_randomList[rndIndex]);
            _randomList.RemoveAt(rndIndex);
        }

        // All four start in the same frame. The staggering comes from the waits inside the Two,
        // Three and Four coroutines (0.1, 0.2 and 0.3 s).
        _ozOneProc = OzOneProc();
        _ozTwoProc = OzTwoProc();
        _ozThreeProc = OzThreeProc();
        _ozFourProc = OzFourProc();

        StartCoroutine(_ozOneProc);
        StartCoroutine(_ozTwoProc);
        StartCoroutine(_ozThreeProc);
        StartCoroutine(_ozFourProc);

        // Nulled before ending so GuestOffProc skips this finished coroutine.
        _ozProc = null;
        yield break;
    }

    IEnumerator OzOneProc()
    {
        // fs advances 5 per second, so the move takes about 0.2 s. Vector3.Lerp clamps fs above 1,
        // and the final assignment snaps to the exact end.
        float fs = 0f;
        float speed = 5f;

        int index = _ozSelectList[0];

        _oz[index].transCache.position = _ozStartPos[0];
        _oz[index].gameObject.SetActive(true);
        _oz[index].SetSpeed(1f);
        // The dance is set before the move so the figure animates from its first visible frame.
        _oz[index].SetAniPlay(CookGuest.AnimationState.Dance, 0f);
        _oz[index].SetAniState(CookGuest.AnimationState.Dance);

        while (fs < 1f)
        {
            fs += (Time.deltaTime * speed);

            _oz[index].transCache.position = Vector3.Lerp(_ozStartPos[0], _ozEndPos[0], fs);

            yield return null;
        }

        _oz[index].transCache.position = _ozEndPos[0];

        _ozOneProc = null;
    }

    IEnumerator OzTwoProc()
    {
        float fs = 0f;
        float speed = 5f;

        int index = _ozSelectList[1];

        _oz[index].transCache.position = _ozStartPos[1];
        _oz[index].gameObject.SetActive(true);
        _oz[index].SetSpeed(1f);
        // The second argument alternates across the four figures: One and Three pass 0, Two and
        // Four pass 0.5.
        _oz[index].SetAniPlay(CookGuest.AnimationState.Dance, 0.5f);
        _oz[index].SetAniState(CookGuest.AnimationState.Dance);

        // Waits 0.1 s of frame time before moving, then resets fs for the move itself.
        while (fs < 0.1f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        fs = 0f;

        while (fs < 1f)
        {
            fs += (Time.deltaTime * speed);

            _oz[index].transCache.position = Vector3.Lerp(_ozStartPos[1], _ozEndPos[1], fs);

            yield return null;
        }

        _oz[index].transCache.position = _ozEndPos[1];

        _ozTwoProc = null;
    }

    IEnumerator OzThreeProc()
    {
        float fs = 0f;
        float speed = 5f;

        int index = _ozSelectList[2];

        _oz[index].transCache.position = _ozStartPos[2];
        _oz[index].gameObject.SetActive(true);
        _oz[index].SetSpeed(1f);
        _oz[index].SetAniPlay(CookGuest.AnimationState.Dance, 0f);
        _oz[index].SetAniState(CookGuest.AnimationState.Dance);

        // A 0.2 s delay, one step after OzTwoProc.
        while (fs < 0.2f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        fs = 0f;

        while (fs < 1f)
        {
            fs += (Time.deltaTime * speed);

            _oz[index].transCache.position = Vector3.Lerp(_ozStartPos[2], _ozEndPos[2], fs);

            yield return null;
        }

        _oz[index].transCache.position = _ozEndPos[2];

        _ozThreeProc = null;
    }

    IEnumerator OzFourProc()
    {
        float fs = 0f;
        float speed = 5f;

        int index = _ozSelectList[3];

        _oz[index].transCache.position = _ozStartPos[3];
        _oz[index].gameObject.SetActive(true);
        _oz[index].SetSpeed(1f);
        _oz[index].SetAniPlay(CookGuest.AnimationState.Dance, 0.5f);
        _oz[index].SetAniState(CookGuest.AnimationState.Dance);

        // A 0.3 s delay, the last of the four.
        while (fs < 0.3f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        fs = 0f;

        while (fs < 1f)
        {
            fs += (Time.deltaTime * speed);

            _oz[index].transCache.position = Vector3.Lerp(_ozStartPos[3], _ozEndPos[3], fs);

            yield return null;
        }

        _oz[index].transCache.position = _ozEndPos[3];

        _ozFourProc = null;
    }


    IEnumerator AliceOnProc()
    {
        // Both figures start at x = -1, just above the top anchor.
        _aliceStartPos = new Vector3(-1f, UnitySingleton<CardManager>.Instance.NewUITopPosTransform.position.y + 0.0002f, 0f);
        _aliceEndPos = new Vector3(0.5f, UnitySingleton<CardManager>.Instance.NewUITopPosTransform.position.y + 0.0002f, 0f);

        // The rabbit goes first, and Alice follows from the same spot after one second. At 0.4
        // units per second the rabbit is then about 0.4 units ahead, near x = -0.6.
        _rabbitRunProc = RabbitRunProc();
        StartCoroutine(_rabbitRunProc);

        float fs = 0f;

        while (fs < 1f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        _aliceRunProc = AliceRunProc();
        StartCoroutine(_aliceRunProc);
    }

    IEnumerator AliceRunProc()
    {
        _alice[0].gameObject.SetActive(true);
        _alice[0].transCache.position = _aliceStartPos;
        _alice[0].SetAniState(CookGuest.AnimationState.Run);

        float speed = 0.4f;

        // Moves 0.4 units per second to the right with no end point, until _isProcess turns false
        // or GuestOffProc stops the coroutine.
        while (_isProcess)
        {
            _alice[0].transCache.Translate(Vector3.right * speed * Time.deltaTime);
            yield return null;
        }
    }

    IEnumerator RabbitRunProc()
    {
        // Uses the second pool entry; AliceRunProc uses the first.
        _alice[1].gameObject.SetActive(true);
        _alice[1].transCache.position = _aliceStartPos;
        _alice[1].SetAniState(CookGuest.AnimationState.Run);

        float speed = 0.4f;

        while (_isProcess)
        {
            _alice[1].transCache.Translate(Vector3.right * speed * Time.deltaTime);
            yield return null;
        }
    }

    IEnumerator GuestOnProc()
    {
        // 커튼색상
        Color frontCurtain = UnitySingleton<DataManager>.Instance.GetCurtainColor((TABLE_KIND)UnitySingleton<AppManager>.Instance.UserItem.currentTable, 1);
        for (int i = 0; i < _color1SprList.Count; i++)
            _color1SprList[i].color = frontCurtain;

        // The three bands take colours 1, 2 and 3 of the current table, fetched again on every
        // win.
        Color middleCurtain = UnitySingleton<DataManager>.Instance.GetCurtainColor((TABLE_KIND)UnitySingleton<AppManager>.Instance.UserItem.currentTable, 2);
        for (int i = 0; i < _color2SprList.Count; i++)
            _color2SprList[i].color = middleCurtain;

        Color backCurtain = UnitySingleton<DataManager>.Instance.GetCurtainColor((TABLE_KIND)UnitySingleton<AppManager>.Instance.UserItem.currentTable, 3);
        for (int i = 0; i < _color3SprList.Count; i++)
            _color3SprList[i].color = backCurtain;

        // init position
        if (_startPos == null)
        {
            _startPos = new List<Vector3>();
            _endPos = new List<Vector3>();

            // Five slots at x -0.3, -0.15, 0, 0.15, 0.3. Each guest rises from 0.1 below the top
            // anchor to just above it.
            float initX = -0.3f;

            for (int i = 0; i < 5; i++)
            {
                _startPos.Add(new Vector3(initX, UnitySingleton<CardManager>.Instance.NewUITopPosTransform.position.y - 0.1f, 0f));
                _endPos.Add(new Vector3(initX, UnitySingleton<CardManager>.Instance.NewUITopPosTransform.position.y + 0.0002f, 0f));

                initX += 0.15f;
            }
        }

        _selectList.Clear();
        _randomList.Clear();

        for (int i = 0; i < _guests.Length; i++)
            _randomList.Add(i);

        int rndIndex = 0;

        // Draws five distinct guest indices without replacement; the rest of the pool stays
        // hidden.
        for (int i = 0; i < 5; i++)
        {
            rndIndex = Random.Range(0, _randomList.Count);
            _selectList.Add(_randomList[rndIndex]);
            _randomList.RemoveAt(rndIndex);
        }

        float fs = 0f;

        _oneProc = OneProc();
        _twoProc = TwoProc();
        _threeProc = ThreeProc();
        _fourProc = FourProc();
        _fiveProc = FiveProc();

        // Guests enter in slot order 0 to 4, each 0.1 s after the previous one, timed by this
        // coroutine's own waits.
        StartCoroutine(_oneProc);

        while (fs < 0.1f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        fs = 0f;

        StartCoroutine(_twoProc);

        while (fs < 0.1f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        fs = 0f;

        StartCoroutine(_threeProc);

        while (fs < 0.1f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        fs = 0f;

        StartCoroutine(_fourProc);

        while (fs < 0.1f)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        StartCoroutine(_fiveProc);

        // Nulled after the last start so GuestOffProc no longer stops this sequencer.
        _guestProc = null;
    }

    IEnumerator OneProc()
    {
        float fs = 0f;
        float speed = 5f;

        int index = _selectList[0];

        _guests[index].transCache.position = _startPos[0];
        _guests[index].gameObject.SetActive(true);

        // The step size starts at 5 and falls by 4 per second, so the rise eases out: fs = 5t −
        // 2t², which reaches 1 after about 0.22 s, when speed is about 4.1.
        while (fs < 1f)
        {
            fs += Time.deltaTime * speed;
            speed -= (Time.deltaTime * 4f);

            _guests[index].transCache.position = Vector3.Lerp(_startPos[0], _endPos[0], fs);

            yield return null;
        }

        _guests[index].transCache.position = _endPos[0];

        // The jump starts only once the guest sits exactly in its slot.
        _guests[index].SetAniState(CookGuest.AnimationState.Jump);

        _oneProc = null;
    }

    IEnumerator TwoProc()
    {
        float fs = 0f;
        float speed = 5f;

        // Same eased rise as OneProc, for slot 1.
        int index = _selectList[1];

        _guests[index].transCache.position = _startPos[1];
        _guests[index].gameObject.SetActive(true);

        while (fs < 1f)
        {
            fs += Time.deltaTime * speed;
            speed -= (Time.deltaTime * 4f);

            _guests[index].transCache.position = Vector3.Lerp(_startPos[1], _endPos[1], fs);

            yield return null;
        }

        _guests[index].transCache.position = _endPos[1];

        _guests[index].SetAniState(CookGuest.AnimationState.Jump);

        _twoProc = null;
    }

    IEnumerator ThreeProc()
    {
        float fs = 0f;
        float speed = 5f;

        // Slot 2, the middle of the row at x = 0.
        int index = _selectList[2];

        _guests[index].transCache.position = _startPos[2];
        _guests[index].gameObject.SetActive(true);

        while (fs < 1f)
        {
            fs += Time.deltaTime * speed;
            speed -= (Time.deltaTime * 4f);

            _guests[index].transCache.position = Vector3.Lerp(_startPos[2], _endPos[2], fs);

            yield return null;
        }

        _guests[index].transCache.position = _endPos[2];

        _guests[index].SetAniState(CookGuest.AnimationState.Jump);

        _threeProc = null;
    }

    IEnumerator FourProc()
    {
        float fs = 0f;
        float speed = 5f;

        // Slot 3, started 0.3 s after slot 0.
        int index = _selectList[3];

        _guests[index].transCache.position = _startPos[3];
        _guests[index].gameObject.SetActive(true);

        while (fs < 1f)
        {
            fs += Time.deltaTime * speed;
            speed -= (Time.deltaTime * 4f);

            _guests[index].transCache.position = Vector3.Lerp(_startPos[3], _endPos[3], fs);

            yield return null;
        }

        _guests[index].transCache.position = _endPos[3];

        _guests[index].SetAniState(CookGuest.AnimationState.Jump);

        _fourProc = null;
    }

    IEnumerator FiveProc()
    {
        float fs = 0f;
        float speed = 5f;

        // Slot 4, the rightmost, started last.
        int index = _selectList[4];

        _guests[index].transCache.position = _startPos[4];
        _guests[index].gameObject.SetActive(true);

        while (fs < 1f)
        {
            fs += Time.deltaTime * speed;
            speed -= (Time.deltaTime * 4f);

            _guests[index].transCache.position = Vector3.Lerp(_startPos[4], _endPos[4], fs);

            yield return null;
        }

        _guests[index].transCache.position = _endPos[4];

        _guests[index].SetAniState(CookGuest.AnimationState.Jump);

        _fiveProc = null;
    }

    IEnumerator GuestOffProc()
    {
        // Stops every stored coroutine that is still running; finished ones have nulled their
        // fields and are skipped.
        if (_guestProc != null)
        {
            StopCoroutine(_guestProc);
            _guestProc = null;
        }

        if (_oneProc != null)
        {
            StopCoroutine(_oneProc);
            _oneProc = null;
        }

        if (_twoProc != null)
        {
            StopCoroutine(_twoProc);
            _twoProc = null;
        }

        if (_threeProc != null)
        {
            StopCoroutine(_threeProc);
            _threeProc = null;
        }

        if (_fourProc != null)
        {
            StopCoroutine(_fourProc);
            _fourProc = null;
        }

        if (_fiveProc != null)
        {
            StopCoroutine(_fiveProc);
            _fiveProc = null;
        }

        if (_aliceProc != null)
        {
            StopCoroutine(_aliceProc);
            _aliceProc = null;
        }

        if (_aliceRunProc != null)
        {
            StopCoroutine(_aliceRunProc);
            _aliceRunProc = null;
        }

        if (_rabbitRunProc != null)
        {
            StopCoroutine(_rabbitRunProc);
            _rabbitRunProc = null;
        }

        if (_ozProc != null)
        {
            StopCoroutine(_ozProc);
            _ozProc = null;
        }

        if (_ozOneProc != null)
        {
            StopCoroutine(_ozOneProc);
            _ozOneProc = null;
        }

        if (_ozTwoProc != null)
        {
            StopCoroutine(_ozTwoProc);
            _ozTwoProc = null;
        }

        if (_ozThreeProc != null)
        {
            StopCoroutine(_ozThreeProc);
            _ozThreeProc = null;
        }

        if (_ozFourProc != null)
        {
            StopCoroutine(_ozFourProc);
            _ozFourProc = null;
        }

        // Picks the set to hide with the same deck switch StartGameWin used. On the default path
        // only the five guests shown this run are hidden.
        switch ((CARD_DECK_KIND)UnitySingleton<AppManager>.Instance.UserItem.currentCardDeck)
        {
            case CARD_DECK_KIND.ALICE:
                for (int i = 0; i < _alice.Length; i++)
                    _alice[i].gameObject.SetActive(false);
                break;
            case CARD_DECK_KIND.OZ:
                for (int i = 0; i < _oz.Length; i++)
                    _oz[i].gameObject.SetActive(false);
                break;
            default:
                for (int i = 0; i < _selectList.Count; i++)
                    _guests[_selectList[i]].gameObject.SetActive(false);
                break;
        }

        // The single yield makes this a coroutine; all the work above finishes inside the
        // StartCoroutine call.
        yield return null;
    }

    /// <summary>
    /// Reads the clip length one frame after setting the parameter, taking the state the Animator
    /// is moving to when it is in a transition, so the wait follows the out clip.
    /// </summary>
    IEnumerator GameWinStopProc()
    {
        // Figures vanish at once, while the root keeps showing its exit animation.
        StartCoroutine(GuestOffProc());

        AnimatorStateInfo? info = null;
        Animator anim = null;

        switch ((CARD_DECK_KIND)UnitySingleton<AppManager>.Instance.UserItem.currentCardDeck)
        {
            case CARD_DECK_KIND.ALICE:
                _gameWin_AliceAnimator.SetInteger(_paramId, 2);
                anim = _gameWin_AliceAnimator;
                break;
            case CARD_DECK_KIND.OZ:
                _gameWin_OzAnimator.SetInteger(_paramId, 2);
                anim = _gameWin_OzAnimator;
                break;
            default:
                _animator.SetInteger(_paramId, 2);
                anim = _animator;
                break;
        }

        yield return null;

        info = anim.IsInTransition(0) ? anim.GetNextAnimatorStateInfo(0) : anim.GetCurrentAnimatorStateInfo(0);

        float fs = 0f;

        // Waits the clip length in seconds. For example, a 1.5 s clip keeps the root visible for
        // about 1.5 s after the one-frame delay.
        while (fs < info.Value.length)
        {
            fs += Time.deltaTime;
            yield return null;
        }

        // All three roots are hidden regardless of deck, the same end state as a forced stop.
        if (_gameWinObj.activeSelf == true)
            _gameWinObj.SetActive(false);

        if (_gameWin_AliceObj.activeSelf == true)
            _gameWin_AliceObj.SetActive(false);

        if (_gameWin_OzObj.activeSelf == true)
            _gameWin_OzObj.SetActive(false);
    }
}
