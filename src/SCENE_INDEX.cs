/// <summary>
/// Build indices of the workshop test scenes, after the game's intro (0), main (1) and loading (2)
/// scenes.
/// </summary>
public enum SCENE_INDEX
{
    CookWorkshopScene = 3,
    BBQWorkshopScene,
}
