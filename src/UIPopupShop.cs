/*
 * Runs a shop popup with three tabs: item and currency packs bought through the in-app store, card
 * decks bought with stars or unlocked by conditions, and table backgrounds. OnAwake caches child
 * widgets by hierarchy path. SetShopKind or CanPurchaseCardOpden then reload the sorted card and
 * table lists, restyle the tab buttons and fill the chosen tab through CheckShopKind. On the card
 * tab, a grid and a centered detail carousel report back through OnCenterScroll and
 * OnFinishedSetFocus, which feed SetAbilityInfo and SetFocusDetailInfo to set the action button
 * and an optional countdown coroutine. After an item or star purchase, pooled icons fly toward the
 * counters, and _flyingCount blocks tab switches, purchase clicks, closing and the back key until
 * the flights report back.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.Purchasing;
using PROTOCOL.GAME;

public class UIPopupShop : UIPopupBase
{
	/// <summary>
	/// Root objects of the three tab pages; each branch of CheckShopKind activates one of them and
	/// deactivates the other two.
	/// </summary>
	GameObject _itemTab = null;
	GameObject _cardTab = null;
	GameObject _bgTab = null;

	/// <summary>
	/// Label under the item tab that OnAwake enables.
	/// </summary>
	UILabel _removeAdLabel = null;

	/// <summary>
	/// Item scroll widgets; OnAwake positions the parent and sets the panel clip height from index
	/// 0 of the two arrays below.
	/// </summary>
	Transform _itemScrollParentTr;
	Transform _ItemScrollTr;
	UIPanel _itemScrollPanel;
	UIGrid _itemScrollGrid;

	/// <summary>
	/// Only index 0 is applied, in OnAwake, to place the item scroll parent together with the clip
	/// height at the same index of _itemScrollPanelYSize.
	/// </summary>
	Vector3[] _itemScrollPos = new Vector3[]
	{
		new Vector3(0f, -105f, 0f),
		new Vector3(0f, -75f, 0f),
	};

	/// <summary>
	/// Clip heights paired by index with _itemScrollPos; OnAwake writes entry 0 (730) into the w
	/// component of the panel's baseClipRegion, the height in NGUI's region vector.
	/// </summary>
	float[] _itemScrollPanelYSize = new float[]
	{
		730f,
		790f,
	};

	/// <summary>
	/// _gridVisible lists card decks and _detailGridVisible is the carousel over the same
	/// userViewCardList; _tableList lists tables. Each is fed by the index callbacks in the For
	/// Grid region.
	/// </summary>
	CUIListView _gridVisible = null;
	CUIListView _detailGridVisible = null;
	CUIListView _tableList = null;

	/// <summary>
	/// _detailObj is the carousel page and _scrollViewObj the card grid page; OnClickDetail and
	/// OnClickDetailClose swap which one is active.
	/// </summary>
	GameObject _detailObj = null;
	GameObject _scrollViewObj = null;
	GameObject _tableScrollViewObj = null;

	Transform _detailPanel = null;
	/// <summary>
	/// Assigned in OnAwake from the carousel scroll view; its onCenter and onFinished callbacks are
	/// wired there.
	/// </summary>
	public UICenterOnChild _detailCenterOnChild = null;

	/// <summary>
	/// Ability row of the detail panel, filled by SetAbilityInfo; _abilityValueTr is shifted per
	/// language in OnClickDetail.
	/// </summary>
	GameObject _abilityObj = null;
	UILabel _abilityName = null;
	UILabel _abilityValue = null;
	UISprite _abilitySprite = null;
	Transform _abilityValueTr = null;

	/// <summary>
	/// Local positions of the ability value label, indexed by (int)AppManager.Language in
	/// OnClickDetail; a language value at or past these 8 entries falls back to entry 0.
	/// </summary>
	Vector3[] _abilityLocalPos = new Vector3[]
	{
		new Vector3(-26f, -102f, 0f),
		new Vector3(19.5f, -102f, 0f),
		new Vector3(-26f, -102f, 0f),
		new Vector3(-26f, -102f, 0f),
		new Vector3(-26f, -102f, 0f),
		new Vector3(23f, -102f, 0f),
		new Vector3(24f, -102f, 0f),
		new Vector3(24f, -102f, 0f),
	};

	/// <summary>
	/// Detail action button; SetFocusDetailInfo switches its color, sprite name and which of the
	/// Own, NoOwn and Lock children is shown.
	/// </summary>
	UISprite _detailBtn = null;

	GameObject _detailOwn = null;
	GameObject _detailNoOwn = null;
	GameObject _detailLock = null;

	/// <summary>
	/// _detailOwnLabel shows Use, In use, the buy text or the countdown written by
	/// LimitedTimeCheckProc; _detailNoOwnLabel shows the star cost.
	/// </summary>
	UILabel _detailOwnLabel = null;
	UILabel _detailNoOwnLabel = null;

	/// <summary>
	/// _detailContent holds the card description and _detailUnlock the unlock condition;
	/// SetFocusDetailInfo shows only one of them.
	/// </summary>
	UILabel _detailContent = null;
	UILabel _detailUnlock = null;

	#region TOP MENU

	/// <summary>
	/// Sprites and labels of the three tab buttons, restyled on every CheckShopKind.
	/// </summary>
	UISprite _itemBtnSpr = null;
	UISprite _cardBtnSpr = null;
	UISprite _bgBtnSpr = null;

	UILabel _itemBtnLabel = null;
	UILabel _cardBtnLabel = null;
	UILabel _bgBtnLabel = null;

	/// <summary>
	/// New marker on the background tab button, toggled from AppManager.IsNewTable in
	/// CheckShopKind.
	/// </summary>
	UISprite _tableNewSpr = null;

	/// <summary>
	/// Owned over total counters for cards and tables, written by RefreshCardCount and
	/// RefreshTableCount.
	/// </summary>
	UILabel _currentCardCount = null;
	UILabel _currentTableCount = null;

	/// <summary>
	/// Tab styling arrays share one convention used by CheckShopKind: index 1 styles the selected
	/// tab and index 0 the two unselected ones, for position, size, depth, colors and label offset.
	/// </summary>
	Vector3[] _tabPos = new Vector3[]
	{
		new Vector3(0f, 0f, 0f),
		new Vector3(0f, 17f, 0f),
	};

	Vector3[] _tabLabelPos = new Vector3[]
	{
		new Vector3(0f, 17f, 0f),
		new Vector3(0f, 7.5f, 0f),
	};

	Dimension[] _tabDimension = new Dimension[]
	{
		new Dimension(150, 100),
		new Dimension(150, 100),
	};

	/// <summary>
	/// The selected tab gets depth -1 so it draws over the unselected tabs at -2.
	/// </summary>
	int[] _tabDepth = new int[]
	{
		-2,
		-1,
	};

	Color[] _tabColor = new Color[]
	{
		new Color(0.305f, 0.235f, 0.556f, 1f),
		new Color(0.294f, 0.537f, 0.862f, 1f),
	};

	Color[] _tabLabelColor = new Color[]
	{
		new Color(1f, 1f, 1f, 1f),
		new Color(0f, 0.941f, 1f, 1f),
	};

	/// <summary>
	/// Layouts for the two limited blocks, the special block and the grid, chosen by CheckItemPos
	/// from which limited decks are owned; the assignment order differs per case, so owned limited
	/// blocks end up lowest.
	/// </summary>
	Vector3[] _onePos = new Vector3[]
	{
		new Vector3(0f, 230f, 0f),
		new Vector3(0f, -55f, 0f),
		new Vector3(0f, -340f, 0f),
		new Vector3(0f, -540f, 0f),
	};

	Vector3[] _twoPos = new Vector3[]
	{
		new Vector3(0f, 230f, 0f),
		new Vector3(0f, -55f, 0f),
		new Vector3(0f, -250f, 0f),
		new Vector3(0f, -910f, 0f),
	};

	Vector3[] _threePos = new Vector3[]
	{
		new Vector3(0f, 230f, 0f),
		new Vector3(0f, 30f, 0f),
		new Vector3(0f, -625f, 0f),
		new Vector3(0f, -910f, 0f),
	};

	/// <summary>
	/// Button tints: 0 for an available ad-skip button, 1 for an available limited package button,
	/// 2 for a bought item, which RefreshNoneConsumeBtns pairs with a disabled collider.
	/// </summary>
	Color[] _btnColors = new Color[]
	{
		new Color(0.305f, 0.235f, 0.556f, 1f),
		new Color(0f, 0.565f, 1f, 1f),
		new Color(0.411f, 0.411f, 0.411f, 1f),
	};

	/// <summary>
	/// Static, so the last selected tab survives across popup instances and is what the SHOP_KIND
	/// property reports.
	/// </summary>
	private static SHOP_KIND _shopKind;

	public SHOP_KIND SHOP_KIND
	{
		get
		{
			return _shopKind;
		}
	}

	/// <summary>
	/// Animation on the detail button; SetFocusDetailInfo stops it for each card and replays it for
	/// affordable star cards and for free cards.
	/// </summary>
	Animation _btnAnimation = null;

	/// <summary>
	/// Index 1 tints the button of the equipped card; index 0 tints locked, star-priced, IAB and
	/// event cards in SetFocusDetailInfo.
	/// </summary>
	static Color[] _btnSprColor = new Color[]
	{
		new Color(0.207f, 0.427f, 0.721f, 1f),
		new Color(0.654f, 0.843f, 0.007f, 1f),
	};

	/// <summary>
	/// 0 : in use
	/// 1 : not use
	/// </summary>
	static string[] _btnSprNames = new string[]
	{
		"detail_bt1",
		"detail_bt2",
	};

	/// <summary>
	/// 0 : in use
	/// 1 : not use
	/// </summary>
	static Color[] _useLabelColor = new Color[]
	{
		new Color(0.294f, 0.537f, 0.862f, 1f),
		new Color(1f, 1f, 1f, 1f),
	};

	/// <summary>
	/// Movable blocks inside the item scroll view; CheckItemPos sets their local positions and
	/// FocusItemScroll reads the grid's y.
	/// </summary>
	Transform _limited_01_tr = null;
	Transform _limited_02_tr = null;
	Transform _special_tr = null;
	Transform _grid_tr = null;

	/// <summary>
	/// Start points of flying item and star icons in CallFlyingItem and CallFlyingStarProc.
	/// </summary>
	Transform _shufflePos = null;
	Transform _hintPos = null;
	Transform _undoPos = null;
	Transform _starPos = null;

	/// <summary>
	/// OnAwake resolves all three to the same BgCard transform, so the three icons of a special
	/// purchase take off from one point.
	/// </summary>
	Transform _specialHintPos = null;
	Transform _specialUndoPos = null;
	Transform _specialShufflePos = null;

	// 아이템 버튼
	UILabel _shuffle5Price = null;
	UILabel _shuffle25Price = null;
	UILabel _hint5Price = null;
	UILabel _hint25Price = null;
	UILabel _undo5Price = null;
	UILabel _undo25Price = null;
	UILabel _specialPrice = null;
	UILabel _limitedPrice = null;
	UILabel _limited2Price = null;
	UILabel _star100Price = null;
	UILabel _star500Price = null;
	UILabel _adSkipPrice = null;

	UILabel _shuffle5Title = null;
	UILabel _shuffle25Title = null;
	UILabel _hint5Title = null;
	UILabel _hint25Title = null;
	UILabel _undo5Title = null;
	UILabel _undo25Title = null;
	UILabel _limitedTitle = null;
	UILabel _limited2Title = null;
	UILabel _specialTitle = null;

	UISprite _specialStar = null;
	UISprite _shuffle5Star = null;
	UISprite _shuffle25Star = null;
	UISprite _hint5Star = null;
	UISprite _hint25Star = null;
	UISprite _undo5Star = null;
	UISprite _undo25Star = null;

	UISprite _limitedBtnSpr = null;
	UISprite _limited2BtnSpr = null;
	UISprite _adSkipBtnSpr = null;
	BoxCollider2D _limitedCollider = null;
	BoxCollider2D _limited2Collider = null;
	BoxCollider2D _adSkipCollider = null;

	UILabel _star100Title = null;
	UILabel _star500Title = null;
	UILabel _adSkipTitle = null;

	UILabel _specialShuffleCountLabel = null;
	UILabel _specialHintCountLabel = null;
	UILabel _specialUndoCountLabel = null;

	/// <summary>
	/// Owned-count widgets that flying icons travel to; FlyingItemComplete refreshes the matching
	/// label and plays its animation as each flight lands.
	/// </summary>
	Transform _ownShuffleTr = null;
	Transform _ownUndoTr = null;
	Transform _ownHintTr = null;

	UILabel _ownShuffleCount = null;
	UILabel _ownHintCount = null;
	UILabel _ownUndoCount = null;

	Animation _ownShuffleAni = null;
	Animation _ownHintAni = null;
	Animation _ownUndoAni = null;

	Transform _botItemPos = null;

	GameObject _cardBtnOBj = null;

	GameObject _bgBtnObj = null;

	/// <summary>
	/// Sids of cards the player has centered in the carousel; OnFinishedSetFocus adds each sid once
	/// and SetViewNewCard reports them. Only OnAwake clears it.
	/// </summary>
	public List<int> _focusedCardId = new List<int>();
	#endregion

	/// <summary>
	/// Row slots in the item grid; when ad skip is owned, RefreshNoneConsumeBtns moves the
	/// video-skip row to slot 4 and star, shuffle, hint and undo into slots 0 to 3.
	/// </summary>
	Vector3[] _bottomItemLocalPoses = new Vector3[]
	{
		new Vector3(0f, 0f, 0f),
		new Vector3(0f, -115f, 0f),
		new Vector3(0f, -230f, 0f),
		new Vector3(0f, -345f, 0f),
		new Vector3(0f, -460f, 0f),
	};

	int[] _focusPos = new int[]
	{
		0,
		1000,
		1000,
	};

	/// <summary>
	/// Row transforms of the item grid moved by RefreshNoneConsumeBtns.
	/// </summary>
	Transform _videoSkipTr = null;
	Transform _starTr = null;
	Transform _shuffleTr = null;
	Transform _hintTr = null;
	Transform _undoTr = null;

	#region CARD
	/// <summary>
	/// Card decks shown by both card list views, sorted by LoadUserViewCardList; grid indexes and
	/// _focusIndex are positions in this list, so reloading it changes what they point to.
	/// </summary>
	[SerializeField]
	private List<ExportCardDeck> userViewCardList = new List<ExportCardDeck>();

	/// <summary>
	/// Tables shown by _tableList, sorted by LoadUserViewTableList in the same way as the cards.
	/// </summary>
	[SerializeField]
	private List<ExportTable> userViewTableList = new List<ExportTable>();
	#endregion

	/// <summary>
	/// Restore purchases button; every path shown keeps it inactive.
	/// </summary>
	GameObject _restorObj = null;

	/// <summary>
	/// Public and not assigned in OnAwake, so it has to be set on the component before OnAwake
	/// calls Init on it.
	/// </summary>
	public CScrollFocus _itemShopFocus;
	ITEM_SCROLL_FOCUS _itemScrollFocus;

	/// <summary>
	/// Benefit summary on the card tab, filled by RefreshMyBenefit.
	/// </summary>
	GameObject _myInfoObj = null;
	UILabel _bonusCoinValue = null;
	UILabel _bonusStarValue = null;
	UILabel _cardCollectionValue = null;
	UILabel _cardCollectionDeck = null;
	UILabel _menuDiscountValue = null;
	UISprite _bonusCoinIcon = null;
	UISprite _cardCollectionTitleIcon = null;
	UISprite _cardCollectionIcon = null;

	/// <summary>
	/// Transform.Find returns null for a missing path, so a renamed child makes the following
	/// .gameObject or GetComponent call throw and stops the rest of the setup.
	/// </summary>
	protected override void OnAwake()
	{
		base.OnAwake();

		// Starts each instance with no cards recorded as viewed.
		_focusedCardId.Clear();

		#region INIT SHOP

		_itemTab = transform.Find("Bg/ItemShop").gameObject;
		_cardTab = transform.Find("Bg/CardDeckShop").gameObject;
		_bgTab = transform.Find("Bg/BackgroundShop").gameObject;

		_removeAdLabel = _itemTab.transform.Find("Label").GetComponent<UILabel>();

		_cardBtnOBj = transform.Find("Bg/CardBtnObj").gameObject;
		_bgBtnObj = transform.Find("Bg/BgBtnObj").gameObject;

		_botItemPos = _itemTab.transform.Find("BotItemPos");
		_tableScrollViewObj = _bgTab.transform.Find("TableScrollObj/Scroll View").gameObject;
		// The table list view gets its scroll object and prefab here but no callbacks;
		// CheckShopKind attaches them the first time the background tab opens.
		_tableList = new CUIListView();
		_tableList.m_scItemList = _bgTab.transform.Find("TableScrollObj/Scroll View").gameObject;
		_tableList.m_pfItem = Resources.Load<GameObject>("Prefab/Objectpool/TableItem");

		_scrollViewObj = _cardTab.transform.Find("CardScrollObj/Scroll View").gameObject;
		_gridVisible = new CUIListView();
		_gridVisible.m_scItemList = _cardTab.transform.Find("CardScrollObj/Scroll View").gameObject;
		_gridVisible.m_pfItem = Resources.Load<GameObject>("Prefab/Objectpool/CardDeck");

		_myInfoObj = _cardTab.transform.Find("MyInfo").gameObject;
		_bonusCoinValue = _myInfoObj.transform.Find("Bg/BonusCoin/value").GetComponent<UILabel>();
		_bonusStarValue = _myInfoObj.transform.Find("Bg/BonusStar/value").GetComponent<UILabel>();
		_cardCollectionValue = _myInfoObj.transform.Find("Bg/Collection/value").GetComponent<UILabel>();
		_cardCollectionDeck = _myInfoObj.transform.Find("Bg/Collection/Sprite/Label").GetComponent<UILabel>();
		_menuDiscountValue = _myInfoObj.transform.Find("Bg/MenuDiscount/value").GetComponent<UILabel>();

		_bonusCoinIcon = _myInfoObj.transform.Find("Bg/BonusCoin/icon").GetComponent<UISprite>();
		_cardCollectionTitleIcon = _myInfoObj.transform.Find("Bg/Collection/Sprite").GetComponent<UISprite>();
		_cardCollectionIcon = _myInfoObj.transform.Find("Bg/Collection/icon").GetComponent<UISprite>();

		// The bonus coin and collection icons all use the RESULT coin sprite.
		_bonusCoinIcon.spriteName = AppManager.GetCoinSprNames(COIN_SPR_KIND.RESULT);
		_cardCollectionTitleIcon.spriteName = AppManager.GetCoinSprNames(COIN_SPR_KIND.RESULT);
		_cardCollectionIcon.spriteName = AppManager.GetCoinSprNames(COIN_SPR_KIND.RESULT);

		_detailObj = _cardTab.transform.Find("DetailObj").gameObject;
		_detailPanel = _detailObj.transform.Find("DetailScrollView");
		_detailGridVisible = new CUIListView();
		_detailGridVisible.m_scItemList = _detailPanel.gameObject;
		_detailGridVisible.m_pfItem = Resources.Load<GameObject>("Prefab/Objectpool/DetailCard");

		_detailCenterOnChild = _detailObj.transform.Find("DetailScrollView").GetComponent<UICenterOnChild>();
		// onCenter fires as a child becomes centered and refreshes the detail panel through
		// OnCenterScroll; onFinished goes to an empty handler.
		_detailCenterOnChild.springStrength = 20;
		_detailCenterOnChild.onFinished = OnFinishedScroll;
		_detailCenterOnChild.onCenter = OnCenterScroll;

		_abilityObj = _detailObj.transform.Find("DetailBtnUiPanel/AbilityObj").gameObject;
		_abilityName = _abilityObj.transform.Find("AbilityName").GetComponent<UILabel>();
		_abilityValueTr = _abilityObj.transform.Find("AbilityValue");
		_abilityValue = _abilityValueTr.GetComponent<UILabel>();
		_abilitySprite = _abilityValueTr.Find("Sprite").GetComponent<UISprite>();

		_detailBtn = _detailObj.transform.Find("DetailBtnUiPanel/Btn").GetComponent<UISprite>();
		_btnAnimation = _detailBtn.GetComponent<Animation>();

		_detailOwn = _detailBtn.transform.Find("Own").gameObject;
		_detailOwnLabel = _detailOwn.transform.Find("Label").GetComponent<UILabel>();
		_detailNoOwn = _detailBtn.transform.Find("NoOwn").gameObject;
		_detailNoOwnLabel = _detailNoOwn.transform.Find("Label").GetComponent<UILabel>();

		_detailLock = _detailBtn.transform.Find("Lock").gameObject;

		_detailContent = _detailObj.transform.Find("DetailBtnUiPanel/Content").GetComponent<UILabel>();
		_detailUnlock = _detailObj.transform.Find("DetailBtnUiPanel/Unlock").GetComponent<UILabel>();

		_itemBtnSpr = transform.Find("Bg/ItemBtnObj/ItemBtn").GetComponent<UISprite>();
		_itemBtnLabel = _itemBtnSpr.transform.Find("Label").GetComponent<UILabel>();

		_cardBtnSpr = transform.Find("Bg/CardBtnObj/CardBtn").GetComponent<UISprite>();
		_cardBtnLabel = _cardBtnSpr.transform.Find("Label").GetComponent<UILabel>();

		_bgBtnSpr = transform.Find("Bg/BgBtnObj/BgBtn").GetComponent<UISprite>();
		_bgBtnLabel = _bgBtnSpr.transform.Find("Label").GetComponent<UILabel>();
		_currentTableCount = _bgTab.transform.Find("Count").GetComponent<UILabel>();
		_tableNewSpr = _bgBtnSpr.transform.Find("new").GetComponent<UISprite>();

		_currentCardCount = _cardTab.transform.Find("Count").GetComponent<UILabel>();

		_itemScrollParentTr = transform.Find("Bg/ItemShop/ItemScrollObj");
		_ItemScrollTr = transform.Find("Bg/ItemShop/ItemScrollObj/ScrollView");
		_itemScrollGrid = _ItemScrollTr.Find("Grid").GetComponent<UIGrid>();
		_itemScrollPanel = _ItemScrollTr.GetComponent<UIPanel>();
		// baseClipRegion is copied, edited and written back because Vector4 is a struct; editing
		// the copy alone would not reach the panel.
		Vector4 region = _itemScrollPanel.baseClipRegion;
		_itemScrollParentTr.localPosition = _itemScrollPos[0];
		region.w = _itemScrollPanelYSize[0];
		_itemScrollPanel.baseClipRegion = region;

		Transform parent = _itemScrollGrid.transform;

		{
			_shuffle5Price = parent.Find("Shuffle/Button1/price").GetComponent<UILabel>();
			_shuffle5Title = parent.Find("Shuffle/Button1/Label").GetComponent<UILabel>();
			_shuffle5Star = parent.Find("Shuffle/Button1/star").GetComponent<UISprite>();
			_shuffle25Price = parent.Find("Shuffle/Button2/price").GetComponent<UILabel>();
			_shuffle25Title = parent.Find("Shuffle/Button2/Label").GetComponent<UILabel>();
			_shuffle25Star = parent.Find("Shuffle/Button2/star").GetComponent<UISprite>();
		}

		{
			_hint5Price = parent.Find("Hint/Button1/price").GetComponent<UILabel>();
			_hint5Title = parent.Find("Hint/Button1/Label").GetComponent<UILabel>();
			_hint5Star = parent.Find("Hint/Button1/star").GetComponent<UISprite>();
			_hint25Price = parent.Find("Hint/Button2/price").GetComponent<UILabel>();
			_hint25Title = parent.Find("Hint/Button2/Label").GetComponent<UILabel>();
			_hint25Star = parent.Find("Hint/Button2/star").GetComponent<UISprite>();
		}

		{
			_undo5Price = parent.Find("Undo/Button1/price").GetComponent<UILabel>();
			_undo5Title = parent.Find("Undo/Button1/Label").GetComponent<UILabel>();
			_undo5Star = parent.Find("Undo/Button1/star").GetComponent<UISprite>();
			_undo25Price = parent.Find("Undo/Button2/price").GetComponent<UILabel>();
			_undo25Title = parent.Find("Undo/Button2/Label").GetComponent<UILabel>();
			_undo25Star = parent.Find("Undo/Button2/star").GetComponent<UISprite>();
		}

		_limited_01_tr = _ItemScrollTr.Find("ShopLimited");
		_limited_02_tr = _ItemScrollTr.Find("ShopLimited2");
		_special_tr = _ItemScrollTr.Find("ShopSpecial");
		_grid_tr = _ItemScrollTr.Find("Grid");

		_limitedCollider = _ItemScrollTr.Find("ShopLimited/Button1").GetComponent<BoxCollider2D>();
		_limitedBtnSpr = _limitedCollider.GetComponent<UISprite>();
		_limitedPrice = _ItemScrollTr.Find("ShopLimited/Button1/price").GetComponent<UILabel>();
		_limitedTitle = _ItemScrollTr.Find("ShopLimited/TextInfo").GetComponent<UILabel>();

		_limited2Collider = _ItemScrollTr.Find("ShopLimited2/Button1").GetComponent<BoxCollider2D>();
		_limited2BtnSpr = _limited2Collider.GetComponent<UISprite>();
		_limited2Price = _ItemScrollTr.Find("ShopLimited2/Button1/price").GetComponent<UILabel>();
		_limited2Title = _ItemScrollTr.Find("ShopLimited2/TextInfo").GetComponent<UILabel>();

		_specialPrice = _ItemScrollTr.Find("ShopSpecial/Button1/price").GetComponent<UILabel>();
		_specialStar = _ItemScrollTr.Find("ShopSpecial/Button1/star").GetComponent<UISprite>();
		_specialTitle = _ItemScrollTr.Find("ShopSpecial/TextInfo").GetComponent<UILabel>();

		_star100Price = parent.Find("Star/Button1/price").GetComponent<UILabel>();
		_star100Title = parent.Find("Star/Button1/Label").GetComponent<UILabel>();

		_star500Price = parent.Find("Star/Button2/price").GetComponent<UILabel>();
		_star500Title = parent.Find("Star/Button2/Label").GetComponent<UILabel>();

		_adSkipCollider = parent.Find("VideoSkip/Button1").GetComponent<BoxCollider2D>();
		_adSkipBtnSpr = _adSkipCollider.GetComponent<UISprite>();
		_adSkipPrice = parent.Find("VideoSkip/Button1/price").GetComponent<UILabel>();
		_adSkipTitle = parent.Find("VideoSkip/Button1/Label").GetComponent<UILabel>();

		// Star icons on the priced buttons start hidden.
		_specialStar.enabled = false;
		_shuffle5Star.enabled = false;
		_shuffle25Star.enabled = false;
		_hint5Star.enabled = false;
		_hint25Star.enabled = false;
		_undo5Star.enabled = false;
		_undo25Star.enabled = false;

		_ownShuffleTr = _botItemPos.Find("Shuffle");
		_ownHintTr = _botItemPos.Find("Hint");
		_ownUndoTr = _botItemPos.Find("Undo");

		_ownShuffleCount = _ownShuffleTr.Find("Label").GetComponent<UILabel>();
		_ownHintCount = _ownHintTr.Find("Label").GetComponent<UILabel>();
		_ownUndoCount = _ownUndoTr.Find("Label").GetComponent<UILabel>();

		_ownShuffleAni = _ownShuffleTr.GetComponent<Animation>();
		_ownHintAni = _ownHintTr.GetComponent<Animation>();
		_ownUndoAni = _ownUndoTr.GetComponent<Animation>();

		_hintPos = parent.Find("Hint/icon");
		_undoPos = parent.Find("Undo/icon");
		_shufflePos = parent.Find("Shuffle/icon");
		_starPos = parent.Find("Star/icon");

		// All three special start points resolve to the same card background.
		_specialHintPos = _ItemScrollTr.Find("ShopSpecial/Bg/BgCard");
		_specialUndoPos = _ItemScrollTr.Find("ShopSpecial/Bg/BgCard");
		_specialShufflePos = _ItemScrollTr.Find("ShopSpecial/Bg/BgCard");

		_videoSkipTr = parent.Find("VideoSkip");
		_starTr = parent.Find("Star");
		_shuffleTr = parent.Find("Shuffle");
		_hintTr = parent.Find("Hint");
		_undoTr = parent.Find("Undo");

		// Restore button hidden from the start; each tab branch of CheckShopKind hides it again.
		_restorObj = transform.Find("Bg/Restore").gameObject;
		_restorObj.SetActive(false);

		_removeAdLabel.enabled = true;

		#endregion INIT SHOP

		// Resets every card's detail status to FRONT before the carousel is first used.
		DetailCardStatusInit();

		// Initialises the store only when InappManager reports it is not yet initialized, so
		// reopening the shop does not repeat the setup; CheckPrice reads the same flag to choose
		// store or fallback prices.
		if (!UnitySingleton<InappManager>.Instance.IsInitialized())
		{
			UnitySingleton<InappManager>.Instance.InappInit();
		}

		_itemShopFocus.Init();
	}

	// 비소모품
	public void RefreshNoneConsumeBtns()
	{
		// 광고 스킵
		if (UnitySingleton<AppManager>.Instance.UserOption.hasAdsSkip)
		{
			// Ad skip owned: the button loses its collider, shows the completion text, is tinted
			// grey (_btnColors[2]) and its row moves below the other four rows.
			_adSkipCollider.enabled = false;
			_adSkipPrice.text = UnitySingleton<DataManager>.Instance.GetGameText("purchasecomplete");
			_adSkipBtnSpr.color = _btnColors[2];

			_videoSkipTr.localPosition = _bottomItemLocalPoses[4];
			_starTr.localPosition = _bottomItemLocalPoses[0];
			_shuffleTr.localPosition = _bottomItemLocalPoses[1];
			_hintTr.localPosition = _bottomItemLocalPoses[2];
			_undoTr.localPosition = _bottomItemLocalPoses[3];
		}
		else
		{
			// Not owned: collider and tint are restored, while the price label keeps what
			// CheckPrice last wrote.
			_adSkipCollider.enabled = true;
			_adSkipBtnSpr.color = _btnColors[0];
		}

		// 리미티드 01
		if (UnitySingleton<AppManager>.Instance.IsOwnCard((int)CARD_DECK_KIND.ALICE))
		{
			// Owning the ALICE deck marks the first limited package as bought, and owning OZ marks
			// the second, with the same disable, text and grey tint.
			_limitedCollider.enabled = false;
			_limitedPrice.text = UnitySingleton<DataManager>.Instance.GetGameText("purchasecomplete");
			_limitedBtnSpr.color = _btnColors[2];
		}
		else
		{
			_limitedCollider.enabled = true;
			_limitedBtnSpr.color = _btnColors[1];
		}

		// 리미티드 02
		if (UnitySingleton<AppManager>.Instance.IsOwnCard((int)CARD_DECK_KIND.OZ))
		{
			_limited2Collider.enabled = false;
			_limited2Price.text = UnitySingleton<DataManager>.Instance.GetGameText("purchasecomplete");
			_limited2BtnSpr.color = _btnColors[2];
		}
		else
		{
			_limited2Collider.enabled = true;
			_limited2BtnSpr.color = _btnColors[1];
		}
	}

	public override void OnOpenComplete()
	{
		// Outside a game the combo panel is handed to this popup's transform; OnKeyBack and
		// OnClickClose pass null to release it.
		if(!UnitySingleton<CardManager>.Instance._isInGame)
		{
			UnitySingleton<TopUI>.Instance.SwitchComboPanel(transform);
		}
	}

	/// <summary>
	/// Sets the status of every card in DataManager's full card list to FRONT, adding sids not yet
	/// present; entries for sids no longer listed stay as they were. Called from OnAwake and
	/// OnClickDetailClose.
	/// </summary>
	void DetailCardStatusInit()
	{
		if (null == _detailCardStatus) _detailCardStatus = new Dictionary<int, CARD_STATUS>();
		List<ExportCardDeck> dataList = UnitySingleton<DataManager>.Instance.GetAllCardDeckDataToList();
		for (int i = 0; i < dataList.Count; i++)
		{
			if (!_detailCardStatus.ContainsKey(dataList[i].sid))
			{
				_detailCardStatus.Add(dataList[i].sid, CARD_STATUS.FRONT);
			}
			else
			{
				_detailCardStatus[dataList[i].sid] = CARD_STATUS.FRONT;
			}
		}
	}

	/// <summary>
	/// Static, so card statuses are shared by all shop instances and persist after the popup
	/// closes.
	/// </summary>
	public static Dictionary<int, CARD_STATUS> _detailCardStatus = new Dictionary<int, CARD_STATUS>();

	void OnFinishedScroll()
	{
	}

	/// <summary>
	/// Maps only CARD_EFFECT_KIND.COIN to a localized name; any other kind yields an empty string.
	/// </summary>
	private string GetAbilityName(CARD_EFFECT_KIND kind)
	{
		string str = string.Empty;

		switch (kind)
		{
			case CARD_EFFECT_KIND.COIN:
				str = UnitySingleton<DataManager>.Instance.GetGameText("abilitycoin");
				break;
		}

		return str;
	}

	/// <summary>
	/// Fills the ability row from a card's effect kind and value and, when the row carries a
	/// UITable, repositions it so the changed label widths lay out again.
	/// </summary>
	private void SetAbilityInfo(ExportCardDeck card_data)
	{
		// Kind 0 shows the coin bonus only when the player's coin effect total is non-zero; a zero
		// total hides the row.
		if (card_data.kind == 0)
		{
			if (UnitySingleton<AppManager>.Instance.GetResultCardEffect()._coin == 0)
			{
				_abilityObj.SetActive(false);
			}
			else
			{
				_abilityName.text = UnitySingleton<DataManager>.Instance.GetGameText("abilitycoin");

				// An owned card shows the player's coin effect total; an unowned one shows the
				// larger of its own effect and that total. With a total of 30, an effect of 20
				// shows +30 and an effect of 50 shows +50.
				if (UnitySingleton<AppManager>.Instance.IsOwnCard(card_data.sid))
				{
					// The #,##0 pattern adds group separators, so 1234 becomes +1,234.
					_abilityValue.text = string.Format("+{0:#,##0}", UnitySingleton<AppManager>.Instance.GetResultCardEffect()._coin);
				}
				else if (card_data.effect < UnitySingleton<AppManager>.Instance.GetResultCardEffect()._coin)
				{
					_abilityValue.text = string.Format("+{0:#,##0}", UnitySingleton<AppManager>.Instance.GetResultCardEffect()._coin);
				}
				else
				{
					_abilityValue.text = string.Format("+{0:#,##0}", card_data.effect);
				}

				_abilitySprite.spriteName = AppManager.GetCoinSprNames(COIN_SPR_KIND.RESULT);
				_abilitySprite.width = 48;
				_abilitySprite.height = 48;

				UITable table = _abilityObj.GetComponent<UITable>();
				if (null != table)
				{
					table.Reposition();
				}
			}
		}
		else
		{
			// Every nonzero kind reactivates the row, which the kind 0 branch may have hidden for
			// an earlier card.
			_abilityObj.SetActive(true);

			// Coin cards use the same owned and larger-of rule as kind 0 and the 48 pixel coin
			// icon.
			if (card_data.kind == CARD_EFFECT_KIND.COIN)
			{
				_abilityName.text = UnitySingleton<DataManager>.Instance.GetGameText("abilitycoin");

				if (UnitySingleton<AppManager>.Instance.IsOwnCard(card_data.sid))
				{
					_abilityValue.text = string.Format("+{0:#,##0}", UnitySingleton<AppManager>.Instance.GetResultCardEffect()._coin);
				}
				else if (card_data.effect < UnitySingleton<AppManager>.Instance.GetResultCardEffect()._coin)
				{
					_abilityValue.text = string.Format("+{0:#,##0}", UnitySingleton<AppManager>.Instance.GetResultCardEffect()._coin);
				}
				else
				{
					_abilityValue.text = string.Format("+{0:#,##0}", card_data.effect);
				}

				_abilitySprite.spriteName = AppManager.GetCoinSprNames(COIN_SPR_KIND.RESULT);
				_abilitySprite.width = 48;
				_abilitySprite.height = 48;
			}
			else if (card_data.kind == CARD_EFFECT_KIND.STAR)
			{
				// Star cards show the player's star effect total when owned and the card's own
				// effect otherwise, with no larger-of comparison, and use a 40 pixel star icon.
				_abilityName.text = UnitySingleton<DataManager>.Instance.GetGameText("abilitycoin");

				if (UnitySingleton<AppManager>.Instance.IsOwnCard(card_data.sid))
				{
					_abilityValue.text = string.Format("+{0:#,##0}", UnitySingleton<AppManager>.Instance.GetResultCardEffect()._star);
				}
				else
				{
					_abilityValue.text = string.Format("+{0:#,##0}", card_data.effect);
				}

				_abilitySprite.spriteName = "resultStar";
				_abilitySprite.width = 40;
				_abilitySprite.height = 40;
			}
			else if (card_data.kind == CARD_EFFECT_KIND.HINT)
			{
				// Hint, undo and shuffle cards show the card's effect and their item icon, keeping
				// the sprite size set for the previous card.
				_abilityName.text = "Free Item";
				_abilityValue.text = string.Format("+{0:#,##0}", card_data.effect);
				_abilitySprite.spriteName = "shophint";
			}
			else if (card_data.kind == CARD_EFFECT_KIND.UNDO)
			{
				_abilityName.text = "Free Item";
				_abilityValue.text = string.Format("+{0:#,##0}", card_data.effect);
				_abilitySprite.spriteName = "shopundo";
			}
			else if (card_data.kind == CARD_EFFECT_KIND.SHUFFLE)
			{
				_abilityName.text = "Free Item";
				_abilityValue.text = string.Format("+{0:#,##0}", card_data.effect);
				_abilitySprite.spriteName = "shopshuffle";
			}
			else if (card_data.kind == CARD_EFFECT_KIND.BALLOON_X2)
			{
				_abilityName.text = "Balloon Item";
				// Shown as a multiplier, so an effect of 2 reads x2.
				_abilityValue.text = string.Format("x{0:#,##0}", card_data.effect);
				_abilitySprite.spriteName = "shopnoads";
			}

			UITable table = _abilityObj.GetComponent<UITable>();
			if (null != table)
			{
				table.Reposition();
			}
		}
	}

	// 내 혜택 갱신하기
	public void RefreshMyBenefit()
	{
		// Reads the current coin and star effect totals once and formats them with group
		// separators.
		ResultCoinStar coinStar = UnitySingleton<AppManager>.Instance.GetResultCardEffect();

		_bonusCoinValue.text = string.Format("{0:#,##0}", coinStar._coin);
		_bonusStarValue.text = string.Format("{0:#,##0}", coinStar._star);
		_cardCollectionDeck.text = string.Format("{0:#,##0} / {1} )", UnitySingleton<FirebaseDatabaseManager>.Instance._cardCollectBonus, UnitySingleton<DataManager>.Instance.GetGameText("deck"));
		// Collection value is the owned deck count times the per-deck bonus, e.g. 12 decks with a
		// bonus of 5 show 60.
		_cardCollectionValue.text = string.Format("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserItem.cardOwnDeck.Count * UnitySingleton<FirebaseDatabaseManager>.Instance._cardCollectBonus);
		_menuDiscountValue.text = string.Format("{0}%", UnitySingleton<DataManager>.Instance.GetCookMenuSale());
	}

	/// <summary>
	/// Sets the detail button and texts for _detailCard from ownership, unlock state and cost kind,
	/// and starts or stops the countdown coroutine from the card's limit date.
	/// </summary>
	private void SetFocusDetailInfo()
	{
		// Nothing to show until a card has been centered.
		if (null == _detailCard)
		{
			return;
		}

		// Without a limit date the tick is zeroed and any running countdown stopped; a zero
		// _limitedTick also lets the FREE branch write its Use label.
		if (string.IsNullOrEmpty(_detailCard._data.limitdate))
		{
			_limitedTick = 0;

			if (null != _limitedTimeCheck)
			{
				StopCoroutine(_limitedTimeCheck);
				_limitedTimeCheck = null;
			}
		}
		else
		{
			// The date is split on '-' into year, month and day; fewer than three parts or a
			// non-numeric part throws here.
			string[] parse = _detailCard._data.limitdate.Split('-');
			_limitedTick = new System.DateTime(Convert.ToInt32(parse[0]), Convert.ToInt32(parse[1]), Convert.ToInt32(parse[2])).Ticks;

			// Starts the countdown only when none is running; a running one reads _limitedTick
			// each second, so it follows the newly set date.
			if (null == _limitedTimeCheck)
			{
				_limitedTimeCheck = LimitedTimeCheckProc();
				StartCoroutine(_limitedTimeCheck);
			}
		}

		// Stops the animation left from the previous card; it is replayed below only when needed.
		_btnAnimation.Stop();

		_detailContent.text = UnitySingleton<DataManager>.Instance.GetCardDesc(_detailCard._data.sid);
		_detailContent.gameObject.SetActive(true);

		_detailUnlock.gameObject.SetActive(false);

		// Owned cards need no countdown, because their label shows the use state.
		if (UnitySingleton<AppManager>.Instance.UserItem.cardOwnDeck.Contains(_detailCard._data.sid))
		{
			if (null != _limitedTimeCheck)
			{
				StopCoroutine(_limitedTimeCheck);
				_limitedTimeCheck = null;
			}

			_detailOwn.SetActive(true);
			_detailNoOwn.SetActive(false);
			_detailLock.SetActive(false);

			// The equipped deck shows the highlighted sprite and In use; other owned decks show
			// Use.
			if (_detailCard._data.sid == UnitySingleton<AppManager>.Instance.UserItem.currentCardDeck)
			{
				_detailBtn.color = _btnSprColor[1];
				_detailBtn.spriteName = _btnSprNames[0];
				_detailOwnLabel.color = _useLabelColor[0];
				_detailOwnLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("inuse");
			}
			else
			{
				_detailBtn.color = Color.white;
				_detailBtn.spriteName = _btnSprNames[1];
				_detailOwnLabel.color = _useLabelColor[1];
				_detailOwnLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("use");
			}
		}
		else
		{
			// Not unlocked yet: the lock child and the unlock condition replace the description,
			// with the condition text chosen by costkind and filled from costValue.
			if (!_detailCard._data.IsUnLock())
			{
				_detailOwn.SetActive(false);
				_detailNoOwn.SetActive(false);
				_detailLock.SetActive(true);
				_detailBtn.color = _btnSprColor[0];
				_detailBtn.spriteName = _btnSprNames[0];
				_detailUnlock.gameObject.SetActive(true);
				_detailContent.gameObject.SetActive(false);
				switch (_detailCard._data.costkind)
				{
					case CARD_COST_KIND.STAR_CARDCOUNT:
						{
							_detailUnlock.text = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("cardowncount"), _detailCard._data.costValue);
							break;
						}

					case CARD_COST_KIND.STAR_STORECOUNT:
						{
							_detailUnlock.text = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("storeowncount"), _detailCard._data.costValue);
							break;
						}

					case CARD_COST_KIND.STAR_GUESTCOUNT:
						{
							_detailUnlock.text = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("guestowncount"), _detailCard._data.costValue);
							break;
						}

					// Here costValue names a card, so its name is printed instead of the number.
					case CARD_COST_KIND.STAR_CARDOWN:
						{
							string cardName = UnitySingleton<DataManager>.Instance.GetCardName(_detailCard._data.costValue);
							_detailUnlock.text = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("cardownid"), cardName);
							break;
						}

					case CARD_COST_KIND.STAR_RIBBON_1LV_COUNT:
						_detailUnlock.text = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("ribbonown1lv"), _detailCard._data.costValue);
						break;

					case CARD_COST_KIND.STAR_RIBBON_2LV_COUNT:
						_detailUnlock.text = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("ribbonown2lv"), _detailCard._data.costValue);
						break;

					case CARD_COST_KIND.STAR_RIBBON_3LV_COUNT:
						_detailUnlock.text = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("ribbonown3lv"), _detailCard._data.costValue);
						break;
				}
			}
			else
			{
				// Unlocked but not owned: the button depends on how the card is paid for.
				switch (_detailCard._data.costkind)
				{
					case CARD_COST_KIND.STAR:
					case CARD_COST_KIND.STAR_CARDCOUNT:
					case CARD_COST_KIND.STAR_STORECOUNT:
					case CARD_COST_KIND.STAR_GUESTCOUNT:
					case CARD_COST_KIND.STAR_CARDOWN:
					case CARD_COST_KIND.STAR_RIBBON_1LV_COUNT:
					case CARD_COST_KIND.STAR_RIBBON_2LV_COUNT:
					case CARD_COST_KIND.STAR_RIBBON_3LV_COUNT:
						{
							// Star-priced cards show the cost; the animation plays only when the
							// balance covers it, e.g. cost 150 with 200 stars plays, with 100 it
							// stays stopped.
							_detailOwn.SetActive(false);
							_detailNoOwn.SetActive(true);
							_detailLock.SetActive(false);
							_detailBtn.color = _btnSprColor[0];
							_detailBtn.spriteName = _btnSprNames[0];
							_detailNoOwnLabel.text = string.Format("{0:#,##0}", _detailCard._data.cost);

							if (_detailCard._data.cost <= UnitySingleton<AppManager>.Instance.UserItem.star)
							{
								_btnAnimation.Play();
							}
						}
						break;

					case CARD_COST_KIND.FREE:
						{
							_detailOwn.SetActive(true);
							_detailNoOwn.SetActive(false);
							_detailLock.SetActive(false);
							_detailBtn.color = Color.white;
							_detailBtn.spriteName = _btnSprNames[1];
							_detailOwnLabel.color = _useLabelColor[1];
							// With a limit date the label text is left to LimitedTimeCheckProc,
							// which writes the countdown there.
							if (0 == _limitedTick)
							{
								_detailOwnLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("use");
							}

							_btnAnimation.Play();
						}
						break;

					case CARD_COST_KIND.IAB:
					case CARD_COST_KIND.EVENT:
						{
							// IAB and event cards show the buy text on the Own child.
							_detailOwn.SetActive(true);
							_detailNoOwn.SetActive(false);
							_detailLock.SetActive(false);
							_detailBtn.color = _btnSprColor[0];
							_detailBtn.spriteName = _btnSprNames[0];
							_detailOwnLabel.color = _useLabelColor[1];
							_detailOwnLabel.text = UnitySingleton<DataManager>.Instance.GetGameText("buyattend");
						}
						break;
				}
			}
		}
	}

	/// <summary>
	/// Index into userViewCardList of the centered carousel card; the left and right buttons move
	/// it within 0 to Count - 1.
	/// </summary>
	int _focusIndex = 0;
	/// <summary>
	/// _detailScrollComplete gates OnClickDetailButton: cleared when a left or right scroll starts,
	/// set in OnFinishedSetFocus.
	/// </summary>
	bool _detailScrollComplete = false;
	/// <summary>
	/// True from DetailGridSetFocus until the next OnFinishedSetFocus; RefreshDetailBtnInfo ignores
	/// calls outside that window.
	/// </summary>
	bool _isDetailOn = false;

	/// <summary>
	/// Handle of the running countdown coroutine, or null; kept so it can be stopped and not
	/// started twice.
	/// </summary>
	private IEnumerator _limitedTimeCheck = null;
	/// <summary>
	/// Expiry of the centered card's limit date as DateTime ticks, 0 when it has none.
	/// </summary>
	long _limitedTick = 0;

	/// <summary>
	/// Writes the remaining time to the own label once at once, then about once per second, adding
	/// frame deltas and subtracting 1 so the leftover fraction carries over. It loops until
	/// SetFocusDetailInfo stops it.
	/// </summary>
	private IEnumerator LimitedTimeCheckProc()
	{
		float fs = 0f;
		AppManager appManager = UnitySingleton<AppManager>.Instance;
		TimeSpan span = new TimeSpan(_limitedTick - appManager.Now.Ticks);
		// A full day or more left shows whole days, e.g. 2 days 5 hours reads D-2; less shows
		// hours, minutes and seconds, e.g. 05:04:03.
		if (span.TotalDays >= 1)
		{
			_detailOwnLabel.text = string.Format("D-{0}", span.Days);
		}
		else
		{
			_detailOwnLabel.text = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
		}

		while (true)
		{
			fs += Time.deltaTime;
			if (fs >= 1f)
			{
				fs -= 1f;
				span = new TimeSpan(_limitedTick - appManager.Now.Ticks);
				if (span.TotalDays >= 1)
				{
					_detailOwnLabel.text = string.Format("D-{0}", span.Days);
				}
				else
				{
					_detailOwnLabel.text = string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Called as a child becomes centered: records the card and its list index and refreshes the
	/// panel, but unlike OnFinishedSetFocus it does not mark the scroll complete or record the card
	/// as viewed.
	/// </summary>
	private void OnCenterScroll(GameObject go)
	{
		if (null == go)
		{
			return;
		}

		_detailCard = go.GetComponent<CDetailCardDeck>();
		// FindIndex yields -1 when the centered card's sid is not in userViewCardList.
		_focusIndex = userViewCardList.FindIndex
		(
			delegate (ExportCardDeck a)
			{
				return a.sid == _detailCard._data.sid;
			}
		);
		SetAbilityInfo(_detailCard._data);
		SetFocusDetailInfo();
	}

	CDetailCardDeck _detailCard = null;

	bool _notCheckOnCenter = false;

	/// <summary>
	/// Completion callback of SetFocusOnCenter, also called directly after a purchase or equip; it
	/// refreshes the panel and sets the flags that enable the action button.
	/// </summary>
	private void OnFinishedSetFocus(GameObject go)
	{
		if(null == go)
		{
			return;
		}

		_detailCard = go.GetComponent<CDetailCardDeck>();
		_focusIndex = userViewCardList.FindIndex
		(
			delegate (ExportCardDeck a)
			{
				return a.sid == _detailCard._data.sid;
			}
		);
		SetAbilityInfo(_detailCard._data);
		SetFocusDetailInfo();
		_detailScrollComplete = true;
		// Ends the window opened by DetailGridSetFocus, so later RefreshDetailBtnInfo calls are
		// ignored.
		_isDetailOn = false;
		// Records each sid once, however often the card is revisited, so SetViewNewCard reports it
		// once per call.
		if(!_focusedCardId.Contains(_detailCard._data.sid))
		{
			_focusedCardId.Add(_detailCard._data.sid);
		}

		_detailCard.CheckNewSpr();
	}

	public void RefreshDetailBtnInfo(ExportCardDeck data)
	{
		// Applies only while _isDetailOn is set; the ability row uses the passed data, while the
		// button still follows _detailCard.
		if (!_isDetailOn)
		{
			return;
		}
		SetAbilityInfo(data);
		SetFocusDetailInfo();
	}

	/// <summary>
	/// Returns the pooled carousel item at index when it holds that list entry, compared with ==;
	/// otherwise it falls back to the last item in the list view's list.
	/// </summary>
	private CDetailCardDeck GetCurrentItem(int index)
	{
		CDetailCardDeck detailCard = null;
		GameObject go = _detailGridVisible.GetItem(index);
		if (null != go)
		{
			detailCard = go.GetComponent<CDetailCardDeck>();
			if (null != detailCard && detailCard._data == userViewCardList[index])
			{
				return detailCard;
			}
		}

		return _detailGridVisible.GetList().Last.Value.m_GameObject.GetComponent<CDetailCardDeck>();
	}

	/// <summary>
	/// Same lookup as GetCurrentItem but returns the GameObject; PurchaseCard and EquipCard pass
	/// its result to OnFinishedSetFocus.
	/// </summary>
	private GameObject GetCurrentItemObj(int index)
	{
		CDetailCardDeck detailCard = null;
		GameObject go = _detailGridVisible.GetItem(index);
		if (null != go)
		{
			detailCard = go.GetComponent<CDetailCardDeck>();
			if (null != detailCard && detailCard._data == userViewCardList[index])
			{
				return go;
			}
		}

		return _detailGridVisible.GetList().Last.Value.m_GameObject;
	}

	public void SetShopKind(SHOP_KIND kind, bool isInGame = false)
	{
		// In a game only the item tab button stays visible.
		_cardBtnOBj.SetActive(!isInGame);
		_bgBtnObj.SetActive(!isInGame);

		_shopKind = kind;
		// CheckShopKind reloads userViewCardList before InitCardDeck builds the grids, whose
		// callbacks read that list.
		CheckShopKind();
		InitCardDeck();
	}

	/// <summary>
	/// Opens the card tab with the carousel at the card whose sid is cardIndex; only the card tab
	/// button is reactivated, while the background button keeps its previous state.
	/// </summary>
	public void CanPurchaseCardOpden(int cardIndex)
	{
		_cardBtnOBj.SetActive(true);

		_shopKind = SHOP_KIND.CARD;
		CheckShopKind();
		InitCardDeck();
		OnClickDetail(cardIndex);
		
		if(!UnitySingleton<CardManager>.Instance._isInGame)
		{
			UnitySingleton<TopUI>.Instance.SwitchComboPanel(transform);
		}
	}

	private void InitCardDeck()
	{
		// Callbacks are attached before Init so each list view can ask for count and content while
		// it builds.
		_gridVisible.OnUpdateItem = OnUpdateItem;
		_gridVisible.OnGetItemCount = OnGetItemCount;
		_gridVisible.Init();

		_detailGridVisible.OnUpdateItem = OnUpdateItemDetail;
		_detailGridVisible.OnGetItemCount = OnGetItemCountDetail;
		_detailGridVisible.Init();

		// Focuses the card grid on the equipped deck; FindIndex gives -1 when that sid is not in
		// the list.
		int index = GetUserViewCardIndex(UnitySingleton<AppManager>.Instance.UserItem.currentCardDeck);

		_gridVisible.SetFocus(index);
	}

	public void RefreshLimited01CardGrid()
    {
		// Rebuilds both card lists and shows the latest hint, undo and shuffle counts with their
		// animations.
		_gridVisible.Refresh();
		_detailGridVisible.Refresh();

		_ownHintAni.Play();
		_ownHintCount.text = string.Format("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserItem.hint);

		_ownUndoAni.Play();
		_ownUndoCount.text = string.Format("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserItem.undo);

		_ownShuffleAni.Play();
		_ownShuffleCount.text = string.Format("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserItem.shuffle);
	}

	public void LoadUserViewCardList()
	{
		// Takes the list DataManager returns and sorts it in place.
		userViewCardList = UnitySingleton<DataManager>.Instance.GetUserCardDeckList();
		// Orders by sort value, then by sid for equal values, so sort 1 sid 7, sort 1 sid 3 and
		// sort 0 sid 9 come out as 9, 3, 7.
		userViewCardList.Sort((x, y) =>
		{
			if (x.sort == y.sort)
			{
				return x.sid.CompareTo(y.sid);
			}
			return x.sort.CompareTo(y.sort);
		});
	}

	public void LoadUserViewTableList()
	{
		userViewTableList = UnitySingleton<DataManager>.Instance.GetUserTableList();
		// Same ordering rule as the card list.
		userViewTableList.Sort((x, y) =>
		{
			if (x.sort == y.sort)
			{
				return x.sid.CompareTo(y.sid);
			}
			return x.sort.CompareTo(y.sort);
		});
	}

	#region For Grid
	public int GetUserViewCardIndex(int sid)
	{
		// Position of sid in the sorted list, or -1 when absent.
		return userViewCardList.FindIndex
		(
			delegate (ExportCardDeck a)
			{
				return a.sid == sid;
			}
		);
	}

	public int GetUserViewTableIndex(int sid)
	{
		return userViewTableList.FindIndex
		(
			delegate (ExportTable a)
			{
				return a.sid == sid;
			}
		);
	}

	/// <summary>
	/// List view callbacks read the sorted lists by index, and the count callbacks return the same
	/// list's Count, keeping every index below it.
	/// </summary>
	private void OnUpdateItem(int index, GameObject item)
	{
		item.GetComponent<CCardDeck>().Init(userViewCardList[index]);
	}

	private int OnGetItemCount()
	{
		return userViewCardList.Count;
	}

	private void OnUpdateTableItem(int index, GameObject item)
	{
		item.GetComponent<CTable>().Init(userViewTableList[index]);
	}

	private int OnGetTableCount()
	{
		return userViewTableList.Count;
	}

	private void OnUpdateItemDetail(int index, GameObject item)
	{
		item.GetComponent<CDetailCardDeck>().Init(userViewCardList[index]);
	}

	private int OnGetItemCountDetail()
	{
		return userViewCardList.Count;
	}

	#endregion

	private void SetTableNewIcon(bool value)
	{
		_tableNewSpr.enabled = value;
	}

	private void CheckShopKind()
	{
		// Both lists are reloaded on every tab change, so counts and grid contents follow the
		// latest user data.
		LoadUserViewCardList();
		LoadUserViewTableList();

		SetTableNewIcon(UnitySingleton<AppManager>.Instance.IsNewTable());

		switch (_shopKind)
		{
			case SHOP_KIND.ITEM:
				{
					// Item tab: lays out the limited blocks and zeroes _flyingCount, which
					// re-enables the gated buttons even if earlier flights have not reported back.
					CheckItemPos();
					_flyingCount = 0;

					_itemBtnSpr.transform.localPosition = _tabPos[1];
					_itemBtnSpr.SetDimensions(_tabDimension[1].x, _tabDimension[1].y);
					_itemBtnSpr.depth = _tabDepth[1];
					_itemBtnSpr.color = _tabColor[1];
					_itemBtnLabel.transform.localPosition = _tabLabelPos[1];
					_itemBtnLabel.color = _tabLabelColor[1];
					_itemBtnLabel.fontSize = 32;

					_cardBtnSpr.transform.localPosition = _tabPos[0];
					_cardBtnSpr.SetDimensions(_tabDimension[0].x, _tabDimension[0].y);
					_cardBtnSpr.depth = _tabDepth[0];
					_cardBtnSpr.color = _tabColor[0];
					_cardBtnLabel.transform.localPosition = _tabLabelPos[0];
					_cardBtnLabel.color = _tabLabelColor[0];
					_cardBtnLabel.fontSize = 24;

					_bgBtnSpr.transform.localPosition = _tabPos[0];
					_bgBtnSpr.SetDimensions(_tabDimension[0].x, _tabDimension[0].y);
					_bgBtnSpr.depth = _tabDepth[0];
					_bgBtnSpr.color = _tabColor[0];
					_bgBtnLabel.transform.localPosition = _tabLabelPos[0];
					_bgBtnLabel.color = _tabLabelColor[0];
					_bgBtnLabel.fontSize = 24;

					// Counters show the current owned counts directly; later flights update them
					// again as they land.
					_ownShuffleCount.text = string.Format("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserItem.shuffle);
					_ownHintCount.text = string.Format("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserItem.hint);
					_ownUndoCount.text = string.Format("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserItem.undo);

					_itemTab.SetActive(true);
					_cardTab.SetActive(false);
					_bgTab.SetActive(false);

					// Prices are written before RefreshNoneConsumeBtns so its completion text
					// replaces the price of items already owned.
					CheckPrice();

					RefreshNoneConsumeBtns();

					_restorObj.SetActive(false);
				}
				break;

			case SHOP_KIND.CARD:
				{
					// The card tab always opens on the grid with the carousel closed.
					_detailObj.SetActive(false);
					_scrollViewObj.SetActive(true);
					_myInfoObj.SetActive(true);

					_itemBtnSpr.transform.localPosition = _tabPos[0];
					_itemBtnSpr.SetDimensions(_tabDimension[0].x, _tabDimension[0].y);
					_itemBtnSpr.depth = _tabDepth[0];
					_itemBtnSpr.color = _tabColor[0];
					_itemBtnLabel.transform.localPosition = _tabLabelPos[0];
					_itemBtnLabel.color = _tabLabelColor[0];
					_itemBtnLabel.fontSize = 24;

					_cardBtnSpr.transform.localPosition = _tabPos[1];
					_cardBtnSpr.SetDimensions(_tabDimension[1].x, _tabDimension[1].y);
					_cardBtnSpr.depth = _tabDepth[1];
					_cardBtnSpr.color = _tabColor[1];
					_cardBtnLabel.transform.localPosition = _tabLabelPos[1];
					_cardBtnLabel.color = _tabLabelColor[1];
					_cardBtnLabel.fontSize = 32;

					_bgBtnSpr.transform.localPosition = _tabPos[0];
					_bgBtnSpr.SetDimensions(_tabDimension[0].x, _tabDimension[0].y);
					_bgBtnSpr.depth = _tabDepth[0];
					_bgBtnSpr.color = _tabColor[0];
					_bgBtnLabel.transform.localPosition = _tabLabelPos[0];
					_bgBtnLabel.color = _tabLabelColor[0];
					_bgBtnLabel.fontSize = 24;

					_itemTab.SetActive(false);
					_cardTab.SetActive(true);
					_bgTab.SetActive(false);

					// Counts and benefits are refreshed on each visit because purchases on other
					// tabs can change them.
					RefreshCardCount();
					RefreshMyBenefit();

					_restorObj.SetActive(false);
				}
				break;

			case SHOP_KIND.BACKGROUND:
				{
					_tableScrollViewObj.SetActive(true);

					_itemBtnSpr.transform.localPosition = _tabPos[0];
					_itemBtnSpr.SetDimensions(_tabDimension[0].x, _tabDimension[0].y);
					_itemBtnSpr.depth = _tabDepth[0];
					_itemBtnSpr.color = _tabColor[0];
					_itemBtnLabel.transform.localPosition = _tabLabelPos[0];
					_itemBtnLabel.color = _tabLabelColor[0];
					_itemBtnLabel.fontSize = 24;

					_cardBtnSpr.transform.localPosition = _tabPos[0];
					_cardBtnSpr.SetDimensions(_tabDimension[0].x, _tabDimension[0].y);
					_cardBtnSpr.depth = _tabDepth[0];
					_cardBtnSpr.color = _tabColor[0];
					_cardBtnLabel.transform.localPosition = _tabLabelPos[0];
					_cardBtnLabel.color = _tabLabelColor[0];
					_cardBtnLabel.fontSize = 24;

					_bgBtnSpr.transform.localPosition = _tabPos[1];
					_bgBtnSpr.SetDimensions(_tabDimension[1].x, _tabDimension[1].y);
					_bgBtnSpr.depth = _tabDepth[1];
					_bgBtnSpr.color = _tabColor[1];
					_bgBtnLabel.transform.localPosition = _tabLabelPos[1];
					_bgBtnLabel.color = _tabLabelColor[1];
					_bgBtnLabel.fontSize = 32;

					_itemTab.SetActive(false);
					_cardTab.SetActive(false);
					_bgTab.SetActive(true);

					_restorObj.SetActive(false);

					RefreshTableCount();

					// The table list view is set up on the first visit only, focused on the
					// equipped table; later visits just refresh it, since OnUpdateItem stays set.
					if (null == _tableList.OnUpdateItem)
					{
						_tableList.OnUpdateItem = OnUpdateTableItem;
						_tableList.OnGetItemCount = OnGetTableCount;
						_tableList.Init();

						int index = GetUserViewTableIndex(UnitySingleton<AppManager>.Instance.UserItem.currentTable);

						_tableList.SetFocus(index);
					}
					else
					{
						_tableList.Refresh();
					}
				}
				break;
		}
	}

	public void CheckItemPos()
	{
		// Layout depends on which of the two limited decks (ALICE, OZ) are owned.
		bool hasLimited_01 = UnitySingleton<AppManager>.Instance.IsOwnCard((int)CARD_DECK_KIND.ALICE);
		bool hasLimited_02 = UnitySingleton<AppManager>.Instance.IsOwnCard((int)CARD_DECK_KIND.OZ);

		if (!hasLimited_01 && !hasLimited_02)
		{
			_limited_02_tr.localPosition = _onePos[0];
			_limited_01_tr.localPosition = _onePos[1];
			_special_tr.localPosition = _onePos[2];
			_grid_tr.localPosition = _onePos[3];
		}
		else if (hasLimited_01 && !hasLimited_02)
		{
			// With only the first owned: second limited block on top (230), special at -55, grid
			// at -250 and the first block at -910.
			_limited_02_tr.localPosition = _twoPos[0];
			_special_tr.localPosition = _twoPos[1];
			_grid_tr.localPosition = _twoPos[2];
			_limited_01_tr.localPosition = _twoPos[3];
		}
		else if(!hasLimited_01 && hasLimited_02)
		{
			_limited_01_tr.localPosition = _twoPos[0];
			_special_tr.localPosition = _twoPos[1];
			_grid_tr.localPosition = _twoPos[2];
			_limited_02_tr.localPosition = _twoPos[3];
		}
		else
		{
			// With both owned the special block moves to the top and both limited blocks go below
			// the grid.
			_special_tr.localPosition = _threePos[0];
			_grid_tr.localPosition = _threePos[1];
			_limited_02_tr.localPosition = _threePos[2];
			_limited_01_tr.localPosition = _threePos[3];
		}
	}

	private void RefreshCardCount()
	{
		// Owned over total with the owned count wrapped in NGUI color markup, e.g. 12 owned of 40
		// reads 12/40 with 12 colored; the total comes from the list CheckShopKind last loaded.
		_currentCardCount.text = string.Format("[A0D468]{0:#,##0}[-]/{1:#,##0}", UnitySingleton<AppManager>.Instance.UserItem.cardOwnDeck.Count, userViewCardList.Count);
	}

	private void RefreshTableCount()
	{
		_currentTableCount.text = string.Format("[A0D468]{0:#,##0}[-]/{1:#,##0}", UnitySingleton<AppManager>.Instance.UserItem.tableOwn.Count, userViewTableList.Count);
	}

	public void OnClickItemButton()
	{
		// Tab switches are ignored while icons are still flying.
		if (_flyingCount > 0)
		{
			return;
		}

		_shopKind = SHOP_KIND.ITEM;
		CheckShopKind();
	}

	public void OnClickBgButton()
	{
		if (_flyingCount > 0)
		{
			return;
		}

		_shopKind = SHOP_KIND.BACKGROUND;
		CheckShopKind();
	}

	public void FocusItemScroll(ITEM_SCROLL_FOCUS focus)
	{
		// Scroll target is the absolute y of the grid block plus 300, plus 200 for ITEM, plus 120
		// per owned limited deck. With one limited deck owned (grid at -250) and ITEM focus: 250 +
		// 300 + 200 + 120 = 870.
		float focusValue = _grid_tr.localPosition.y;
		if (focusValue < 0f)
		{
			focusValue *= -1;
		}
		focusValue += 300f;
		switch (focus)
		{
			case ITEM_SCROLL_FOCUS.ITEM:
				focusValue += 200f;
				break;
		}

		// 리미티드 보유 상태일 경우 배열지점 계산
		if (UnitySingleton<AppManager>.Instance.IsOwnCard((int)CARD_DECK_KIND.ALICE))
		{
			focusValue += 120f;
		}

		if (UnitySingleton<AppManager>.Instance.IsOwnCard((int)CARD_DECK_KIND.OZ))
		{
			focusValue += 120f;
		}

		_itemShopFocus.SetFocus(focusValue);
	}

	public void OnClickCardButton()
	{
		// The card tab cannot be opened during flights or from inside a game.
		if (_flyingCount > 0)
		{
			return;
		}

		if(UnitySingleton<CardManager>.Instance._isInGame)
		{
			return;
		}

		_shopKind = SHOP_KIND.CARD;
		CheckShopKind();
	}

	#region EVENT
	/// <summary>
	/// Returns false and does nothing while progress is shown or icons are flying; otherwise
	/// returns IsKeyBackUsed, which CallFlyingItem and CallFylingStar clear until
	/// WaitFlyingItemProc restores it.
	/// </summary>
	public override bool OnKeyBack()
	{
		if (UnitySingleton<AppManager>.Instance.ShowProgress)
		{
			return false;
		}

		if (_flyingCount > 0)
		{
			return false;
		}

		if (IsKeyBackUsed)
		{
			// An open carousel is closed first, so a second press is needed to leave the popup.
			if (_shopKind == SHOP_KIND.CARD && _detailObj.activeSelf)
			{
				OnClickDetailClose();
				return IsKeyBackUsed;
			}
			
			if(!UnitySingleton<CardManager>.Instance._isInGame)
			{
				UnitySingleton<TopUI>.Instance.SwitchComboPanel(null);
			}
			// Viewed cards are reported before the popup is cancelled.
			SetViewNewCard();
			OnPopupCancel();
		}
		return IsKeyBackUsed;
	}

	public override void OnCloseComplete()
	{
		// Triggers AppManager's user data sync with false once the popup has closed.
		UnitySingleton<AppManager>.Instance.AutoSyncUserDataProc(false);
	}

	private void SetViewNewCard()
	{
		// Reports each recorded sid; the list is not cleared here, so later calls report the same
		// sids again.
		for(int i = 0; i < _focusedCardId.Count; i++)
		{
			UnitySingleton<AppManager>.Instance.ViewNewCard(_focusedCardId[i]);
		}
	}

	/// <summary>
	/// Same guards as the back key, but closes through OnPopupCustom instead of OnPopupCancel.
	/// </summary>
	public void OnClickClose()
	{
		if (UnitySingleton<AppManager>.Instance.ShowProgress)
		{
			return;
		}

		if (_flyingCount > 0)
		{
			return;
		}

		if(!UnitySingleton<CardManager>.Instance._isInGame)
		{
			UnitySingleton<TopUI>.Instance.SwitchComboPanel(null);
		}

		SetViewNewCard();
		OnPopupCustom();
	}

	public void OnClickDetailLeft()
	{
		// Steps one card left, doing nothing at index 0; the action button stays inert until the
		// scroll finishes and OnFinishedSetFocus runs.
		int preIndex = _focusIndex - 1;
		if (preIndex < 0)
		{
			return;
		}
		else
		{
			_detailScrollComplete = false;
			_focusIndex = preIndex;
			_detailGridVisible.SetFocusOnCenter(_focusIndex, OnFinishedSetFocus, true);
		}
	}

	public void OnClickDetailRight()
	{
		// Steps one card right, doing nothing at the last index of userViewCardList.
		int nextIndex = _focusIndex + 1;
		if (nextIndex >= userViewCardList.Count)
		{
			return;
		}
		else
		{
			_detailScrollComplete = false;
			_focusIndex = nextIndex;
			_detailGridVisible.SetFocusOnCenter(_focusIndex, OnFinishedSetFocus, true);
		}
	}

	/// <summary>
	/// id is a card sid; swaps the grid and benefit panel for the carousel and defers centering to
	/// DetailGridSetFocus.
	/// </summary>
	public void OnClickDetail(int id)
	{
		_scrollViewObj.SetActive(false);
		_myInfoObj.SetActive(false);
		_detailObj.SetActive(true);

		// Languages past the end of _abilityLocalPos use entry 0.
		if ((int)AppManager.Language < _abilityLocalPos.Length)
		{
			_abilityValueTr.localPosition = _abilityLocalPos[(int)AppManager.Language];
		}
		else
		{
			_abilityValueTr.localPosition = _abilityLocalPos[0];
		}

		// FindIndex gives -1 when the sid is not in the list, and that value goes to the carousel
		// as is.
		int index = userViewCardList.FindIndex
		(
			delegate (ExportCardDeck a)
			{
				return a.sid == id;
			}
		);

		StartCoroutine(DetailGridSetFocus(index));
	}

	private IEnumerator DetailGridSetFocus(int index)
	{
		// Waits one frame after OnClickDetail activates the carousel, then opens the _isDetailOn
		// window and centers the card; _focusIndex then lets the left and right buttons step from
		// it.
		yield return null;

		_isDetailOn = true;

		_detailGridVisible.SetFocusOnCenter(index, OnFinishedSetFocus, true);

		_focusIndex = index;
	}

	public void OnClickDetailClose()
	{
		// Reports viewed cards, shows the grid again with refreshed entries and resets every card
		// status to FRONT.
		SetViewNewCard();

		_scrollViewObj.SetActive(true);
		_myInfoObj.SetActive(true);

		_gridVisible.Refresh();
		DetailCardStatusInit();

		// Each pooled carousel item resets its position before the carousel is hidden, so the next
		// opening starts from a clean layout.
		var itor = _detailGridVisible.GetList().GetEnumerator();
		while (itor.MoveNext())
		{
			CListViewItem item = itor.Current;
			if (null != item)
			{
				CDetailCardDeck cardDeck = item.m_GameObject.GetComponent<CDetailCardDeck>();
				if (null != cardDeck)
				{
					cardDeck.InitPos();
				}
			}
		}

		_detailObj.SetActive(false);
	}

	public void OnClickDetailButton()
	{
		// The button does nothing until the centering scroll has finished.
		if (!_detailScrollComplete)
		{
			return;
		}

		// Owned cards are equipped unless already equipped; an equipped card does nothing.
		if (UnitySingleton<AppManager>.Instance.UserItem.cardOwnDeck.Contains(_detailCard._data.sid))
		{
			if (!_detailCard._data.sid.Equals(UnitySingleton<AppManager>.Instance.UserItem.currentCardDeck))
			{
				EquipCard(_detailCard._data.sid, true);
			}
		}
		else
		{
			switch (_detailCard._data.costkind)
			{
				case CARD_COST_KIND.STAR:
				case CARD_COST_KIND.STAR_CARDCOUNT:
				case CARD_COST_KIND.STAR_STORECOUNT:
				case CARD_COST_KIND.STAR_GUESTCOUNT:
				case CARD_COST_KIND.STAR_CARDOWN:
				case CARD_COST_KIND.STAR_RIBBON_1LV_COUNT:
				case CARD_COST_KIND.STAR_RIBBON_2LV_COUNT:
				case CARD_COST_KIND.STAR_RIBBON_3LV_COUNT:
					{
						// Star-priced cards are bought only once unlocked; locked ones do nothing.
						if (_detailCard._data.IsUnLock())
						{
							PurchaseProcess(_detailCard._data);
						}
					}
					break;

				case CARD_COST_KIND.FREE:
					// Free decks show a notice with their own text key; message 0 opens the deck's
					// link and grants the card through DelayCardPurchase. The handler captures
					// popup, so it reads the same popup's popupParam.
					UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
					popup.popupTween = UIPopupTween.Tween;
					popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
					switch ((CARD_DECK_KIND)_detailCard._data.sid)
					{
						case CARD_DECK_KIND.AGEOFSOLITAIRE:
							popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("ageofsolitairecard");
							popup.onPopupMessage = delegate (UIPopupBase popupBase)
							{
								UIPopupBase.Pop(popupBase);
								if (popup.popupParam.msg == 0)
								{
									Application.OpenURL(UnitySingleton<AppManager>.Instance._ageofsolitaireUrl);
									StartCoroutine(DelayCardPurchase());
								}
							};
							break;

						case CARD_DECK_KIND.PANDA:
							popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("pandacard");
							popup.onPopupMessage = delegate (UIPopupBase popupBase)
							{
								UIPopupBase.Pop(popupBase);
								if (popup.popupParam.msg == 0)
								{
									Application.OpenURL(UnitySingleton<AppManager>.Instance._pandaUrl);
									StartCoroutine(DelayCardPurchase());
								}
							};
							break;

						case CARD_DECK_KIND.AGEOF2048:
							popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("ageof2048");
							popup.onPopupMessage = delegate (UIPopupBase popupBase)
							{
								UIPopupBase.Pop(popupBase);
								if (popup.popupParam.msg == 0)
								{
									Application.OpenURL(UnitySingleton<AppManager>.Instance._ageof2048Url);
									StartCoroutine(DelayCardPurchase());
								}
							};
							break;

						case CARD_DECK_KIND.MAHJONGCITY:
							popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("mahjong");
							popup.onPopupMessage = delegate (UIPopupBase popupBase)
							{
								UIPopupBase.Pop(popupBase);
								if (popup.popupParam.msg == 0)
								{
									Application.OpenURL(UnitySingleton<AppManager>.Instance._mahjongCityBuilder);
									StartCoroutine(DelayCardPurchase());
								}
							};
							break;

						case CARD_DECK_KIND.SOLITAIREFARM:
							popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("solitairefarm");
							popup.onPopupMessage = delegate (UIPopupBase popupBase)
							{
								UIPopupBase.Pop(popupBase);
								if (popup.popupParam.msg == 0)
								{
									Application.OpenURL(UnitySingleton<AppManager>.Instance._solitaireFarmVillage);
									StartCoroutine(DelayCardPurchase());
								}
							};
							break;
					}
					break;
			}
		}
	}

	private void PurchaseProcess(ExportCardDeck data)
	{
		// Enough stars opens the purchase popup for the card, which buys it on message 0.
		if (UnitySingleton<AppManager>.Instance.UserItem.star >= data.cost)
		{
			UIPopupPurchase popup = (UIPopupPurchase)UIPopupBase.Push("ui_popup_purchase", true);
			popup.popupTween = UIPopupTween.Tween;
			popup.Init(data);
			popup.onPopupMessage = delegate (UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
				if (popup.popupParam.msg == 0)
				{
					PurchaseCard(data, true);
				}
			};
		}
		else
		{
			UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
			popup.popupTween = UIPopupTween.Tween;
			popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
			// Too few stars: the notice reports the shortfall, e.g. cost 150 with 100 stars
			// reports 50, and message 0 switches to the item tab and scrolls to the star packs.
			popup.PopupText = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("starnotenough"), data.cost - UnitySingleton<AppManager>.Instance.UserItem.star);
			popup.onPopupMessage = delegate (UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
				if (popup.popupParam.msg == 0)
				{
					OnClickItemButton();
					FocusItemScroll(ITEM_SCROLL_FOCUS.STAR);
				}
			};
		}
	}

	IEnumerator DelayCardPurchase()
	{
		// Waits to the end of the frame, then buys the card in _detailCard at that moment, not the
		// one seen when the popup was confirmed.
		yield return new WaitForEndOfFrame();
		PurchaseCard(_detailCard._data, true);
	}

	/// <summary>
	/// Records ownership, animates the star counter, deducts the cost and saves, then refreshes the
	/// grid, the carousel when isDetail, the notification badges, the card count and the benefits.
	/// </summary>
	public void PurchaseCard(ExportCardDeck data, bool isDetail = false)
	{
		UnitySingleton<AppManager>.Instance.PurchaseCardDeckId(data.sid, true);
		// The balance is read before SetStarAdd so the animation starts from the pre-purchase
		// value: 300 stars and cost 120 give prevStar 300 and amount 180.
		int prevStar = UnitySingleton<AppManager>.Instance.UserItem.star;
		int amount = prevStar - data.cost;
		UnitySingleton<TopUI>.Instance.RefreshStarLerp(prevStar, amount);
		UnitySingleton<AppManager>.Instance.SetStarAdd(-data.cost, false);
		UnitySingleton<AppManager>.Instance.UserInfoSave();

		_gridVisible.Refresh();

		if (isDetail)
		{
			// Re-initializes the centered card and reruns the focus handler on the item at
			// _focusIndex so the button switches to the owned state.
			_detailCard.Init(_detailCard._data);
			OnFinishedSetFocus(GetCurrentItemObj(_focusIndex));
		}

		UnitySingleton<BotUI>.Instance.CheckCardNoti();
		UnitySingleton<BotUI>.Instance.CheckMissionNoti();

		RefreshCardCount();
		RefreshMyBenefit();
	}

	/// <summary>
	/// index receives a card sid, as OnClickDetailButton passes _detailCard._data.sid; the data is
	/// saved before the lists refresh.
	/// </summary>
	public void EquipCard(int index, bool isDetail = false)
	{
		UnitySingleton<AppManager>.Instance.SetEquipCardDeckId(index);
		UnitySingleton<AppManager>.Instance.UserInfoSave();

		_gridVisible.Refresh();

		if (isDetail)
		{
			// Reruns the focus handler so the carousel button changes to In use.
			_detailCard.Init(_detailCard._data);
			OnFinishedSetFocus(GetCurrentItemObj(_focusIndex));
		}

        UnitySingleton<CardManager>.Instance.SwitchBgColor();
    }

	public void PurchaseTable(ExportTable data, bool isDetail = false)
	{
		// Same order as PurchaseCard for a table: ownership, animation from the unreduced balance,
		// deduction, save, then list, count and benefit refresh.
		UnitySingleton<AppManager>.Instance.PurchaseTableId(data.sid, true);
		int prevStar = UnitySingleton<AppManager>.Instance.UserItem.star;
		int amount = prevStar - data.cost;
		UnitySingleton<TopUI>.Instance.RefreshStarLerp(prevStar, amount);
		UnitySingleton<AppManager>.Instance.SetStarAdd(-data.cost, false);
		UnitySingleton<AppManager>.Instance.UserInfoSave();

		_tableList.Refresh();
		UnitySingleton<BotUI>.Instance.CheckMissionNoti();

		RefreshTableCount();
		RefreshMyBenefit();
	}

	public void EquipTable(int index, bool isDetail = false)
	{
		// Saves the equipped table, refreshes the list and updates the background color through
		// CardManager.
		UnitySingleton<AppManager>.Instance.SetEquipTableId(index);
		UnitySingleton<AppManager>.Instance.UserInfoSave();

		_tableList.Refresh();
        UnitySingleton<CardManager>.Instance.SwitchBgColor();
    }
	#endregion

	#region ITEMSHOP

	/// <summary>
	/// Fills item and currency price and title labels. With the store initialized each product uses
	/// its store price, and item packs their present count, when LogMetaData returns data;
	/// otherwise prices come from DataManager.GetPriceString and counts from the package enums.
	/// </summary>
	public void CheckPrice()
	{
		// Item
		{
			PRODUCT_INFO meta = null;
			if (UnitySingleton<InappManager>.Instance.IsInitialized())
			{
				meta = UnitySingleton<InappManager>.Instance.LogMetaData(PURCHASE_KIND.HINT5);
				if (null != meta)
				{
					_hint5Price.text = meta._priceString;
					_hint5Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("hint"), meta._presentCount);
				}
				else
				{
					_hint5Price.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.HINT5);
					_hint5Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("hint"), (int)ITEMPACKAGE_HINT.HINT05);
				}

				meta = UnitySingleton<InappManager>.Instance.LogMetaData(PURCHASE_KIND.HINT25);
				if (null != meta)
				{
					_hint25Price.text = meta._priceString;
					_hint25Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("hint"), meta._presentCount);
				}
				else
				{
					_hint25Price.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.HINT25);
					_hint25Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("hint"), (int)ITEMPACKAGE_HINT.HINT25);
				}

				meta = UnitySingleton<InappManager>.Instance.LogMetaData(PURCHASE_KIND.SHUFFLE5);
				if (null != meta)
				{
					_shuffle5Price.text = meta._priceString;
					_shuffle5Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("shuffle"), meta._presentCount);
				}
				else
				{
					_shuffle5Price.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.SHUFFLE5);
					_shuffle5Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("shuffle"), (int)ITEMPACKAGE_SHUFFLE.SHUFFLE05);
				}

				meta = UnitySingleton<InappManager>.Instance.LogMetaData(PURCHASE_KIND.SHUFFLE25);
				if (null != meta)
				{
					_shuffle25Price.text = meta._priceString;
					_shuffle25Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("shuffle"), meta._presentCount);
				}
				else
				{
					_shuffle25Price.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.SHUFFLE25);
					_shuffle25Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("shuffle"), (int)ITEMPACKAGE_SHUFFLE.SHUFFLE25);
				}

				meta = UnitySingleton<InappManager>.Instance.LogMetaData(PURCHASE_KIND.UNDO5);
				if (null != meta)
				{
					_undo5Price.text = meta._priceString;
					_undo5Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("undo"), meta._presentCount);
				}
				else
				{
					_undo5Price.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.UNDO5);
					_undo5Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("undo"), (int)ITEMPACKAGE_UNDO.UNDO05);
				}

				meta = UnitySingleton<InappManager>.Instance.LogMetaData(PURCHASE_KIND.UNDO25);
				if (null != meta)
				{
					_undo25Price.text = meta._priceString;
					_undo25Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("undo"), meta._presentCount);
				}
				else
				{
					_undo25Price.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.UNDO25);
					_undo25Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("undo"), (int)ITEMPACKAGE_UNDO.UNDO25);
				}

				meta = UnitySingleton<InappManager>.Instance.LogMetaData(PURCHASE_KIND.Limited01);
				if (null != meta)
				{
	                // Limited labels put the see-detail text on the first line and the price on
	                // the second.
	                _limitedPrice.text = string.Format("{1}\n{0:#,##0.00}", meta._priceString, UnitySingleton<DataManager>.Instance.GetGameText("seedetail"));
	                _limitedTitle.text = string.Format("x {0:#,##0}", (int)ITEMPACKAGE_SHUFFLE.SHUFFLE25);
				}
				else
				{
					_limitedPrice.text = string.Format("{1}\n{0}", UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.Limited01), UnitySingleton<DataManager>.Instance.GetGameText("seedetail"));
					_limitedTitle.text = string.Format("x {0:#,##0}", (int)ITEMPACKAGE_SHUFFLE.SHUFFLE25);
				}

				meta = UnitySingleton<InappManager>.Instance.LogMetaData(PURCHASE_KIND.Limited02);
				if (null != meta)
				{
	                _limited2Price.text = string.Format("{1}\n{0:#,##0.00}", meta._priceString, UnitySingleton<DataManager>.Instance.GetGameText("seedetail"));
	                _limited2Title.text = string.Format("x {0:#,##0}", (int)ITEMPACKAGE_SHUFFLE.SHUFFLE25);
				}
				else
				{
					_limited2Price.text = string.Format("{1}\n{0}", UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.Limited02), UnitySingleton<DataManager>.Instance.GetGameText("seedetail"));
					_limited2Title.text = string.Format("x {0:#,##0}", (int)ITEMPACKAGE_SHUFFLE.SHUFFLE25);
				}

				meta = UnitySingleton<InappManager>.Instance.LogMetaData(PURCHASE_KIND.SPECIAL);
				if (null != meta)
				{
					_specialPrice.text = meta._priceString;
					// The special title lists shuffle, hint and undo with one shared count, the
					// SHUFFLE25 value.
					_specialTitle.text = string.Format("{1} x{0:#,##0}\n{2} x{0:#,##0}\n{3} x{0:#,##0}", (int)ITEMPACKAGE_SHUFFLE.SHUFFLE25,
						UnitySingleton<DataManager>.Instance.GetGameText("shuffle"), UnitySingleton<DataManager>.Instance.GetGameText("hint"), UnitySingleton<DataManager>.Instance.GetGameText("undo"));
				}
				else
				{
					_specialPrice.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.SPECIAL);
					_specialTitle.text = string.Format("{1} x{0:#,##0}\n{2} x{0:#,##0}\n{3} x{0:#,##0}", (int)ITEMPACKAGE_SHUFFLE.SHUFFLE25, 
						UnitySingleton<DataManager>.Instance.GetGameText("shuffle"), UnitySingleton<DataManager>.Instance.GetGameText("hint"), UnitySingleton<DataManager>.Instance.GetGameText("undo"));
				}
			}
			else
			{
				// Store not initialized: every title uses its enum count and every price comes
				// from DataManager.
				_hint5Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("hint"), (int)ITEMPACKAGE_HINT.HINT05);
				_hint25Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("hint"), (int)ITEMPACKAGE_HINT.HINT25);
				_undo5Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("undo"), (int)ITEMPACKAGE_UNDO.UNDO05);
				_undo25Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("undo"), (int)ITEMPACKAGE_UNDO.UNDO25);
				_shuffle5Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("shuffle"), (int)ITEMPACKAGE_SHUFFLE.SHUFFLE05);
				_shuffle25Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("shuffle"), (int)ITEMPACKAGE_SHUFFLE.SHUFFLE25);
				_specialTitle.text = string.Format("{1} x{0:#,##0}\n{2} x{0:#,##0}\n{3} x{0:#,##0}", (int)ITEMPACKAGE_SHUFFLE.SHUFFLE25, 
					UnitySingleton<DataManager>.Instance.GetGameText("shuffle"), UnitySingleton<DataManager>.Instance.GetGameText("hint"), UnitySingleton<DataManager>.Instance.GetGameText("undo"));

				_hint5Price.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.HINT5);
				_hint25Price.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.HINT25);
				_shuffle5Price.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.SHUFFLE5);
				_shuffle25Price.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.SHUFFLE25);
				_undo5Price.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.UNDO5);
				_undo25Price.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.UNDO25);
				_specialPrice.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.SPECIAL);
			}
		}

		// Currency
		{
			PRODUCT_INFO meta = null;
			if (UnitySingleton<InappManager>.Instance.IsInitialized())
			{
				meta = UnitySingleton<InappManager>.Instance.LogMetaData(PURCHASE_KIND.STAR100);
				if (null != meta)
				{
					_star100Price.text = meta._priceString;
					// Star titles always use the enum counts, even when store data is present.
					_star100Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("star"), (int)ITEMPACKAGE_STAR.STAR100);
				}
				else
				{
					_star100Price.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.STAR100);
					_star100Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("star"), (int)ITEMPACKAGE_STAR.STAR100);
				}

				meta = UnitySingleton<InappManager>.Instance.LogMetaData(PURCHASE_KIND.STAR500);
				if (null != meta)
				{
					_star500Price.text = meta._priceString;
					_star500Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("star"), (int)ITEMPACKAGE_STAR.STAR500);
				}
				else
				{
					_star500Price.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.STAR500);
					_star500Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("star"), (int)ITEMPACKAGE_STAR.STAR500);
				}

				meta = UnitySingleton<InappManager>.Instance.LogMetaData(PURCHASE_KIND.ADSKIP);
				if (null != meta)
				{
					_adSkipPrice.text = meta._priceString;
					_adSkipTitle.text = UnitySingleton<DataManager>.Instance.GetGameText("videoskip");
				}
				else
				{
					_adSkipPrice.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.ADSKIP);
					_adSkipTitle.text = UnitySingleton<DataManager>.Instance.GetGameText("videoskip");
				}
			}
			else
			{
				_star100Price.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.STAR100);
				_star100Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("star"), (int)ITEMPACKAGE_STAR.STAR100);

				_star500Price.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.STAR500);
				_star500Title.text = string.Format("{0} x {1:#,##0}", UnitySingleton<DataManager>.Instance.GetGameText("star"), (int)ITEMPACKAGE_STAR.STAR500);

				_adSkipPrice.text = UnitySingleton<DataManager>.Instance.GetPriceString(PURCHASE_KIND.ADSKIP);
				_adSkipTitle.text = UnitySingleton<DataManager>.Instance.GetGameText("videoskip");
			}
		}

		// Runs last so an IAB info description, when present, replaces the limited titles set
		// above.
		ExportIABInfo info = UnitySingleton<DataManager>.Instance.GetIabInfoData((int)PURCHASE_KIND.Limited01);
		if (null != info)
		{
			_limitedTitle.text = info.Desc;
		}

		info = UnitySingleton<DataManager>.Instance.GetIabInfoData((int)PURCHASE_KIND.Limited02);
		if (null != info)
		{
			_limited2Title.text = info.Desc;
		}
	}

	private void PurchaseItem(PURCHASE_KIND kind)
	{
		// Star-priced purchase: too few stars reports the shortfall, price minus balance;
		// otherwise a confirmation grants the item on message 0 and only then deducts the price.
		int price = UnitySingleton<DataManager>.Instance.GetPriceHatch(kind);
		if (UnitySingleton<AppManager>.Instance.UserItem.star < price)
		{
			UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
			popup.popupTween = UIPopupTween.Tween;
			popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
			popup.PopupText = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("starnotenough"), price - UnitySingleton<AppManager>.Instance.UserItem.star);
			popup.onPopupMessage = delegate (UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
		}
		else
		{
			UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
			popup.popupTween = UIPopupTween.Tween;
			popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
			popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("purchase_check");
			popup.onPopupMessage = delegate (UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
				if (popupBase.popupParam.msg == 0)
				{
					GiveItmeToUser(kind);
					UnitySingleton<AppManager>.Instance.SetStarAdd(-price, true);
				}
			};
		}
	}

	/// <summary>
	/// Grants the count from the product's IAB data, sets the no-ads flag if unset, refreshes the
	/// bottom UI counters, shows a notice and saves. Flights start only when the notice is
	/// dismissed, on the shop popup found by tag, and not at all if none is found.
	/// </summary>
	private void GiveItmeToUser(PURCHASE_KIND _kind)
	{
		UIPopupShop popupShop = (UIPopupShop)UIPopupBase.GetPopupTagName("ui_popup_shop");
		UIPopupSupersale supersalePopup = (UIPopupSupersale)UIPopupBase.GetPopupTagName("ui_popup_supersale");
		UIPopupChristmassale chrismassalePopup = (UIPopupChristmassale)UIPopupBase.GetPopupTagName("ui_popup_christmassale");

		int ItemAmount = 0;
		int popupShopPreItemCount = 0;

		switch (_kind)
		{
			case PURCHASE_KIND.HINT5:
			case PURCHASE_KIND.HINT25:
				// The IAB count is the amount added; the previous count is read before SetHintItem
				// adds to it.
				ExportIAB exportData = UnitySingleton<DataManager>.Instance.GetIabData((int)_kind);
				ItemAmount = exportData.count;
				popupShopPreItemCount = UnitySingleton<AppManager>.Instance.UserItem.hint;

				UnitySingleton<AppManager>.Instance.SetHintItem(ItemAmount);

				if (!UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem)
				{
					UnitySingleton<AppManager>.Instance.SetNoAdsItem(true);
				}

				UnitySingleton<BotUI>.Instance.SetHint();
				UnitySingleton<BotUI>.Instance.SetMatchHint();

				UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
				popup.popupTween = UIPopupTween.Tween;
				popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
				popup.PopupText = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("addhint"), ItemAmount);

				PURCHASE_KIND flyingKind = _kind;

				popup.onPopupMessage = delegate (UIPopupBase popupBase)
				{
					UIPopupBase.Pop(popupBase);
					if (null != popupShop)
					{
						popupShop.CallFlyingItem(flyingKind);
					}
				};
				break;

			case PURCHASE_KIND.UNDO5:
			case PURCHASE_KIND.UNDO25:
				exportData = UnitySingleton<DataManager>.Instance.GetIabData((int)_kind);
				ItemAmount = exportData.count;
				popupShopPreItemCount = UnitySingleton<AppManager>.Instance.UserItem.undo;

				UnitySingleton<AppManager>.Instance.SetUndoItem(ItemAmount);

				if (!UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem)
				{
					UnitySingleton<AppManager>.Instance.SetNoAdsItem(true);
				}

				UnitySingleton<BotUI>.Instance.SetUndo();

				popup = UIPopupBase.Push(UIPopupPrefab.Ok);
				popup.popupTween = UIPopupTween.Tween;
				popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
				popup.PopupText = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("addundo"), ItemAmount);

				flyingKind = _kind;

				popup.onPopupMessage = delegate (UIPopupBase popupBase)
				{
					UIPopupBase.Pop(popupBase);
					if (null != popupShop)
					{
						popupShop.CallFlyingItem(flyingKind);
					}
				};
				break;

			case PURCHASE_KIND.SHUFFLE5:
			case PURCHASE_KIND.SHUFFLE25:
				exportData = UnitySingleton<DataManager>.Instance.GetIabData((int)_kind);
				ItemAmount = exportData.count;
				popupShopPreItemCount = UnitySingleton<AppManager>.Instance.UserItem.shuffle;

				UnitySingleton<AppManager>.Instance.SetShuffleItem(ItemAmount);

				if (!UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem)
				{
					UnitySingleton<AppManager>.Instance.SetNoAdsItem(true);
				}

				UnitySingleton<BotUI>.Instance.SetShuffle();

				popup = UIPopupBase.Push(UIPopupPrefab.Ok);
				popup.popupTween = UIPopupTween.Tween;
				popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
				popup.PopupText = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("addshuffle"), ItemAmount);
				popup.onPopupMessage = delegate (UIPopupBase popupBase)
				{
					UIPopupBase.Pop(popupBase);
					if (null != popupShop)
					{
						// Both shuffle pack sizes fly as SHUFFLE5, which CallFlyingItem treats the
						// same as SHUFFLE25.
						popupShop.CallFlyingItem(PURCHASE_KIND.SHUFFLE5);
					}
				};
				break;

			// The special pack adds the same count to hint, undo and shuffle and also counts one
			// package purchase for the guest collection event.
			case PURCHASE_KIND.SPECIAL:
				exportData = UnitySingleton<DataManager>.Instance.GetIabData((int)_kind);
				ItemAmount = exportData.count;
				int[] popupShopPreItemCounts = new int[3];
				popupShopPreItemCounts[0] = UnitySingleton<AppManager>.Instance.UserItem.hint;
				popupShopPreItemCounts[1] = UnitySingleton<AppManager>.Instance.UserItem.undo;
				popupShopPreItemCounts[2] = UnitySingleton<AppManager>.Instance.UserItem.shuffle;

				UnitySingleton<AppManager>.Instance.SetHintItem(ItemAmount);
				UnitySingleton<AppManager>.Instance.SetUndoItem(ItemAmount);
				UnitySingleton<AppManager>.Instance.SetShuffleItem(ItemAmount);

				UnitySingleton<BotUI>.Instance.SetHint();
				UnitySingleton<BotUI>.Instance.SetMatchHint();
				UnitySingleton<BotUI>.Instance.SetUndo();
				UnitySingleton<BotUI>.Instance.SetShuffle();
				if (!UnitySingleton<AppManager>.Instance.UserOption.hasNoAdsItem)
				{
					UnitySingleton<AppManager>.Instance.SetNoAdsItem(true);
				}

				popup = UIPopupBase.Push(UIPopupPrefab.Ok);
				popup.popupTween = UIPopupTween.Tween;
				popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
				popup.PopupText = string.Format(UnitySingleton<DataManager>.Instance.GetGameText("addspecial"), ItemAmount, ItemAmount, ItemAmount);
				popup.onPopupMessage = delegate (UIPopupBase popupBase)
				{
					UIPopupBase.Pop(popupBase);
					if (null != popupShop)
					{
						popupShop.CallFlyingItem(PURCHASE_KIND.SPECIAL);
					}
				};

				UnitySingleton<AppManager>.Instance.GuestCollectEvent(GUEST_COLLECT.BuyPackageItem, 1);
				break;
		}

		// Saves after every kind; a kind not listed above only triggers this save.
		UnitySingleton<AppManager>.Instance.UserInfoSave();
	}

	public void OnClickShuffle5()
	{
		// In-app purchase buttons are ignored during flights and otherwise pass their product kind
		// to InappManager.InappPurchase.
		if (_flyingCount > 0)
		{
			return;
		}

		UnitySingleton<InappManager>.Instance.InappPurchase(PURCHASE_KIND.SHUFFLE5);
	}

	public void OnClickShuffle25()
	{
		if (_flyingCount > 0)
		{
			return;
		}

		UnitySingleton<InappManager>.Instance.InappPurchase(PURCHASE_KIND.SHUFFLE25);
	}

	public void OnClickHint5()
	{
		if (_flyingCount > 0)
		{
			return;
		}

		UnitySingleton<InappManager>.Instance.InappPurchase(PURCHASE_KIND.HINT5);
	}

	public void OnClickHint25()
	{
		if (_flyingCount > 0)
		{
			return;
		}

		UnitySingleton<InappManager>.Instance.InappPurchase(PURCHASE_KIND.HINT25);
	}

	public void OnClickUndo5()
	{
		if (_flyingCount > 0)
		{
			return;
		}

		UnitySingleton<InappManager>.Instance.InappPurchase(PURCHASE_KIND.UNDO5);
	}

	public void OnClickUndo25()
	{
		if (_flyingCount > 0)
		{
			return;
		}

        UnitySingleton<InappManager>.Instance.InappPurchase(PURCHASE_KIND.UNDO25);
	}

	public void OnClickLimitedPackage()
	{
		if (_flyingCount > 0)
		{
			return;
		}

		// Limited packages open a package detail popup for the product instead of buying at once.
		UIPopupPackage popup = (UIPopupPackage)UIPopupBase.Push("ui_popup_package", true);
		popup.IsKeyBackUsed = true;
		popup.popupTween = UIPopupTween.Tween;

        popup.InitPackageDetail((int)PURCHASE_KIND.Limited01);
		popup.onPopupMessage = delegate (UIPopupBase popupBase)
		{
			UIPopupBase.Pop(popupBase);
		};
	}

	public void OnClickLimited2Package()
	{
		if (_flyingCount > 0)
		{
			return;
		}

		UIPopupPackage popup = (UIPopupPackage)UIPopupBase.Push("ui_popup_package", true);
		popup.IsKeyBackUsed = true;
		popup.popupTween = UIPopupTween.Tween;

		popup.InitPackageDetail((int)PURCHASE_KIND.Limited02);
		popup.onPopupMessage = delegate (UIPopupBase popupBase)
		{
			UIPopupBase.Pop(popupBase);
		};
	}

	public void OnClickSpecial()
	{
		if (_flyingCount > 0)
		{
			return;
		}

		UnitySingleton<InappManager>.Instance.InappPurchase(PURCHASE_KIND.SPECIAL);
	}

	public void OnClickStar50()
	{
	}

	public void OnClickStar100()
	{
		if (_flyingCount > 0)
		{
			return;
		}

		UnitySingleton<InappManager>.Instance.InappPurchase(PURCHASE_KIND.STAR100);
	}

	public void OnClickStar500()
	{
		if (_flyingCount > 0)
		{
			return;
		}

		UnitySingleton<InappManager>.Instance.InappPurchase(PURCHASE_KIND.STAR500);
	}

	public void OnClickStar1000()
	{
	}

	public void OnClickAdSkip()
	{
		if (_flyingCount > 0)
		{
			return;
		}

		UnitySingleton<InappManager>.Instance.InappPurchase(PURCHASE_KIND.ADSKIP);
	}

	public void OnClickRestore()
	{
		// Shows a connection notice when offline and otherwise asks InappManager to restore
		// purchases; this button is not gated by _flyingCount.
		if (!AppManager.IsNetworkConnected())
		{
			UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
			popup.popupTween = UIPopupTween.Tween;
			popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
			popup.PopupText = UnitySingleton<DataManager>.Instance.GetGameText("checkinternet");
			popup.onPopupMessage = delegate (UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
		}
		else
		{
			UnitySingleton<InappManager>.Instance.RestorePurchases();
		}
	}

	#endregion

	public void CallFlyingItem(PURCHASE_KIND kind)
	{
		ObjectPool pool = UnitySingleton<ObjectPool>.Instance;
		// Disables the back key until WaitFlyingItemProc sees every flight land.
		IsKeyBackUsed = false;
		switch (kind)
		{
			case PURCHASE_KIND.HINT5:
			case PURCHASE_KIND.HINT25:
				// Each icon flies from its item row to the owned counter, and FlyingItemComplete
				// updates that counter on landing.
				pool.GetObject<FlyingShopItem>(POOL_NAME.SHOPITEM).Init(ITEM_KIND.HINT, _hintPos.position, _ownHintTr.position, FlyingItemComplete);
				_flyingCount++;
				break;

			case PURCHASE_KIND.UNDO5:
			case PURCHASE_KIND.UNDO25:
				pool.GetObject<FlyingShopItem>(POOL_NAME.SHOPITEM).Init(ITEM_KIND.UNDO, _undoPos.position, _ownUndoTr.position, FlyingItemComplete);
				_flyingCount++;
				break;

			case PURCHASE_KIND.SHUFFLE5:
			case PURCHASE_KIND.SHUFFLE25:
				pool.GetObject<FlyingShopItem>(POOL_NAME.SHOPITEM).Init(ITEM_KIND.SHUFFLE, _shufflePos.position, _ownShuffleTr.position, FlyingItemComplete);
				_flyingCount++;
				break;

			case PURCHASE_KIND.SPECIAL:
				pool.GetObject<FlyingShopItem>(POOL_NAME.SHOPITEM).Init(ITEM_KIND.HINT, _specialHintPos.position, _ownHintTr.position, FlyingItemComplete);
				pool.GetObject<FlyingShopItem>(POOL_NAME.SHOPITEM).Init(ITEM_KIND.UNDO, _specialUndoPos.position, _ownUndoTr.position, FlyingItemComplete);
				pool.GetObject<FlyingShopItem>(POOL_NAME.SHOPITEM).Init(ITEM_KIND.SHUFFLE, _specialShufflePos.position, _ownShuffleTr.position, FlyingItemComplete);
				// Three flights, each decremented once in FlyingItemComplete.
				_flyingCount += 3;
				break;
		}

		// Only one waiter runs at a time; later calls add to the count it is already watching.
		if (null == _waitFlyingItem)
		{
			_waitFlyingItem = WaitFlyingItemProc();
			StartCoroutine(_waitFlyingItem);
		}
	}

	public void CallFylingStar(int preCount, PURCHASE_KIND kind)
	{
		IsKeyBackUsed = false;
		// STAR100 flies 10 stars and STAR500 20; other kinds start no flight.
		switch (kind)
		{
			case PURCHASE_KIND.STAR100:
				StartCoroutine(CallFlyingStarProc(preCount, 10));
				break;
			case PURCHASE_KIND.STAR500:
				StartCoroutine(CallFlyingStarProc(preCount, 20));
				break;
		}
	}

	/// <summary>
	/// Spawns one star per frame toward the top UI combo position, counting each in _flyingCount.
	/// </summary>
	private IEnumerator CallFlyingStarProc(int preCount, int count)
	{
		int i = 0;
		while (i < count)
		{
			UnitySingleton<ObjectPool>.Instance.GetObject<FlyingShopStar>(POOL_NAME.SHOPSTAR).Init(_starPos.position, UnitySingleton<TopUI>.Instance._comboStartPos.position, FlyingStarComplete, null);
			_flyingCount++;
			i++;
			yield return null;
		}

		// After a 10-star run it waits another 0.3 seconds before updating the counter.
		if (10 == count)
		{
			float fs = 0f;
			while (fs < 0.3f)
			{
				fs += Time.deltaTime;
				yield return null;
			}
		}

		// The top counter animates from preCount to the current balance, already raised by the
		// purchase.
		UnitySingleton<TopUI>.Instance.RefreshStarLerp(preCount, UnitySingleton<AppManager>.Instance.UserItem.star);

		// The waiter starts only after every star of this run has been counted.
		if (null == _waitFlyingItem)
		{
			_waitFlyingItem = WaitFlyingItemProc();
			StartCoroutine(_waitFlyingItem);
		}
	}

	/// <summary>
	/// Each landing star plays the combo animation and decrements the counter, clamped at zero so
	/// extra completions cannot make it negative.
	/// </summary>
	private void FlyingStarComplete(int count)
	{
		UnitySingleton<TopUI>.Instance.PlayComboAni();
		_flyingCount--;
		_flyingCount = Mathf.Max(_flyingCount, 0);
	}

	private void FlyingItemComplete(int count, ITEM_KIND kind)
	{
		// Updates only the counter of the kind that landed, showing the current owned count.
		switch (kind)
		{
			case ITEM_KIND.HINT:
				_ownHintAni.Play();
				_ownHintCount.text = string.Format("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserItem.hint);
				break;

			case ITEM_KIND.UNDO:
				_ownUndoAni.Play();
				_ownUndoCount.text = string.Format("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserItem.undo);
				break;

			case ITEM_KIND.SHUFFLE:
				_ownShuffleAni.Play();
				_ownShuffleCount.text = string.Format("{0:#,##0}", UnitySingleton<AppManager>.Instance.UserItem.shuffle);
				break;
		}

		_flyingCount--;
		_flyingCount = Mathf.Max(_flyingCount, 0);
	}

	IEnumerator _waitFlyingItem = null;

	/// <summary>
	/// Checks every frame until no flights remain, then clears its own handle so a later flight can
	/// start a new waiter, and re-enables the back key.
	/// </summary>
	IEnumerator WaitFlyingItemProc()
	{
		while (_flyingCount > 0)
		{
			yield return null;
		}
		_waitFlyingItem = null;
		IsKeyBackUsed = true;
	}

	/// <summary>
	/// Icons still in the air; gates tab switches, purchase clicks, closing and the back key, and
	/// is reset to 0 when the item tab opens.
	/// </summary>
	int _flyingCount = 0;
}
