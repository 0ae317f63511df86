/*
 * _productList, filled in Init, is the one table that ties each PURCHASE_KIND to its store product
 * id; InappInit registers from it, GetProduct looks up by kind and ProcessPurchase by product id.
 * The store controller and extension arrive asynchronously in OnInitialized, and until then every
 * lookup returns null and purchases show a notice instead. InappPurchase turns the progress
 * indicator on, and ProcessPurchase or OnPurchaseFailed, whichever the store calls, turns it off
 * again. A confirmed purchase is granted, saved and only then sent to AppsFlyer, all before the
 * transaction is marked complete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases through Unity IAP. InappInit registers every product with the store; the shop,
/// package and sale popups read store prices through LogMetaData and buy through InappPurchase.
/// Only a purchase the store confirms reaches ProcessPurchase, which grants it by its
/// PURCHASE_KIND and tells the open popup so it can animate; a failed or cancelled purchase grants
/// nothing.
/// </summary>
public class InappManager : UnitySingleton<InappManager>, IStoreListener
{
	/// <summary>
	/// Null until OnInitialized; together with _storeExtension it decides IsInitialized.
	/// </summary>
	private IStoreController _storeController;

	private IExtensionProvider _storeExtension;

	/// <summary>
	/// True between InappInit and the store's answer, so repeated calls do not start a second
	/// UnityPurchasing.Initialize.
	/// </summary>
	private bool _isInitializing;

	/// <summary>
	/// Lookups use List.Find, so if a kind or product id appeared twice only its first entry would
	/// be used.
	/// </summary>
	private List<ProductDefine> _productList = new List<ProductDefine>();

	/// <summary>
	/// Items, stars and event packages can be bought again; the ad skip and the deck packages once.
	/// </summary>
	protected override void Init()
	{
		_productList.Add(new ProductDefine(PURCHASE_KIND.HINT5, "hint_5", "hint_5", APPSFLYER_EVENT.HINT_5, true));
		_productList.Add(new ProductDefine(PURCHASE_KIND.HINT25, "hint_25", "hint_25", APPSFLYER_EVENT.HINT_25, true));
		_productList.Add(new ProductDefine(PURCHASE_KIND.UNDO5, "undo_5", "undo_5", APPSFLYER_EVENT.UNDO_5, true));
		_productList.Add(new ProductDefine(PURCHASE_KIND.UNDO25, "undo_25", "undo_25", APPSFLYER_EVENT.UNDO_25, true));
		_productList.Add(new ProductDefine(PURCHASE_KIND.SHUFFLE5, "shuffle_5", "shuffle_5", APPSFLYER_EVENT.SHUFFLE_5, true));
		_productList.Add(new ProductDefine(PURCHASE_KIND.SHUFFLE25, "shuffle_25", "shuffle_25", APPSFLYER_EVENT.SHUFFLE_25, true));
		_productList.Add(new ProductDefine(PURCHASE_KIND.SPECIAL, "special_package", "special_package", APPSFLYER_EVENT.SPECIAL_PACKAGE, true));
		_productList.Add(new ProductDefine(PURCHASE_KIND.STAR100, "star_100", "star_100", APPSFLYER_EVENT.STAR_100, true));
		_productList.Add(new ProductDefine(PURCHASE_KIND.STAR500, "star_500", "star_500", APPSFLYER_EVENT.STAR_500, true));
		_productList.Add(new ProductDefine(PURCHASE_KIND.ADSKIP, "video_skip", "video_skip", APPSFLYER_EVENT.VIDEO_SKIP, false));
		_productList.Add(new ProductDefine(PURCHASE_KIND.Limited01, "alice_package", "alice_package", APPSFLYER_EVENT.ALICE_PACKAGE, false));
		_productList.Add(new ProductDefine(PURCHASE_KIND.Limited02, "oz_package", "oz_package", APPSFLYER_EVENT.OZ_PACKAGE, false));
		_productList.Add(new ProductDefine(PURCHASE_KIND.EVENTPACKAGE_01, "supersale_1", "supersale_1", APPSFLYER_EVENT.SUPERSALE_1, true));
		_productList.Add(new ProductDefine(PURCHASE_KIND.EVENTPACKAGE_02, "supersale_2", "supersale_2", APPSFLYER_EVENT.SUPERSALE_2, true));
		_productList.Add(new ProductDefine(PURCHASE_KIND.EVENTPACKAGE_03, "supersale_3", "supersale_3", APPSFLYER_EVENT.SUPERSALE_3, true));
		_productList.Add(new ProductDefine(PURCHASE_KIND.EVENTPACKAGE_04, "supersale_4", "supersale_4", APPSFLYER_EVENT.SUPERSALE_4, true));
		_productList.Add(new ProductDefine(PURCHASE_KIND.EVENTPACKAGE_05, "supersale_5", "supersale_5", APPSFLYER_EVENT.SUPERSALE_5, true));
		_productList.Add(new ProductDefine(PURCHASE_KIND.CHRISTMAS_OZ, "christmas_package_01", "christmas_package_01", APPSFLYER_EVENT.CHRISTMAS_PACKAGE_01, false));
		_productList.Add(new ProductDefine(PURCHASE_KIND.CHRISTMAS_ALICE, "christmas_package_02", "christmas_package_02", APPSFLYER_EVENT.CHRISTMAS_PACKAGE_02, false));
	}

	/// <summary>
	/// Both fields are set together in OnInitialized, so either being null means the store has not
	/// answered successfully.
	/// </summary>
	public bool IsInitialized()
	{
		return null != _storeController && null != _storeExtension;
	}

	/// <summary>
	/// The store answers later through OnInitialized or OnInitializeFailed; a second call while it
	/// has not answered does nothing.
	/// </summary>
	public void InappInit()
	{
		// A failed start clears _isInitializing, so a later call here tries again.
		if (IsInitialized() || _isInitializing)
			return;

		_isInitializing = true;

		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		for (int i = 0; i < _productList.Count; i++)
		{
			ProductDefine define = _productList[i];
			// Each product is registered under its productId, with stroeId as its Google Play id;
			// isConsume picks Consumable or NonConsumable.
			builder.AddProduct(define.productId, define.isConsume ? ProductType.Consumable : ProductType.NonConsumable, new IDs { { define.stroeId, GooglePlay.Name } });
		}

		// The store reports back to this object through the IStoreListener methods below.
		UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// The store's price and currency for kind, with the item count of its ExportIAB row; null
	/// before the store is ready or for a product it does not know.
	/// </summary>
	public PRODUCT_INFO LogMetaData(PURCHASE_KIND kind)
	{
		// Null before the store is ready, for a kind missing from _productList, or for an id the
		// store does not return.
		Product product = GetProduct(kind);
		if (null == product)
			return null;

		// The ExportIAB row is matched by id == (int)kind; without a row the count passed on is 0.
		ExportIAB iab = UnitySingleton<DataManager>.Instance.GetAllIabDataToList().Find(a => a.id == (int)kind);

		PRODUCT_INFO info = new PRODUCT_INFO(product.metadata.localizedPrice, product.metadata.localizedPriceString, product.definition.id, product.hasReceipt, null == iab ? 0 : iab.count, product.metadata.isoCurrencyCode);
		info._purchaseKind = kind;
		return info;
	}

	public void InappPurchase(PURCHASE_KIND kind)
	{
		// Checked before the store is touched, so an offline tap shows the checkinternet notice
		// and nothing else.
		if (!AppManager.IsNetworkConnected())
		{
			OpenNotice(UnitySingleton<DataManager>.Instance.GetGameText("checkinternet"));
			return;
		}

		Product product = GetProduct(kind);
		if (null == product || !product.availableToPurchase)
		{
			// The store may not have answered yet; it is asked again for the next try.
			InappInit();
			OpenNotice(UnitySingleton<DataManager>.Instance.GetGameText("fail_connection"));
			return;
		}

		// Stays on until ProcessPurchase or OnPurchaseFailed turns it off.
		UnitySingleton<AppManager>.Instance.ShowProgress = true;
		_storeController.InitiatePurchase(product);
	}

	/// <summary>
	/// Owned products the store still knows come back through ProcessPurchase.
	/// </summary>
	public void RestorePurchases()
	{
		// Before the store is ready this only starts initialization; nothing is queued, so the
		// restore must be asked for again later.
		if (!IsInitialized())
		{
			InappInit();
			return;
		}

		// The callback only logs the result flag; restored products are granted in ProcessPurchase
		// like new ones.
		_storeExtension.GetExtension<IAppleExtensions>().RestoreTransactions(result => {
			Debug.Log(string.Format("Restore purchases: {0}", result));
		});
	}

	#region IStoreListener
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Storing both makes IsInitialized true, which GetProduct and RestorePurchases depend on.
		_storeController = controller;
		_storeExtension = extensions;
		_isInitializing = false;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Cleared so the next InappInit call starts a fresh attempt.
		_isInitializing = false;
		Debug.Log(string.Format("In-app store not available: {0}", error));
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		// Hidden first, so it also goes away for a product this class does not know.
		UnitySingleton<AppManager>.Instance.ShowProgress = false;

		Product product = e.purchasedProduct;
		// Matched by store product id; an unknown id is completed with nothing granted.
		ProductDefine define = _productList.Find(a => a.productId == product.definition.id);
		if (null == define)
			return PurchaseProcessingResult.Complete;

		// The grant, including UserInfoSave, runs before the tracking events.
		GiveItemToUser(define.purchaseKind);

		// The price goes as the store's localized price in text and the quantity as "1".
		UnitySingleton<AppsFlyerManager>.Instance.SendInappEvent(product.definition.id, define.purchaseKind.ToString(), product.metadata.isoCurrencyCode, product.metadata.localizedPrice.ToString(), "1");
		UnitySingleton<AppsFlyerManager>.Instance.SendEvent(define.adjustEvent);

		// Complete is returned at once, so the store treats the purchase as finished; everything
		// the purchase gives must already be granted above.
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		UnitySingleton<AppManager>.Instance.ShowProgress = false;

		// A cancel only closes the progress indicator, with no notice.
		if (failureReason == PurchaseFailureReason.UserCancelled)
			return;

		// Other reasons append the enum name, e.g. the fail_connection text followed by
		// (PaymentDeclined).
		OpenNotice(string.Format("{0}({1})", UnitySingleton<DataManager>.Instance.GetGameText("fail_connection"), failureReason));
	}
	#endregion

	private Product GetProduct(PURCHASE_KIND kind)
	{
		ProductDefine define = _productList.Find(a => a.purchaseKind == kind);
		// Both conditions are needed: a store that is ready and a kind present in _productList.
		if (!IsInitialized() || null == define)
			return null;

		return _storeController.products.WithID(define.productId);
	}

	private void OpenNotice(string text, Action onClose = null)
	{
		// The notice's OK button closes it and then runs onClose, if given.
		UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
		popup.popupTween = UIPopupTween.Tween;
		popup.PopupTitle = UnitySingleton<DataManager>.Instance.GetGameText("notice");
		popup.PopupText = text;
		popup.onPopupMessage = delegate (UIPopupBase popupBase)
		{
			// Popped first, so onClose runs after the notice has closed.
			UIPopupBase.Pop(popupBase);
			if (null != onClose)
			{
				onClose();
			}
		};
	}

	/// <summary>
	/// Every paid purchase also removes the interstitial ads. The open shop, package or sale popup
	/// is refreshed or animated; the user data is saved whatever the kind.
	/// </summary>
	private void GiveItemToUser(PURCHASE_KIND kind)
	{
		AppManager appManager = UnitySingleton<AppManager>.Instance;
		DataManager dataManager = UnitySingleton<DataManager>.Instance;
		BotUI botUi = UnitySingleton<BotUI>.Instance;

		// Each popup is looked up by tag and is null when not open; the casts assume each tag
		// belongs to that popup type.
		UIPopupShop popupShop = (UIPopupShop)UIPopupBase.GetPopupTagName("ui_popup_shop");
		UIPopupSupersale supersalePopup = (UIPopupSupersale)UIPopupBase.GetPopupTagName("ui_popup_supersale");
		UIPopupChristmassale christmassalePopup = (UIPopupChristmassale)UIPopupBase.GetPopupTagName("ui_popup_christmassale");

		// Read before anything is granted, so the star animations can count up from the old total.
		int preStar = appManager.UserItem.star;

		// Runs for every kind, including the deck packages that return early below.
		appManager.SetNoAdsItem(true);

		switch (kind)
		{
			case PURCHASE_KIND.HINT5:
			case PURCHASE_KIND.HINT25:
			case PURCHASE_KIND.UNDO5:
			case PURCHASE_KIND.UNDO25:
			case PURCHASE_KIND.SHUFFLE5:
			case PURCHASE_KIND.SHUFFLE25:
			case PURCHASE_KIND.SPECIAL:
				{
					int count = dataManager.GetIabData((int)kind).count;
					string text = string.Empty;
					// The three checks are not exclusive: SPECIAL passes all of them, so with
					// count 5 it gives 5 hints, 5 undos and 5 shuffles, and its text is then
					// replaced by addspecial with the count three times.
					if (kind == PURCHASE_KIND.HINT5 || kind == PURCHASE_KIND.HINT25 || kind == PURCHASE_KIND.SPECIAL)
					{
						appManager.SetHintItem(count);
						text = string.Format(dataManager.GetGameText("addhint"), count);
					}
					if (kind == PURCHASE_KIND.UNDO5 || kind == PURCHASE_KIND.UNDO25 || kind == PURCHASE_KIND.SPECIAL)
					{
						appManager.SetUndoItem(count);
						text = string.Format(dataManager.GetGameText("addundo"), count);
					}
					if (kind == PURCHASE_KIND.SHUFFLE5 || kind == PURCHASE_KIND.SHUFFLE25 || kind == PURCHASE_KIND.SPECIAL)
					{
						appManager.SetShuffleItem(count);
						text = string.Format(dataManager.GetGameText("addshuffle"), count);
					}
					if (kind == PURCHASE_KIND.SPECIAL)
					{
						text = string.Format(dataManager.GetGameText("addspecial"), count, count, count);
						appManager.GuestCollectEvent(GUEST_COLLECT.BuyPackageItem, 1);
					}

					// Refreshes the bottom bar counters, since the item totals changed above.
					botUi.SetHint();
					botUi.SetMatchHint();
					botUi.SetUndo();
					botUi.SetShuffle();

					// The items fly into the shop's counters once the notice is closed.
					OpenNotice(text, () => {
						// popupShop was read before the notice opened, so it is null if the shop
						// was not open then.
						if (null != popupShop)
						{
							popupShop.CallFlyingItem(kind);
						}
					});
				}
				break;

			case PURCHASE_KIND.STAR100:
			case PURCHASE_KIND.STAR500:
				// With the shop open the stars fly from preStar; otherwise the top bar's star
				// count is redrawn directly.
				appManager.SetStarAdd(dataManager.GetIabData((int)kind).count, false);
				if (null != popupShop)
				{
					popupShop.CallFylingStar(preStar, kind);
				}
				else
				{
					UnitySingleton<TopUI>.Instance.InitStar();
				}
				break;

			case PURCHASE_KIND.ADSKIP:
				// Stored in the user options and written by the UserInfoSave at the end.
				appManager.UserOption.hasAdsSkip = true;
				appManager.GuestCollectEvent(GUEST_COLLECT.BuyAdsSkipItem, 1);
				if (null != popupShop)
				{
					// Refreshes the one-time purchase buttons so the ad skip shows as owned.
					popupShop.RefreshNoneConsumeBtns();
				}
				break;

			case PURCHASE_KIND.Limited01:
			case PURCHASE_KIND.Limited02:
				{
					// The deck comes from the ExportIABInfo row; an owned deck skips the grant,
					// notice and popup refresh, though the save at the end still runs.
					int cardId = dataManager.GetIabInfoData((int)kind).cardid;
					if (appManager.IsOwnCard(cardId))
						break;

					appManager.PurchaseCardDeckId(cardId, true);
					appManager.GuestCollectEvent(GUEST_COLLECT.BuyPackageItem, 1);
					OpenNotice(dataManager.GetGameText(kind == PURCHASE_KIND.Limited01 ? "limited01purchase" : "limited02purchase"));

					// The package popup, if open, redraws its price for the deck just bought.
					UIPopupPackage packagePopup = (UIPopupPackage)UIPopupBase.GetPopupTagName("ui_popup_package");
					if (null != packagePopup)
					{
						packagePopup.RefreshPrice();
					}

					if (null != popupShop)
					{
						// The open shop repositions, refreshes its one-time buttons and reloads
						// its deck list and grid to include the new deck.
						popupShop.CheckItemPos();
						popupShop.RefreshNoneConsumeBtns();
						popupShop.LoadUserViewCardList();
						popupShop.RefreshLimited01CardGrid();
					}
				}
				break;

			case PURCHASE_KIND.EVENTPACKAGE_01:
			case PURCHASE_KIND.EVENTPACKAGE_02:
			case PURCHASE_KIND.EVENTPACKAGE_03:
			case PURCHASE_KIND.EVENTPACKAGE_04:
			case PURCHASE_KIND.EVENTPACKAGE_05:
				{
					// itemList is linked by DataManager; a kind with no event row grants nothing,
					// as the loop checks for null.
					ExportIABEvent iabEvent = dataManager.GetIabEventByIabId(kind);
					for (int i = 0; null != iabEvent && i < iabEvent.itemList.Count; i++)
					{
						GiveEventItem(iabEvent.itemList[i]);
					}

					// Only packages 03 and 04 set an ownership flag in the user options.
					if (kind == PURCHASE_KIND.EVENTPACKAGE_03)
						appManager.UserOption.hasEvent03 = true;
					if (kind == PURCHASE_KIND.EVENTPACKAGE_04)
						appManager.UserOption.hasEvent04 = true;

					botUi.SetHint();
					botUi.SetUndo();
					botUi.SetShuffle();

					// The sale popup animates from preStar.
					if (null != supersalePopup)
					{
						supersalePopup.PurchaseComplete(preStar, kind);
					}
				}
				break;

			case PURCHASE_KIND.CHRISTMAS_OZ:
			case PURCHASE_KIND.CHRISTMAS_ALICE:
				// Each Christmas package sets its own flag and gives a fixed deck from
				// CARD_DECK_KIND, not one from ExportIABInfo.
				if (kind == PURCHASE_KIND.CHRISTMAS_OZ)
				{
					appManager.UserOption.hasChristmas01 = true;
					appManager.PurchaseCardDeckId((int)CARD_DECK_KIND.OZ, true);
				}
				else
				{
					appManager.UserOption.hasChristmas02 = true;
					appManager.PurchaseCardDeckId((int)CARD_DECK_KIND.ALICE, true);
				}
				// The package's ExportIAB count is its stars.
				appManager.SetStarAdd(dataManager.GetIabData((int)kind).count, false);

				// The Christmas sale popup, if open, animates the stars from preStar.
				if (null != christmassalePopup)
				{
					christmassalePopup.PurchaseComplete(preStar, kind);
				}
				break;
		}

		// Saved after every kind, including an already owned deck or a kind with no case here.
		appManager.UserInfoSave();
	}

	private void GiveEventItem(ExportIABEventItem item)
	{
		AppManager appManager = UnitySingleton<AppManager>.Instance;

		// item_id is read only for Card and Table, count for the five other kinds.
		switch (item.item)
		{
			case ExportIABEventItem.Item.Coin:
				appManager.SetCoinAdd(item.count, true);
				break;
			case ExportIABEventItem.Item.Star:
				appManager.SetStarAdd(item.count, false);
				break;
			case ExportIABEventItem.Item.Hint:
				appManager.SetHintItem(item.count);
				break;
			case ExportIABEventItem.Item.Undo:
				appManager.SetUndoItem(item.count);
				break;
			case ExportIABEventItem.Item.Shuffle:
				appManager.SetShuffleItem(item.count);
				break;
			case ExportIABEventItem.Item.Card:
				appManager.PurchaseCardDeckId(item.item_id, true);
				break;
			case ExportIABEventItem.Item.Table:
				appManager.PurchaseTableId(item.item_id, true);
				break;
		}
	}
}
