/*
 * Runs a daily reward pick-a-card popup: four face-down cards each get a reward drawn by weight
 * from a table, spread out, and the player flips one. OnAwake caches the card parts and loads the
 * table, then Open and InitRewardCard roll the rewards and start InitPosProc, which unlocks
 * clicks. A click records the card in _selectedReward and _selectedIndex and starts OpenCardProc,
 * which grants the rewards, saves, flips the chosen card and then the others, and shows the
 * receive button. ClickRecv runs RecvProc once to animate coin gains, refresh item counts and
 * close the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIPopupDailyReward : UIPopupBase
{
	private Transform _transform;

	private DAILY_KIND _dailyKind;

	private GAME_STATUS _preStatus;

	private Transform[] _cards;

	private UISprite[] _backCard;

	private UISprite[] _frontCard;

	private GameObject[] _oneItem;

	private UISprite[] _oneItemIcon;

	private UILabel[] _count;

	private Animation[] _cardAni;

	private Transform[] _shadowTr;

	private AudioSource[] _audioSource;

	private GameObject _recvBtn;

	/// <summary>
	/// Reward rolled for each of the four card slots, indexed like _cards.
	/// </summary>
	private DailyPresentInfo[] _curentRewardInfo = new DailyPresentInfo[4];

	/// <summary>
	/// Indices into _presentInfo still available to draw; InitRewardCard refills it with every
	/// index and GetSelectItemIndex shrinks it as it draws.
	/// </summary>
	private List<int> _presentIndex = new List<int>();

	/// <summary>
	/// Parallel to _selectedIndex: the rewards picked and the card slots they came from.
	/// OpenCardProc grants every entry, and RecvProc uses the first slot as the coin origin.
	/// </summary>
	private List<DailyPresentInfo> _selectedReward = new List<DailyPresentInfo>();

	private List<int> _selectedIndex = new List<int>();

	/// <summary>
	/// Rotation of a face-down card; flips lerp between this and _baseAngle.
	/// </summary>
	private Quaternion _rotAngle = Quaternion.Euler(new Vector3(0f, 180f, 0f));

	private Quaternion _baseAngle = Quaternion.identity;

	/// <summary>
	/// Final x offsets of the four cards, 140 apart and centred on zero; cards start at
	/// _initZeroPos and spread out to here.
	/// </summary>
	private Vector3[] _initPos = new Vector3[] { 
		new Vector3(-210f, 0f, 0f), 
		new Vector3(-70f, 0f, 0f), 
		new Vector3(70f, 0f, 0f), 
		new Vector3(210f, 0f, 0f)
	};

	private Vector3 _initZeroPos = new Vector3(0f, 0f, 0f);

	private string[] _itemSprNames = new string[] { "dailyhint", "dailyundo", "dailyshuffle", "dailycoin", "dailyjackpot" };

	/// <summary>
	/// Slots of cards still face down after a pick; filled with 0 to 3 when the spread finishes and
	/// reduced by OpenCard.
	/// </summary>
	private List<int> _rotIndex = new List<int>();

	/// <summary>
	/// Normal scale, and the 0.8 scale that unpicked cards shrink to.
	/// </summary>
	private Vector3[] _scale = new Vector3[] { new Vector3(1f, 1f, 1f), new Vector3(0.8f, 0.8f, 0.8f) };

	private bool _clickRecv;

	private const string _clipName = "popupGoLoop";

	private BoxCollider2D[] _cardCollider;

	private DailyPresentInfo[] _presentInfo;

	/// <summary>
	/// Set by InitPosProc once the cards reach their places; the click handlers ignore input until
	/// then.
	/// </summary>
	private bool _initPosComplete;

	/// <summary>
	/// Looks up the four cards under popup/Bg/1 to 4 and their shadow, Front, one, Label, animation
	/// and audio parts, so every array is indexed by card slot. LoadPresentData must run before
	/// Open, since InitRewardCard draws from _presentInfo.
	/// </summary>
	protected override void OnAwake()
	{
		base.OnAwake();
		_transform = transform;
		LoadPresentData();
		_cards = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			_cards[i] = _transform.Find(string.Format("popup/Bg/{0}", i + 1));
		}
		_cardCollider = new BoxCollider2D[4];
		for (int j = 0; j < _cards.Length; j++)
		{
			_cardCollider[j] = _cards[j].GetComponent<BoxCollider2D>();
		}
		_shadowTr = new Transform[4];
		_backCard = new UISprite[4];
		for (int k = 0; k < 4; k++)
		{
			_backCard[k] = _cards[k].GetComponent<UISprite>();
			_shadowTr[k] = _cards[k].Find("shadow");
		}
		_frontCard = new UISprite[4];
		for (int l = 0; l < 4; l++)
		{
			_frontCard[l] = _cards[l].transform.Find("Front").GetComponent<UISprite>();
		}
		_oneItem = new GameObject[4];
		for (int m = 0; m < 4; m++)
		{
			_oneItem[m] = _frontCard[m].transform.Find("one").gameObject;
		}
		_oneItemIcon = new UISprite[4];
		for (int n = 0; n < 4; n++)
		{
			_oneItemIcon[n] = _oneItem[n].GetComponent<UISprite>();
		}
		_count = new UILabel[4];
		for (int i = 0; i < 4; i++)
		{
			_count[i] = _frontCard[i].transform.Find("Label").GetComponent<UILabel>();
		}
		_cardAni = new Animation[4];
		for (int i = 0; i < 4; i++)
		{
			_cardAni[i] = _frontCard[i].GetComponent<Animation>();
		}
		_audioSource = new AudioSource[4];
		for (int i = 0; i < 4; i++)
		{
			_audioSource[i] = _cards[i].GetComponent<AudioSource>();
		}
		_recvBtn = _transform.Find("popup/Bg/RecvBtn").gameObject;
		Open();
	}

	/// <summary>
	/// Makes the back key act as the receive button: returns false while the button is hidden or
	/// already pressed, and true after starting the claim.
	/// </summary>
	public override bool OnKeyBack()
	{
		if (!_recvBtn.activeSelf)
		{
			return false;
		}
		if (_clickRecv)
		{
			return false;
		}
		ClickRecv(null);
		return true;
	}

	/// <summary>
	/// Builds _presentInfo from the DataManager table, one entry per row with the id taken as the
	/// kind, or from an eight-entry fallback when the row count is zero or less. Rates are relative
	/// weights; multiplier is 1, so counts are used as listed.
	/// </summary>
	private void LoadPresentData()
	{
		int multiplier = 1;
		if (UnitySingleton<DataManager>.Instance.DailyRewardCount > 0)
		{
			_presentInfo = new DailyPresentInfo[UnitySingleton<DataManager>.Instance.DailyRewardCount];
			DAILY_KIND kind = DAILY_KIND.HINT1;
			int count = 0;
			int rate = 0;
			for (int i = 0; i < UnitySingleton<DataManager>.Instance.DailyRewardCount; i++)
			{
				ExportDailyReward dailyRewardData = UnitySingleton<DataManager>.Instance.GetDailyRewardData(i);
				kind = (DAILY_KIND)dailyRewardData.id;
				count = dailyRewardData.count * multiplier;
				rate = dailyRewardData.rate;
				_presentInfo[i] = new DailyPresentInfo(kind, count, rate);
			}
		}
		else
		{
			_presentInfo = new DailyPresentInfo[8];
			_presentInfo[0] = new DailyPresentInfo(DAILY_KIND.JACKPOT, 5 * multiplier, 20);
			_presentInfo[1] = new DailyPresentInfo(DAILY_KIND.HINT1, 2 * multiplier, 150);
			_presentInfo[2] = new DailyPresentInfo(DAILY_KIND.HINT2, 5 * multiplier, 100);
			_presentInfo[3] = new DailyPresentInfo(DAILY_KIND.UNDO1, 2 * multiplier, 200);
			_presentInfo[4] = new DailyPresentInfo(DAILY_KIND.UNDO2, 5 * multiplier, 150);
			_presentInfo[5] = new DailyPresentInfo(DAILY_KIND.SHUFFLE1, 2 * multiplier, 100);
			_presentInfo[6] = new DailyPresentInfo(DAILY_KIND.SHUFFLE2, 5 * multiplier, 50);
			// Coin count stays 0 here; SetIcon, OpenCardProc and RecvProc take the coin amount
			// from GetDailyRewardCoin instead.
			_presentInfo[7] = new DailyPresentInfo(DAILY_KIND.COIN, 0, 150);
		}
	}

	private void Open()
	{
		_initPosComplete = false;
		UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.DAILY_REWARD);
		InitRewardCard();
	}

	/// <summary>
	/// Resets to a fresh round. It refills the draw pool and stacks all cards at the centre face
	/// down, rotated 180 degrees with the back sprite at depth 200. It then rolls the four rewards
	/// and starts the spread animation.
	/// </summary>
	private void InitRewardCard()
	{
		_clickRecv = false;
		_recvBtn.SetActive(false);
		_selectedReward.Clear();
		_selectedIndex.Clear();
		_presentIndex.Clear();
		for (int i = 0; i < _presentInfo.Length; i++)
		{
			_presentIndex.Add(i);
		}
		for (int j = 0; j < _shadowTr.Length; j++)
		{
			_shadowTr[j].localPosition = new Vector3(-10f, -12f, 0f);
		}
		for (int k = 0; k < _cards.Length; k++)
		{
			_cards[k].localPosition = _initZeroPos;
			_cards[k].localScale = _scale[0];
			_backCard[k].depth = 200;
			_cards[k].localRotation = _rotAngle;
			_frontCard[k].transform.localScale = Vector3.one;
		}
		// Only the first draw passes true, which removes the drawn kind's group from the pool
		// rather than just the drawn entry.
		_curentRewardInfo[0] = GetSelectItemIndex(true);
		SetIcon(0);
		for (int l = 1; l < 4; l++)
		{
			_curentRewardInfo[l] = GetSelectItemIndex();
			SetIcon(l);
		}
		StartCoroutine("InitPosProc");
	}

	/// <summary>
	/// Spreads the cards from the centre to _initPos; fs grows by 1.5 per smoothed second, so the
	/// move takes about two thirds of a second.
	/// </summary>
	private IEnumerator InitPosProc()
	{
		_rotIndex.Clear();
		float fs = 0f;
		while (fs < 1f)
		{
			fs += Time.smoothDeltaTime * 1.5f;
			for (int i = 0; i < _cards.Length; i++)
			{
				_cards[i].localPosition = Vector3.Lerp(_initZeroPos, _initPos[i], fs);
			}
			yield return null;
		}
		// Positions are set exactly here because fs may overshoot 1; colliders come on and
		// _rotIndex is filled only now, so no click lands mid-move.
		for (int j = 0; j < _cardCollider.Length; j++)
		{
			_cards[j].localPosition = _initPos[j];
			_cardCollider[j].enabled = true;
			_rotIndex.Add(j);
		}
		_initPosComplete = true;
	}

	/// <summary>
	/// Picks the icon sprite and card face for a slot's reward; jackpot gets the second face and a
	/// 104 px icon, the rest 68 px.
	/// </summary>
	private void SetIcon(int index)
	{
		switch (_curentRewardInfo[index]._kind)
		{
		case DAILY_KIND.HINT1:
		case DAILY_KIND.HINT2:
			_oneItemIcon[index].spriteName = _itemSprNames[0];
			_frontCard[index].spriteName = "RewardFront1";
			break;
		case DAILY_KIND.UNDO1:
		case DAILY_KIND.UNDO2:
			_oneItemIcon[index].spriteName = _itemSprNames[1];
			_frontCard[index].spriteName = "RewardFront1";
			break;
		case DAILY_KIND.SHUFFLE1:
		case DAILY_KIND.SHUFFLE2:
			_oneItemIcon[index].spriteName = _itemSprNames[2];
			_frontCard[index].spriteName = "RewardFront1";
			break;
		case DAILY_KIND.COIN:
			_oneItemIcon[index].spriteName = _itemSprNames[3];
			_frontCard[index].spriteName = "RewardFront1";
			break;
		case DAILY_KIND.JACKPOT:
			_oneItemIcon[index].spriteName = _itemSprNames[4];
			_frontCard[index].spriteName = "RewardFront2";
			break;
		}
		if (_curentRewardInfo[index]._kind == DAILY_KIND.JACKPOT)
		{
			_oneItemIcon[index].SetDimensions(104, 104);
		}
		else
		{
			_oneItemIcon[index].SetDimensions(68, 68);
		}
		// Coin cards show the live coin amount with no x prefix, e.g. 1500 as 1,500; other rewards
		// show their count, e.g. x 5.
		if (_curentRewardInfo[index]._kind == DAILY_KIND.COIN)
		{
			_count[index].text = string.Format("{0:#,##0}", UnitySingleton<AppManager>.Instance.GetDailyRewardCoin());
		}
		else
		{
			_count[index].text = string.Format("x {0:#,##0}", _curentRewardInfo[index]._count);
		}
	}

	/// <summary>
	/// Weighted draw over the entries left in _presentIndex. With the fallback table the weights
	/// total 920, so roll is 0 to 919. The first entry whose running sum reaches roll wins: rolls 0
	/// to 20 give the jackpot and 21 to 170 the first hint entry. An empty pool totals zero,
	/// nothing matches, and a default DailyPresentInfo is returned.
	/// </summary>
	private DailyPresentInfo GetSelectItemIndex(bool isFirstItem = false)
	{
		DailyPresentInfo result = new DailyPresentInfo();
		int roll = 0;
		int cumulativeRate = 0;
		for (int i = 0; i < _presentIndex.Count; i++)
		{
			roll += _presentInfo[_presentIndex[i]]._rate;
		}
		roll = UnityEngine.Random.Range(0, roll);
		for (int j = 0; j < _presentIndex.Count; j++)
		{
			cumulativeRate += _presentInfo[_presentIndex[j]]._rate;
			if (roll <= cumulativeRate)
			{
				result = _presentInfo[_presentIndex[j]];
				if (isFirstItem)
				{
					// For the first card the removal position is the kind's integer value, not j;
					// it lines up with a table index only because the pool still holds every index
					// in order at this point. Grouped kinds remove at that position twice,
					// dropping the entry there and the one after it.
					DAILY_KIND kind = result._kind;
					if (kind == DAILY_KIND.JACKPOT)
					{
						_presentIndex.RemoveAt(FastEnumConvert.ToInt32(DAILY_KIND.JACKPOT));
					}
					else if (kind == DAILY_KIND.HINT1 || kind == DAILY_KIND.HINT2)
					{
						for (int k = 0; k < 2; k++)
						{
							_presentIndex.RemoveAt(FastEnumConvert.ToInt32(DAILY_KIND.HINT1));
						}
					}
					else if (kind == DAILY_KIND.UNDO1 || kind == DAILY_KIND.UNDO2)
					{
						for (int l = 0; l < 2; l++)
						{
							_presentIndex.RemoveAt(FastEnumConvert.ToInt32(DAILY_KIND.UNDO1));
						}
					}
					else if (kind == DAILY_KIND.SHUFFLE1 || kind == DAILY_KIND.SHUFFLE2)
					{
						for (int m = 0; m < 2; m++)
						{
							_presentIndex.RemoveAt(FastEnumConvert.ToInt32(DAILY_KIND.SHUFFLE1));
						}
					}
					else if (kind == DAILY_KIND.COIN)
					{
						_presentIndex.RemoveAt(FastEnumConvert.ToInt32(DAILY_KIND.COIN));
					}
				}
				else
				{
					// Later cards remove the drawn entry itself, so it can't be drawn again this
					// round.
					_presentIndex.RemoveAt(j);
				}
				return result;
			}
		}
		return result;
	}

	/// <summary>
	/// Turns off every collider so only one card can be picked, and takes the picked slot out of
	/// _rotIndex so the reveal loop skips it.
	/// </summary>
	private void OpenCard(int index)
	{
		for (int i = 0; i < _cardCollider.Length; i++)
		{
			_cardCollider[i].enabled = false;
		}
		for (int j = 0; j < _rotIndex.Count; j++)
		{
			if (_rotIndex[j].Equals(index))
			{
				_rotIndex.RemoveAt(j);
				break;
			}
		}
		StartCoroutine(OpenCardProc(index));
	}

	/// <summary>
	/// Each click handler records its slot's pre-rolled reward before opening the card; adding to
	/// both lists together keeps _selectedReward and _selectedIndex aligned.
	/// </summary>
	public void ClickOneCard()
	{
		if (_initPosComplete)
		{
			_selectedReward.Add(_curentRewardInfo[0]);
			_selectedIndex.Add(0);
			OpenCard(0);
		}
	}

	public void ClickTwoCard()
	{
		if (_initPosComplete)
		{
			_selectedReward.Add(_curentRewardInfo[1]);
			_selectedIndex.Add(1);
			OpenCard(1);
		}
	}

	public void ClickThreeCard()
	{
		if (_initPosComplete)
		{
			_selectedReward.Add(_curentRewardInfo[2]);
			_selectedIndex.Add(2);
			OpenCard(2);
		}
	}

	public void ClickFourCard()
	{
		if (_initPosComplete)
		{
			_selectedReward.Add(_curentRewardInfo[3]);
			_selectedIndex.Add(3);
			OpenCard(3);
		}
	}

	/// <summary>
	/// Grants the picked rewards before any animation. The next claim time is midnight of the
	/// following day from AppManager.Now, e.g. 15:40 on the 3rd gives 00:00 on the 4th. Each reward
	/// is then added to the user's stock and the data is saved.
	/// </summary>
	private IEnumerator OpenCardProc(int index)
	{
		DateTime nextTime = UnitySingleton<AppManager>.Instance.Now.AddDays(1.0);
		nextTime = new DateTime(nextTime.Year, nextTime.Month, nextTime.Day);
		UnitySingleton<AppManager>.Instance.SetDailyRewardTime(nextTime.Ticks);
		int count = 0;
		for (int i = 0; i < _selectedReward.Count; i++)
		{
			DailyPresentInfo info = _selectedReward[i];
			count = info._count;
			switch (info._kind)
			{
			// A jackpot adds its count to all three item types.
			case DAILY_KIND.JACKPOT:
				UnitySingleton<AppManager>.Instance.SetHintItem(count);
				UnitySingleton<AppManager>.Instance.SetUndoItem(count);
				UnitySingleton<AppManager>.Instance.SetShuffleItem(count);
				break;
			case DAILY_KIND.HINT1:
			case DAILY_KIND.HINT2:
				UnitySingleton<AppManager>.Instance.SetHintItem(count);
				break;
			case DAILY_KIND.UNDO1:
			case DAILY_KIND.UNDO2:
				UnitySingleton<AppManager>.Instance.SetUndoItem(count);
				break;
			case DAILY_KIND.SHUFFLE1:
			case DAILY_KIND.SHUFFLE2:
				UnitySingleton<AppManager>.Instance.SetShuffleItem(count);
				break;
			// Coin rewards ignore the table count and add GetDailyRewardCoin, which is also
			// reported to the daily mission.
			case DAILY_KIND.COIN:
				count = UnitySingleton<AppManager>.Instance.GetDailyRewardCoin();
				UnitySingleton<AppManager>.Instance.SetCoinAdd(count);
				UnitySingleton<AppManager>.Instance.UserDailyMission.UpdateDailyMission(count);
				break;
			}
		}
		UnitySingleton<AppManager>.Instance.UserInfoSave();
		float fs = 0f;
		bool ishalf = false;
		// Flips the picked card in about half a second; at the halfway point the back sprite's
		// depth drops from 200 to 18 and the shadow moves from x -10 to 10.
		while (fs < 1f)
		{
			fs += Time.smoothDeltaTime * 2f;
			_cards[index].localRotation = Quaternion.Lerp(_rotAngle, _baseAngle, fs);
			if (fs >= 0.5f && !ishalf)
			{
				_backCard[index].depth = 18;
				_shadowTr[index].localPosition = new Vector3(10f, -12f, 0f);
				ishalf = true;
			}
			yield return null;
		}
		_cards[index].localRotation = _baseAngle;
		for (int j = 0; j < _selectedIndex.Count; j++)
		{
			_cardAni[_selectedIndex[j]].Play();
		}
		// Reveals the unpicked cards one after another, waiting for each flip to end before
		// starting the next.
		int idx = 0;
		while (idx < _rotIndex.Count)
		{
			UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.CARD_OVER);
			yield return StartCoroutine(RotAnotherProc(_rotIndex[idx]));
			idx++;
		}
		// Shrinks the unpicked cards to 0.8; the inner loop yields once per card, so each step of
		// fs spans as many frames as there are unpicked cards.
		fs = 0f;
		while (fs < 1f)
		{
			fs += Time.smoothDeltaTime * 5f;
			int idx2 = 0;
			while (idx2 < _rotIndex.Count)
			{
				_cards[_rotIndex[idx2]].localScale = Vector3.Lerp(_scale[0], _scale[1], fs);
				yield return null;
				idx2++;
			}
		}
		for (int k = 0; k < _rotIndex.Count; k++)
		{
			_cards[_rotIndex[k]].localScale = _scale[1];
		}
		// The receive button appears only after every animation has finished.
		_recvBtn.SetActive(true);
	}

	/// <summary>
	/// Flips one unpicked card in about a third of a second, with the same halfway depth and shadow
	/// change as the picked card.
	/// </summary>
	private IEnumerator RotAnotherProc(int index)
	{
		float fs = 0f;
		bool ishalf = false;
		while (fs < 1f)
		{
			fs += Time.smoothDeltaTime * 3f;
			_cards[index].localRotation = Quaternion.Lerp(_rotAngle, _baseAngle, fs);
			if (fs >= 0.5f && !ishalf)
			{
				_backCard[index].depth = 18;
				_shadowTr[index].localPosition = new Vector3(10f, -12f, 0f);
			}
			yield return null;
		}
		_cards[index].localRotation = _baseAngle;
	}

	/// <summary>
	/// Reverses the reveal, then shuffles. It resets the picked cards, grows the others back to
	/// full size and turns every card but index face down. It then runs five rounds in which the
	/// three other cards move to a random permutation of their own positions, each round taking
	/// about a sixth of a second.
	/// </summary>
	private IEnumerator OneMoreProc(int index)
	{
		float fs = 0f;
		bool ishalf = false;
		for (int i = 0; i < _selectedIndex.Count; i++)
		{
			_cardAni[_selectedIndex[i]].Stop();
			_cards[_selectedIndex[i]].localScale = _scale[0];
		}
		while (fs < 1f)
		{
			int idx = 0;
			while (idx < _rotIndex.Count)
			{
				fs += Time.smoothDeltaTime * 5f;
				_cards[_rotIndex[idx]].localScale = Vector3.Lerp(_scale[1], _scale[0], fs);
				yield return null;
				idx++;
			}
		}
		for (int j = 0; j < _rotIndex.Count; j++)
		{
			_cards[_rotIndex[j]].localScale = _scale[0];
		}
		fs = 0f;
		UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.CARD_OVER);
		while (fs < 1f)
		{
			fs += Time.smoothDeltaTime * 2f;
			for (int k = 0; k < 4; k++)
			{
				if (k != index)
				{
					_cards[k].localRotation = Quaternion.Lerp(_baseAngle, _rotAngle, fs);
					if (fs >= 0.5f && !ishalf)
					{
						_backCard[k].depth = 200;
					}
				}
			}
			if (fs >= 0.5f && !ishalf)
			{
				ishalf = true;
			}
			yield return null;
		}
		List<int> cardIndex = new List<int>();
		List<int> randomIndex = new List<int>();
		for (int l = 0; l < 4; l++)
		{
			if (l != index)
			{
				_cards[l].localRotation = _rotAngle;
				cardIndex.Add(l);
			}
		}
		fs = 0f;
		Vector3[] startPos = new Vector3[3];
		Vector3[] endPos = new Vector3[3];
		int random = 0;
		int idx2 = 0;
		while (idx2 < 5)
		{
			fs = 0f;
			for (int m = 0; m < 3; m++)
			{
				randomIndex.Add(m);
			}
			for (int n = 0; n < 3; n++)
			{
				startPos[n] = _cards[cardIndex[n]].localPosition;
				// Draws from randomIndex without replacement, so each of the three positions
				// receives exactly one card per round.
				random = UnityEngine.Random.Range(0, randomIndex.Count);
				endPos[n] = _cards[cardIndex[randomIndex[random]]].localPosition;
				randomIndex.RemoveAt(random);
				UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.CARD_OVER);
			}
			while (fs < 1f)
			{
				fs += Time.deltaTime * 6f;
				for (int i = 0; i < 3; i++)
				{
					_cards[cardIndex[i]].localPosition = Vector3.Lerp(startPos[i], endPos[i], fs);
				}
				yield return null;
			}
			idx2++;
		}
		// Cards snap to their last targets and become clickable again.
		for (int i = 0; i < 3; i++)
		{
			_cards[cardIndex[i]].localPosition = endPos[i];
			_cardCollider[cardIndex[i]].enabled = true;
		}
		// Reorders _rotIndex by swapping neighbours when a later card lies left of the x read for
		// position i.
		int tempIndex = _rotIndex[0];
		float x = _cards[_rotIndex[0]].localPosition.x;
		for (int i = 0; i < _rotIndex.Count; i++)
		{
			tempIndex = _rotIndex[i];
			x = _cards[_rotIndex[i]].localPosition.x;
			for (int j = i + 1; j < _rotIndex.Count; j++)
			{
				if (_cards[_rotIndex[j]].localPosition.x < x)
				{
					tempIndex = _rotIndex[j - 1];
					_rotIndex[j - 1] = _rotIndex[j];
					_rotIndex[j] = tempIndex;
				}
			}
		}
	}

	/// <summary>
	/// Claim entry point for the button and OnKeyBack; _clickRecv makes repeat presses do nothing
	/// until InitRewardCard clears it.
	/// </summary>
	public void ClickRecv(string param)
	{
		if (!_clickRecv)
		{
			_clickRecv = true;
			StartCoroutine(RecvProc());
		}
	}

	/// <summary>
	/// For each picked coin reward, runs the top coin counter up over about a second, from count
	/// below the GetCoinTheme value to that value. It spawns one flying coin per frame at the first
	/// picked card's icon. coinCount is count/20 clamped to 20..40, e.g. 500 coins give 25, 100
	/// give 20 and 2000 give 40.
	/// </summary>
	private IEnumerator RecvProc()
	{
		int count = 0;
		for (int j = 0; j < _selectedReward.Count; j++)
		{
			DailyPresentInfo info = _selectedReward[j];
			count = info._count;
			if (info._kind != DAILY_KIND.COIN)
			{
				continue;
			}
			count = UnitySingleton<AppManager>.Instance.GetDailyRewardCoin();
			int end = UnitySingleton<AppManager>.Instance.GetCoinTheme();
			int start = end - count;
			float fs = 0f;
			int coinCount = count / 20;
			coinCount = Mathf.Max(coinCount, 20);
			coinCount = Mathf.Min(coinCount, 40);
			while (fs < 1f)
			{
				fs += Time.deltaTime;
				if (coinCount > 0)
				{
					UnitySingleton<ObjectPool>.Instance.GetObject(POOL_NAME.FLYINGCOINGROUP).SetPosition(_oneItem[_selectedIndex[0]].transform);
					UnitySingleton<TopUI>.Instance.InitGameCoin((int)Mathf.Lerp(start, end, fs));
					coinCount--;
				}
				yield return null;
			}
			// The counter only updates while coins are still spawning, so the final value is set
			// here.
			UnitySingleton<TopUI>.Instance.InitGameCoin(end);
		}
		// Refreshes the bottom bar item counts, stops the card animations and closes through
		// OnPopupCustom.
		UnitySingleton<BotUI>.Instance.SetHint();
		UnitySingleton<BotUI>.Instance.SetUndo();
		UnitySingleton<BotUI>.Instance.SetShuffle();
		for (int i = 0; i < _cardAni.Length; i++)
		{
			_cardAni[i].Stop();
		}
		base.OnPopupCustom();
	}
}
