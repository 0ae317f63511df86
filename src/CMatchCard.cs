/*
 * Drives one pooled memory-match card. InitEventCard skins and sizes it, then FlyingProc moves it
 * from the CardManager's flying position to its slot and reports CheckFlyingCount. A click that
 * passes OnClick's guards runs Rotate, which at its end plays a sound and hands the card to
 * CardManager.CheckCard. ShowProc and HintProc show the opposite face for five seconds and then
 * flip back. CorrectCard tints and shrinks the card and attaches a pooled mark, which CorrectOff
 * and ObjectOff release. _rotateProc is non-null while a tracked flip runs and blocks clicks, and
 * the sound and card managers are static and shared by all cards.
 */
using UnityEngine;

/// <summary>
/// 짜맞추기카드 오브젝트 클래스
/// </summary>

public class CMatchCard : CObject
{
	UISprite _front;
	UISprite _back;
	UISprite _shadow;
	UISprite _menu;
	Animation _ani;
	Transform _aniTransform;

	/// <summary>
	/// PlayAni plays index 0 and WaveAni plays index 1.
	/// </summary>
	string[] _aniName = new string[3] { "CardShake", "CardWave", "CardHintShake" };

	static Vector3 _forwardRot = Vector3.zero;
	static Vector3 _backRot = new Vector3(0, 180, 0);
	/// <summary>
	/// Peak scale reached at the midpoint of a flip; _smallSize is the resting scale of a solved
	/// card.
	/// </summary>
	static Vector3 _bigScale = new Vector3(1.7f, 1.7f, 1.7f);
	static Vector3 _normalScale = Vector3.one;
	static Vector3 _smallSize = new Vector3(0.9f, 0.9f, 0.9f);
	static Quaternion _forwardQuaternion = Quaternion.Euler(_forwardRot);
	static Quaternion _backwardQuaternion = Quaternion.Euler(_backRot);

	static Color _original = new Color(1f, 1f, 1f, 1f);
	/// <summary>
	/// Slightly grey tint given to both faces of a solved card and faded back by ColorChange.
	/// </summary>
	static Color _correct = new Color(0.9f, 0.9f, 0.9f, 1f);

	/// <summary>
	/// Rotate adds smoothDeltaTime times this value each frame, so a whole flip lasts about a
	/// seventh of a second.
	/// </summary>
	float _rotSpeed = 7;
	Vector3 _descPos;
	Quaternion _currentQuaternion;
	Quaternion _descQuaternion;
	/// <summary>
	/// Handle of the flip started by a click, a hint, ReturnCard or EditorCorrectCard; OnClick
	/// refuses clicks while it is set.
	/// </summary>
	System.Collections.IEnumerator _rotateProc;

	const string _tag = "Card";
	BoxCollider2D _collider;
	static SoundManager _soundManager;
	static CardManager _cardManager;
	/// <summary>
	/// Scale for the pooled O and X marks, relative to a card 176 pixels wide: x = 88 gives 0.5.
	/// </summary>
	Vector3 _scale;
	System.Collections.IEnumerator _correctProc;
	CardSuccess_O _successO;

	#region Properties
	public int _id { get; private set; }
	public CARD_STATUS _status { get; private set; }
	public bool _isCorrectCard { get; private set; }
	public bool _isHintCard { get; private set; }
	public System.Collections.IEnumerator _hinitProc { get; private set; }
	/// <summary>
	/// Position of this card among the dealt cards; OnClick compares it with the manager's first
	/// and second picks.
	/// </summary>
	public int _index { get; private set; }
	#endregion

	#region MonoBehaviour_Function
	public override void Awake()
	{
		base.Awake();
		_front = _transform.Find("Card/Front").GetComponent<UISprite>();
		_back = _transform.Find("Card/Back").GetComponent<UISprite>();
		_shadow = _transform.Find("Card/Shadow").GetComponent<UISprite>();
		_menu = _transform.Find("Card/Menu").GetComponent<UISprite>();
		_collider = _transform.GetComponent<BoxCollider2D>();
		// Animations move this child rather than the root, so the root keeps its slot position;
		// StopAni and StopHintAni put the child back at its rest pose.
		_aniTransform = _transform.Find(_tag);
		_ani = _aniTransform.GetComponent<Animation>();

		// 처음카드열때 사운드매니저와 카드매니저 연결
		if (null == _soundManager)
			_soundManager = UnitySingleton<SoundManager>.Instance;
		if (null == _cardManager)
			_cardManager = UnitySingleton<CardManager>.Instance;
	}

