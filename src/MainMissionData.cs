/*
 * Tracks one main mission's progress within a category; the constructor sets the given progress
 * and starts it neither completed nor rewarded.
 */
using UnityEngine;
using System;

[Serializable]
public struct MainMissionData
{
    public int id;
    public int descCount; // 진행도
    public bool isReward;
    public int category;
    public bool isComplete; // 완료 여부 인디케이터

    public MainMissionData(int category, int id, int count)
    {
        this.id = id;
        this.descCount = count;
        this.isReward = false;
        this.category = category;
        this.isComplete = false;
    }
}
