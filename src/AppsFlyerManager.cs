/*
 * Maps each APPSFLYER_EVENT value to a fixed event name and reports game events and purchases
 * through the AppsFlyer SDK. AppFlyerInit must run once before events are sent: it fills the name
 * table, attaches the tracker callbacks component, configures the SDK and then starts it.
 * SendEvent looks up the name for an enum value and sends it with one fixed parameter.
 * SendInappEvent sends a purchase event built from caller-supplied strings. The singleton's own
 * Init does nothing, so until AppFlyerInit is called SendEvent finds an empty table and sends
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppsFlyerManager : UnitySingleton<AppsFlyerManager>
{
	/// <summary>
	/// Guards AppFlyerInit; set only after every setup step has run.
	/// </summary>
	private bool _isInit = false;
	/// <summary>
	/// Event names paired by position with the enum values, so an entry's index must equal its enum
	/// member's place in value order; adding an enum member without adding a name at the same place
	/// shifts every later name onto the wrong event.
	/// </summary>
	private string[] _tokens = new string[] { "menu_level_01", "menu_level_02", "menu_level_03", "menu_level_04", "menu_level_05", "menu_level_06", "menu_level_07", "menu_level_08", "menu_level_09", "menu_level_10", "menu_level_11", "menu_level_12", "menu_level_13", "menu_level_14", "menu_level_15", "menu_level_16", "menu_level_17", "menu_level_18", "menu_level_19", "menu_level_20", "menu_level_21", "menu_level_22", "menu_level_23", "menu_level_24", "menu_level_25", "menu_level_26", "menu_level_27", "menu_level_28", "menu_level_29", "menu_level_30", "menu_level_31", "menu_level_32", "menu_level_33", "menu_level_34", "menu_level_35", "menu_level_36", "menu_level_37", "menu_level_38", "menu_level_39", "menu_level_40", "menu_level_41", "menu_level_42", "menu_level_43", "menu_level_44", "menu_level_45", "menu_level_46", "menu_level_47", "menu_level_48", "menu_level_49", "menu_level_50", "menu_level_51", "menu_level_52", "menu_level_53", "menu_level_54", "menu_level_55", "menu_level_56", "menu_level_57", "menu_level_58", "menu_level_59", "menu_level_60", "menu_level_61", "menu_level_62", "menu_level_63", "menu_level_64", "menu_level_65", "menu_level_66", "menu_level_67", "menu_level_68", "menu_level_69", "menu_level_70", "menu_level_71", "menu_level_72", "menu_level_73", "menu_level_74", "menu_level_75", "2_aosol_card", "3_cookie_card", "4_dog_card", "5_cupcake_card", "6_cat_card", "7_flower_card", "8_classic_card", "9_simple_card", "10_big_card", "11_retro_card", "12_alice_card", "13_flamingo_card", "14_blacklabel_card", "15_panda_card", "16_fruit_card", "17_harpseal_card", "18_leaf_card", "19_pastel_card", "20_unicorn_card", "21_space_card", "22_skeleton_card", "23_ageof2048_card", "24_vintagepaper_card", "25_oz_card", "26_vacanse_card", "27_shiba_card", "28_royalcat_card", "29_icecream_card", "30_mahjong_card", "31_checkpattern_card", "32_doughnuts_card", "33_forestfriends_card", "34_welcome_card", "35_halloween_card", "36_christmas_card", "37_knit_card", "38_solitairefarm_card", "hint_5", "hint_25", "undo_5", "undo_25", "shuffle_5", "shuffle_25", "special_package", "star_50", "star_100", "star_500", "star_1000", "video_skip", "alice_package", "oz_package", "supersale_1", "supersale_2", "supersale_3", "supersale_4", "supersale_5", "christmas_package_01", "christmas_package_02", "game_start", "game_retry", "new_game", "ads_bear", "ads_doublecoin", "green_table", "lightgreen_table", "purple_table", "red_table", "yellow_table", "aquamarine_table", "blueturquoise_table", "indiepink_table", "mimosa_table", "whiterose_table", "serenity_table", "halloween_table", "christmas_table", "luckyspin_play", "luckyspin_play_star", "luckyspin_no_card", "luckyspin_card_buy", "ribbon_lv1", "ribbon_lv2", "ribbon_lv3", "ads_ribbon", "ribbon_lv1_clear", "ribbon_lv2_clear", "ribbon_lv3_clear", "halloween_menu_01", "halloween_menu_02", "halloween_menu_03", "halloween_menu_04", "halloween_menu_05", "christmas_menu_01", "christmas_menu_02", "christmas_menu_03", "christmas_menu_04", "christmas_menu_05" };
	/// <summary>
	/// Filled once by AppFlyerInit; SendEvent treats a missing key as nothing to send.
	/// </summary>
	private Dictionary<APPSFLYER_EVENT, string> _keyDic = new Dictionary<APPSFLYER_EVENT, string>();
	protected override void Init()
	{
	}

	public void AppFlyerInit()
	{
		// Repeat calls stop here; a second pass would Add keys already present and throw.
		if (_isInit) return;
		// Enum.GetValues yields members in ascending underlying value, so the lowest value gets
		// menu_level_01, the next menu_level_02, and so on.
		var enums = System.Enum.GetValues(typeof(APPSFLYER_EVENT)).GetEnumerator();
		int idx = 0;
		while (enums.MoveNext())
		{
			_keyDic.Add((APPSFLYER_EVENT)enums.Current, _tokens[idx++]);
		}

		// The callbacks component goes on this singleton's own object before the SDK is started.
		gameObject.AddComponent<AppsFlyerTrackerCallbacks>();
		// Mandatory - set your AppsFlyer’s Developer key.
		AppsFlyer.setAppsFlyerKey("YOUR_APPSFLYER_DEV_KEY");
		//set your AppsFlyer's Customer user id
		AppsFlyer.setCustomerUserID(AppsFlyer.getAppsFlyerId());
		AppsFlyer.setAppID("YOUR_APP_ID");



		//Initialize SDK
		AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY", "AppsFlyerManager");

		_isInit = true;
	}

	public void SendInappEvent(string content_id, string content, string currency, string revenue, string quantity)
	{
		// Values pass through unchanged as strings, so callers must format revenue, quantity and
		// currency themselves.
		Dictionary<string, string> eventValue = new Dictionary<string, string>();
		eventValue.Add("af_currency", currency);
		eventValue.Add("af_content_id", content_id);
		eventValue.Add("af_content", content);
		eventValue.Add("af_quantity", quantity);
		eventValue.Add("af_revenue", revenue);

		AppsFlyer.trackRichEvent("af_purchase", eventValue);
	}

	public void SendEvent(APPSFLYER_EVENT _event)
	{
		// Returns quietly when AppFlyerInit has not run yet or the value has no name.
		if (!_keyDic.ContainsKey(_event)) return;

		var token = _keyDic[_event];

		Dictionary<string, string> eventValues = new Dictionary<string, string>();
		// Every event carries this same single parameter with value 1.
		eventValues.Add("af_param_1", "1");

		AppsFlyer.trackRichEvent(token, eventValues);
	}
}