	/// <summary>
	/// Resets every per-use field because the card comes from a pool and may still hold state from
	/// an earlier round; x and y are the card's pixel width and height, and cardIndex picks both
	/// the back atlas and its sprite.
	/// </summary>
	public override CObject InitEventCard(Transform parent, Vector3 localPos, int id, int x, int y, int index, int cardIndex)
	{
		_isHintCard = false;
		_back.atlas = ResourceHelper.LoadResource<UIAtlas>(string.Format("Cards/{0}", cardIndex));
		_id = id;
		_back.spriteName = string.Format("{0}_back", cardIndex);
		_menu.spriteName = _cardManager.GetMatchMenuSprName(_id);
		_menu.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		_menu.MakePixelPerfect();
		// MakePixelPerfect gives the menu sprite its native size; if that is wider than 86 pixels
		// it is scaled down with its proportions kept, e.g. 120 by 60 becomes 86 by 43.
		if (_menu.width > 86)
		{
			_menu.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			_menu.width = 86;
		}
		_index = index;
		_isCorrectCard = false;
		_transform.parent = parent;
		_descPos = localPos;
		// Starts at half size, and FlyingProc grows it to full size while it moves into place.
		_transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		// 검사해서 뷰 밖에 출력되는 카드의 position 값을 프리셋에 지정한 곳으로 변환시킨다.
		_transform.localPosition = _cardManager._matchCardFlyingPos.localPosition;
		_transform.localRotation = _forwardQuaternion;
		_back.depth = 102;
		_aniTransform.localPosition = Vector3.zero;
		_scale = new Vector3(x / 176f, x / 176f, 1f);


		_status = CARD_STATUS.BACK;
		_front.SetDimensions(x, y);
		_back.SetDimensions(x, y);
		_shadow.SetDimensions(x, y);
		_collider.size = new Vector2(x, y);
		_front.color = _original;
		_back.color = _original;
		_shadow.enabled = false;

		ObjectOn();
		return this;
	}

	public override void ObjectOn()
	{
		_gameobject.SetActive(true);
		StartCoroutine(FlyingProc());
	}

	/// <summary>
	/// 카드 생성 연출
	/// </summary>
	/// <returns></returns>
	System.Collections.IEnumerator FlyingProc()
	{
		float fs = 0f;
		Vector3 _startPos = _transform.localPosition;
		Vector3 _startScale = _transform.localScale;
		_soundManager.PlayEFT(SoundClip.CARD_MOVE);
		while (fs < 1f)
		{
			// Doubling the step makes the flight last about half a second; the position springs
			// toward the slot while the scale grows linearly.
			fs += Time.smoothDeltaTime * 2f;
			_transform.localPosition = NGUIMath.SpringLerp(_startPos, _descPos, 6f, fs);
			_transform.localScale = Vector3.Lerp(_startScale, _normalScale, fs);
			yield return null;
		}

		// Snaps to the exact end values, since the last step can carry fs past 1.
		_transform.localPosition = _descPos;
		_transform.localScale = Vector3.one;
		_cardManager.CheckFlyingCount();
	}
	#endregion

	#region PublicFunctions
	/// <summary>
	/// 카드 웨이브 에니메이션(그림자가 있는 버전이라서 전용)
	/// </summary>
	public void WaveAni()
	{
		_shadow.enabled = true;
		_ani.Play(_aniName[1]);
	}

	/// <summary>
	/// 카드 정답 색 돌아가는 에니매이션
	/// </summary>
	public void CorrectOff()
	{
		if (null != _successO)
		{
			_successO.ObjectOff();
			_successO = null;
		}
		// Started by name; it fades the front from the solved tint back to the original over about
		// half a second.
		StartCoroutine("ColorChange");
	}

	/// <summary>
	/// 카드 정답 색 및 흑백컬러 체인지 코루틴
	/// </summary>
	/// <returns></returns>
	System.Collections.IEnumerator ColorChange()
	{
		float fs = 0f;
		while (fs < 1f)
		{
			fs += Time.smoothDeltaTime * 2f;
			_front.color = Color.Lerp(_correct, _original, fs);
			yield return null;
		}
		_front.color = _original;
	}

