/// <summary>
/// Daily missions. UserDailyMissionData casts the ids straight to this enum: 0-5 are the core
/// missions, 6-27 the pool the third mission is drawn from. ExportDailyMission ids use the same
/// numbers.
/// </summary>
public enum DAILY_MISSION
{
    GET_COIN,
    CONTINUE_WIN,
    TIMEATTACK,
    WINS_IN_A_ROW,
    GET_STAR,
    COMBO_RUN,
    SHOW_ADS,
    GAMEPLAY,
    MENUOPEN,
    MENUSHARE,
    TOWERSHARE,
    STATSHARE,
    SHUFFLE_USE,
    HINT_USE,
    UNDO_USE,
    GETSTAR_RESTAURANT,
    PLAY_3CARD,
    PLAY_1CARD,
    CHANGE_CARDDECK,
    TOUCH_GUEST,
    VISIT_SHOP,
    VISIT_MOREGAME,
    VISIT_FANPAGE,
    SAVE_DATA,
    TABLE_CHANGE,
    ONE_GAME_STAR,
    NO_RETRY_WIN,
    TOUCH_BEAR,
}
