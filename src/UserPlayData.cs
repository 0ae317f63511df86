using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// JSON keys are the short names P1 to P14, so renaming a field leaves saved data readable, but
/// changing or reusing a key orphans previously saved values.
/// </summary>
[Serializable]
public class UserPlayData
{
    [JsonProperty("P1")]
    public int winningStreak; //연승

    [JsonProperty("P2")]
    public int bestWinningStreak; //최고 연승 기록

    [JsonProperty("P3")]
    public int totalGameCount; //전체 플레이 카운트

    [JsonProperty("P4")]
    public int winGameCount; //승리 수

    [JsonProperty("P5")]
    public int bestCoinCount; //최고 보유 코인 수

    [JsonProperty("P6")]
    public long totalGameTime; //게임 한 시간

    [JsonProperty("P7")]
    public long bestWinTime; //가장 이긴 시간

    [JsonProperty("P8")]
    public long avgWinTime; //이긴 시간 평균

    [JsonProperty("P9")]
    public long dailyRewardTime; //일일 출석 시간

    /// <summary>
    /// Can be null after loading JSON that lacks P10, so callers must check before use.
    /// </summary>
    [JsonProperty("P10")]
    public List<PlayCountGraph> playCountGraph;

    [JsonProperty("P11")]
    public bool isReviewComplete; //리뷰 확인 유무

    [JsonProperty("P12")]
    public long reviewOpenTime; //리뷰 확인 시작 시간

    [JsonProperty("P13")]
    public int tutorialIndex;  //튜토리얼 index

    /// <summary>
    /// Saves written before P14 existed load with this field as zero.
    /// </summary>
    [JsonProperty("P14")]
    public int total3CardGameCount;
}
