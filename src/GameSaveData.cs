/*
 * Serializable snapshot of an in-progress game. SaveGamePlayData copies card state from
 * CardManager and scores and time from StageManager into its public fields, storing card
 * references as card _index values. It then serializes itself with ConvertData into
 * EncryptedPlayerPrefs under one key. LoadGamePlayData reads that key back into a new instance,
 * and AddComboStar increments _comboStar in the stored copy. An empty serialization result or a
 * load exception deletes the stored entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class GameSaveData
{
	public List<int>[] _lineCardList;
	public List<int>[] _resultCardList;
	public List<int> _appearCardList = new List<int>(24);
	public List<int> _upCardBaseList = new List<int>(52);
	public List<int> _cardBaseList = new List<int>(52);
	public List<MOVE_INFO> _moveInfoStack = new List<MOVE_INFO>();
	public List<int> _isMoveOneMoreCard = new List<int>();
	public List<int> _appear3Card = new List<int>();
	
	public bool _gameClear = false;
	public bool _canAutoCheckClick;
	public bool _canAppearCard;
	
	public int _appearThreeCardCount;
	public int _canUndoCount;
	public int _autoCompleteCount;
	public int _currentAppearIndex = 0;
	public int _currentClickCardIndex = 0;
	public int _appear1Card;
	public int _appear2Card;
	public int _coin = 0;
	
	public int _clickShuffleCount = 0;
	public int _moveCount = 0;
	public int _comboRunCount = 0;
	public int _combo = 0;
	public int _comboStar = 0;
	
	public int _luckyCardCount;
	public LUCKY_CARD_ITEM _luckyCardKind;
	
	public float _gameTime = 0f;
	public GameMode _gameKind;
	
	/// <summary>
	/// One entry per card of CardManager.WholeCardList, in that list's order.
	/// </summary>
	public List<SAVE_CARD_INFO> _wholeCardInfo = new List<SAVE_CARD_INFO>(52);
	public int[] _cardLineCount;
	
	/// <summary>
	/// The PlayerPrefs key that every save, load and delete here uses.
	/// </summary>
	private const string _saveFileName = "SAVED_GAME_DATA";
	
	public bool _isBalloonOn = false;
	public float _balloonDelay = 0f;
	
	public List<RETRY_INFO> _retryData = new List<RETRY_INFO>();
	
	/// <summary>
	/// One entry per _botBase slot, recording whether its collider was enabled.
	/// </summary>
	public bool[] _botBaseCollider;
	public bool _isLuckyCardBonus;
	public void SaveGamePlayData()
	{
		List<CCard> cardList;
		cardList = CardManager.Instance.WholeCardList;
		
		SAVE_CARD_INFO newCardInfo;
		newCardInfo = new SAVE_CARD_INFO();
		CCard card = null;
		
		_wholeCardInfo.Clear();
		
		CardManager cardMgr = CardManager.Instance;
		
		_retryData = cardMgr.RetryCardInfo;
		
		// Each card is flattened to plain values. Links to other cards and positions become
		// indexes or lines, with -1 or CARD_LINE.NONE when absent, so the data can be serialized
		// without object references.
		for (int i = 0; i != cardList.Count; ++i)
		{
			card = cardList[i];
			
			newCardInfo._index					= card._index;
			newCardInfo._isActive				= card._isActive;
			newCardInfo._isActiveCard			= card._isActiveCard;
			newCardInfo._cardNum				= card._cardNum;
			newCardInfo._depth					= card._depth;
			newCardInfo._preDepth				= card._preDepth;
			newCardInfo._line					= card._cardLine;
			
			if (null != card._parentCard)
				newCardInfo._parentCardIndex	= card._parentCard._index;
			else
				newCardInfo._parentCardIndex	= -1;
			
			if (null != card._cardBasePos)
				newCardInfo._basePosLine		= card._cardBasePos._cardLine;
			else
				newCardInfo._basePosLine		= CARD_LINE.NONE;
			
			if (null != card._cardResultPos)
				newCardInfo._resultPosLine		= card._cardResultPos._cardLine;
			else
				newCardInfo._resultPosLine		= CARD_LINE.NONE;
			
			newCardInfo._poolName				= card._poolName;
			newCardInfo._status					= card._status;
			newCardInfo._position				= card._position;
			
			_wholeCardInfo.Add(newCardInfo);
		}
		
		List<CCard> cards;
		cards = cardMgr.AppearCardList;
		_appearCardList.Clear();
		for (int i = 0; i != cards.Count; ++i)
		{
			_appearCardList.Add(cards[i]._index);
		}
		
		cards = cardMgr.UpCardBaseList;
		_upCardBaseList.Clear();
		for (int i = 0; i != cards.Count; ++i)
		{
			_upCardBaseList.Add(cards[i]._index);
		}
		
		cards = cardMgr.CardBaseList;
		_cardBaseList.Clear();
		for (int i = 0; i != cards.Count; ++i)
		{
			_cardBaseList.Add(cards[i]._index);
		}
		
		MOVE_INFO[] moveList;
		// Stored in reverse of ToArray order: an array [A, B, C] is saved as [C, B, A].
		moveList = cardMgr.MoveInfoStack.ToArray();
		_moveInfoStack.Clear();
		for (int i = moveList.Length - 1; i >= 0; --i)
		{
			_moveInfoStack.Add(moveList[i]);
		}
		
		// -1 marks an empty appear slot, matching the -1 used for a card with no parent.
		if (null != cardMgr._appear1Card)
			_appear1Card = cardMgr._appear1Card._index;
		else
			_appear1Card = -1;
		
		if (null != cardMgr._appear2Card)
			_appear2Card = cardMgr._appear2Card._index;
		else
			_appear2Card = -1;
		
		_appear3Card.Clear();
		CCard[] card3s;
		card3s = cardMgr.Appear3Card.ToArray();
		// Same reversal as the move history.
		for (int i = card3s.Length - 1; i >= 0; --i)
		{
			_appear3Card.Add(card3s[i]._index);
		}
		
		List<CCard>[] lineList;
		
		lineList = cardMgr.LineCardList;
		// Rebuilt on each save, sized to the current number of lines.
		_lineCardList = new List<int>[lineList.Length];
		for (int i = 0; i != lineList.Length; ++i)
		{
			_lineCardList[i] = new List<int>();
			for (int j = 0; j != lineList[i].Count; ++j)
			{
				_lineCardList[i].Add(lineList[i][j]._index);
			}
		}
		
		lineList = cardMgr.ResultCardList;
		_resultCardList = new List<int>[lineList.Length];
		for (int i = 0; i != lineList.Length; ++i)
		{
			_resultCardList[i] = new List<int>();
			for (int j = 0; j != lineList[i].Count; ++j)
			{
				_resultCardList[i].Add(lineList[i][j]._index);
			}
		}
		
		_cardLineCount = cardMgr.CardLineCount;
		
		_gameClear = cardMgr._gameClear;
		_canAutoCheckClick = cardMgr._canAutoCheckClick;
		_canAppearCard = cardMgr._canAppearCard;
		_appearThreeCardCount = cardMgr._appearThreeCardCount;
		_canUndoCount = cardMgr._canUndoCount;
		_autoCompleteCount = cardMgr._autoCompleteCount;
		_currentAppearIndex = cardMgr._currentAppearIndex;
		_currentClickCardIndex = cardMgr._currentClickCardIndex;
		
		StageManager stageManager;
		// Needs a scene object named StageManager; otherwise Find returns null and the next line
		// throws.
		stageManager = GameObject.Find("StageManager").GetComponent<StageManager>();
		
		_coin = stageManager._coin;
		
		_gameTime = stageManager._gameTime;
		_gameKind = AppManager.Instance.UserOption.game_mode;
		
		_isMoveOneMoreCard = cardMgr.IsMoveOneMoreCard;
		
		_botBaseCollider = new bool[cardMgr._botBase.Length];
		for (int i = 0; i < _botBaseCollider.Length; ++i)
		{
			_botBaseCollider[i] = cardMgr._botBase[i].GetColliderEnable;
		}
		
		_clickShuffleCount = cardMgr._clickShuffleCount;
		_moveCount = cardMgr._moveCount;
		_combo = stageManager._combo;
		_comboStar = stageManager._comboStar;
		_comboRunCount = stageManager._comboRun;
		
		_isLuckyCardBonus = cardMgr._isLuckyBonus;
		_luckyCardCount = cardMgr._luckyBonusCount;
		_luckyCardKind = cardMgr._luckyBonusKind;
		
		string stream = ConvertData.SaveData(this);
		
		// An empty result removes the previous save instead of keeping it, so a later load returns
		// null.
		if (string.IsNullOrEmpty(stream) == true)
		{
			DeleteData();
			return;
		}
		
		EncryptedPlayerPrefs.SetString(_saveFileName, stream);
	}
	
	/// <summary>
	/// Works on the stored save, not on this instance: it loads, adds one combo star and writes
	/// back. With no stored save it does nothing.
	/// </summary>
	public void AddComboStar()
	{
		GameSaveData data = LoadGamePlayData();
		
		if(data != null)
			data._comboStar+=1;
		else
			return;
		
		string stream = ConvertData.SaveData(data);
		
		if (string.IsNullOrEmpty(stream) == true)
		{
			DeleteData();
			return;
		}
		EncryptedPlayerPrefs.SetString(_saveFileName, stream);
	}
	
	public GameSaveData LoadGamePlayData()
	{
		if (EncryptedPlayerPrefs.HasKey(_saveFileName) == false)
		{
			return null;
		}
		
		GameSaveData data = null;
		try
		{
			data = (GameSaveData)ConvertData.LoadData(EncryptedPlayerPrefs.GetString(_saveFileName));
			
			// A null result returns null without deleting the stored key, unlike an exception.
			if (data == null)
			{
				return null;
			}
			
			return data;
		}
		catch (Exception)
		{
			// Any error while deserializing or casting discards the stored data, so the same bad
			// save is not read again.
			DeleteData();
			return null;
		}
	}
	
	public void DeleteData()
	{
		if (EncryptedPlayerPrefs.HasKey(_saveFileName) == true)
		{
			EncryptedPlayerPrefs.DeleteKey(_saveFileName);
		}
	}
}
