using UnityEngine;

#if !UNITY_IOS && !UNITY_ANDROID
#pragma warning disable 0414
#endif

public class IGAWorksManager : UnitySingleton<IGAWorksManager>
{
    protected override void Init()
    {

    }
}