	/// <summary>
	/// 카드 뒤집어주는 코루틴
	/// </summary>
	/// <param name="isForward">true = front, false = back</param>
	/// <returns></returns>
	System.Collections.IEnumerator Rotate(bool isForward, bool isClick = false)
	{
		// The flip first turns toward 180 degrees while growing to 1.7 times, then turns back
		// toward the forward rotation while shrinking, so the card always ends at the forward
		// rotation and the visible face is set only by sprite depths.
		float fs = 0f;
		bool isHalf = false;
		bool isBigger = true;
		_currentQuaternion = _transform.rotation;
		_descQuaternion = _backwardQuaternion;

		/// depth 체크
		if (isForward)
		{
			// Before the turn, the face that will be hidden is kept on top: here the back goes to
			// 202 above a front at 199. A front depth of 100 or less comes from a finished flip
			// and is raised into the 199 to 202 band.
			if (_front.depth <= 100)
			{
				_front.depth = 199;
				_menu.depth = 200;
			}
			if (_back.depth < _front.depth)
				_back.depth = 202;
		}
		else
		{
			if (_front.depth <= 100)
			{
				// For a backward flip the front stays at 200 above a back at 199 until the
				// midpoint.
				_front.depth = 200;
				_menu.depth = 201;
			}
			if (_back.depth > _front.depth)
				_back.depth = 199;
		}

		while (fs < 1f)
        {
			fs += Time.smoothDeltaTime * _rotSpeed;

			if(isForward)
            {
				_transform.rotation = Quaternion.Slerp(_currentQuaternion, _descQuaternion, fs);
			}
			else
            {
				_transform.rotation = Quaternion.Slerp(_currentQuaternion, _descQuaternion, fs);
			}

			if(isBigger)
            {
				_transform.localScale = Vector3.Slerp(_normalScale, _bigScale, fs);
			}
			else
            {
				_transform.localScale = Vector3.Slerp(_bigScale, _normalScale, fs);
			}

			// At the midpoint the faces swap: a forward flip drops the back to 199, a backward
			// flip raises it to 202 above the front. The current rotation becomes the new start,
			// so the second half turns back toward forward from wherever the card is.
			if (fs >= 0.5f && !isHalf)
			{
				isHalf = true;
				if (isForward)
					_back.depth = 199;
				else
					_back.depth = 202;
				_currentQuaternion = _transform.rotation;
				_descQuaternion = _forwardQuaternion;
				isBigger = false;
			}
			yield return null;
		}

		// Snaps scale and rotation because fs may pass 1 on the last frame.
		_transform.localScale = _normalScale;
		_transform.rotation = _descQuaternion;

		/// depth 체크
		if (isForward)
		{
			// Settled depths return to the 99 to 101 band; for the front, back 99 is below front
			// 100 and menu 101.
			_status = CARD_STATUS.FRONT;
			_back.depth = 99;
			_front.depth = 100;
			_menu.depth = 101;
		}
		else
		{
			_status = CARD_STATUS.BACK;
			_front.depth = 99;
			_menu.depth = 100;
			_back.depth = 101;
		}

		/// 사운드 출력 및 카드매니저에 확인 요청
		if(isClick)
        {
			// Only flips started with isClick, from OnClick or EditorCorrectCard, report the card
			// to the manager for matching.
			_soundManager.PlayEFT(SoundClip.EVENTCHOICE);
			_cardManager.CheckCard(this);
		}
		// Clearing the handle lets OnClick accept the next click.
		_rotateProc = null;
	}

	/// <summary>
	/// 카드 뒤집어 주는 함수
	/// </summary>
	public void ReturnCard()
	{
		_rotateProc = Rotate(false, false);
		StartCoroutine(_rotateProc);
	}

	/// <summary>
	/// 카드를 보여주는 함수
	/// </summary>
	public void ShowCard()
	{
		StartCoroutine(ShowProc());
	}

	/// <summary>
	/// 카드 보여주는 시간
	/// </summary>
	/// <returns></returns>
	System.Collections.IEnumerator ShowProc()
	{
		// Shows the face opposite to the card's state without waiting: an unsolved card shows its
		// front, a solved one its back. The five-second wait starts together with this flip.
		StartCoroutine(Rotate(!_isCorrectCard));

		float fs = 0f;
		while(fs < 5f)
        {
			fs += Time.deltaTime;
			yield return null;
        }
		// Waits for the flip back; the flip leaves the scale at 1, so a solved card then gets its
		// shrink and tint applied again.
		yield return StartCoroutine(Rotate(_isCorrectCard));

		if (_isCorrectCard)
		{
			_correctProc = CorrectProc();
			StartCoroutine(_correctProc);
		}

		_cardManager.CheckShowCount();
	}
	#endregion

	#region MessageFunctions
	/// <summary>
	/// 카드 번호 나라내는 에니매이션 출력
	/// </summary>
	public void PlayAni()
	{
		_ani.Play(_aniName[0]);
		// Takes an X mark from the pool and places it on this card at _scale.
		UnitySingleton<ObjectPool>.Instance.GetObject(POOL_NAME.MATCHCARD_X).SetPosition(_transform, _scale);
	}

	/// <summary>
	/// 카드 힌트 에니메이션
	/// </summary>
	public void PlayHintAni()
	{
		_hinitProc = HintProc();
		StartCoroutine(_hinitProc);
	}

