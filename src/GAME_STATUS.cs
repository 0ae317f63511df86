/// <summary>
/// States of StageManager. StateMachineBase finds the handlers by name (PREPLAYEnter,
/// GAMEPLAYUpdate, MENU_PURCHASEExit, ...), so the names must match those methods.
/// </summary>
public enum GAME_STATUS
{
    PREPLAY,
    LOBBY,
    MENU_PURCHASE,
    GAMESTART,
    CARDMOVING,
    GAMEPLAY,
    PAUSE,
    CARD_DIRECT,
    RESULT,
    EALRYRESULT,
    MATCHGAMESTART,
    MATCHGAMEPLAY,
}
