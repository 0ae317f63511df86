/// <summary>
/// Win animations of the card direction. CardManager picks one of the first four at random
/// (Random.Range(0, 4)); SPEED, ROT_CORNER and the others take arguments in CardDirect.Play.
/// </summary>
public enum CARD_DIRECT
{
    JUMP_DISAPPEAR,
    RAIN_SHOWER,
    ROT_CORNER,
    BUTTERFLY,
    SHOT,
    FIREWORKS,
    TRAIN_ROT,
    SPEED,
}