	/// <summary>
	/// 카드 뒤집고 돌리는 에니매이션
	/// </summary>
	/// <returns></returns>
	System.Collections.IEnumerator HintProc()
	{
		// Stops any tracked flip so two flips do not drive the rotation at once; unlike ShowProc,
		// the hint waits for its first flip to end before the five-second hold.
		if(null != _rotateProc)
			StopCoroutine(_rotateProc);

		_rotateProc = Rotate(!_isCorrectCard);
		yield return StartCoroutine(_rotateProc);

		float fs = 0f;
		while (fs < 5f)
		{
			fs += Time.deltaTime;
			yield return null;
		}
		_rotateProc = Rotate(_isCorrectCard);
		yield return StartCoroutine(_rotateProc);
		
		if (_isCorrectCard)
		{
			_correctProc = CorrectProc();
			StartCoroutine(_correctProc);
		}

		// Cleared so the public _hinitProc reads null once the hint is over.
		_hinitProc = null;
		_cardManager.SetMatchHintCount();
	}

	/// <summary>
	/// 현재 정답 카드 힌드 에니매이션 정지하는 함수
	/// </summary>
	public void StopHintAni()
	{
		_ani.Stop();
		_aniTransform.localPosition = Vector3.zero;
		_aniTransform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// 웨이브 에니메이션 정지
	/// </summary>
	public void StopAni()
	{
		_ani.Stop();
		_shadow.enabled = false;
		_aniTransform.localPosition = Vector3.zero;
	}
	#endregion

	void OnClick()
	{
		// Clicks are ignored before the match game starts, while card clicks are globally
		// disabled, on a card already picked this turn, on a solved card, or during a tracked
		// flip.
		if (!_cardManager._isMatchGameStart) return;
		if (!CardManager._canCardClick) return;
		if(null != _cardManager._first)
		{
			if (_cardManager._first._index == _index)
				return;
		}
		if(null != _cardManager._second)
		{
			if (_cardManager._second._index == _index)
				return;
		}
		if (_isCorrectCard)
			return;
		// Rotate clears _rotateProc when it ends, which re-enables clicks on this card.
		if (null != _rotateProc)
			return;

		_rotateProc = Rotate(true, true);
		StartCoroutine(_rotateProc);
	}


	/// <summary>
	/// 스탬프 찍는용으로 따로 뽑은 함수
	/// </summary>
	public void EditorCorrectCard()
    {
		_rotateProc = Rotate(true, true);
		StartCoroutine(_rotateProc);
		// The card is marked correct at once, so when the flip ends CheckCard already sees a
		// solved card.
		CorrectCard();
	}

	public void CorrectCard()
    {
		_isCorrectCard = true;
        // Stops an unfinished shrink first so two coroutines do not change scale and color
        // together.
        if (null != _correctProc)
			StopCoroutine(_correctProc);
		_correctProc = CorrectProc();
		StartCoroutine(_correctProc);
		// The mark is kept so CorrectOff and ObjectOff can return it to the pool.
		_successO = (CardSuccess_O)UnitySingleton<ObjectPool>.Instance.GetObject(POOL_NAME.MATCHCARD_O);
		_successO.SetPosition(_transform, _scale);
	}

	/// <summary>
	/// 정답 시 카드 컬러 및 사이즈 조정
	/// </summary>
	/// <returns></returns>
	System.Collections.IEnumerator CorrectProc()
	{
		float fs = 0f;
		while(fs < 1f)
        {
			// Tripling the step makes the shrink to 0.9 and the tint take about a third of a
			// second.
			fs += Time.smoothDeltaTime * 3f;
			_transform.localScale = Vector3.Lerp(_normalScale, _smallSize, fs);
			_front.color = Color.Lerp(_original, _correct, fs);
			_back.color = Color.Lerp(_original, _correct, fs);
			yield return null;
		}
		_transform.localScale = _smallSize;
		_front.color = _correct;
		_back.color = _correct;
		_correctProc = null;
	}

	/// <summary>
	/// 풀로 반환하는 함수
	/// </summary>
	public override void ObjectOff()
	{
		// Stops the tracked flip and shrink coroutines before the card goes back to the pool.
		if(null != _rotateProc)
        {
			StopCoroutine(_rotateProc);
			_rotateProc = null;
        }
		if(null != _correctProc)
        {
			StopCoroutine(_correctProc);
			_correctProc = null;
        }
		/// 에니매이션 켜져있으면 꺼주는 명령 없으면 풀 반환만 하면 된다.
		if (null != _successO)
		{
			_successO.ObjectOff();
			_successO = null;
		}
		if (_ani.isPlaying)
			_ani.Stop();
		UnitySingleton<ObjectPool>.Instance.ReturnObject(POOL_NAME.MATCHCARD, this);
    }
}
