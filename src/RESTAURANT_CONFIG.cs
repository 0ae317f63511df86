using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 식당에 대한 설정값들에 대한 json 역직렬화 클래스
/// </summary>
public class RESTAURANT_CONFIG
{
    /// <summary>
    /// These fields map to the JSON keys "star" and "time".
    /// </summary>
    [JsonProperty("star")]
    public int _rewardStar;

    [JsonProperty("time")]
    public int _coolTime;
}
