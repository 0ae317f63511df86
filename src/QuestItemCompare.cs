using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sort order: all non-reward entries come before reward entries, and within each group category
/// and completion decide the place.
/// </summary>
public class QuestItemCompare : IComparer<MainMissionData> {
    public int Compare(MainMissionData a, MainMissionData b) {
        if (a.isReward && b.isReward) {
            // Between two reward entries, a completed entry goes first only when the other is not
            // completed; otherwise the higher category goes first.
            if (a.category > b.category) { // 퀘스트 a의 카테고리가 큼 
                if (a.isComplete == false && b.isComplete == true) // 미션 b map/unit 업적  완료
                    return 1;
                return -1;
            } else if (a.category < b.category) { // 퀘스트 b
                if (a.isComplete == true && b.isComplete == false) // 미션 a map/unit 업적 완료
                    return -1;
                return 1;
            }
        }

        // Reward entries are sorted after non-reward ones.
        if (a.isReward && !b.isReward) return 1; // 퀘스트 reward쪽이 정렬이 뒤로
        if (!a.isReward && b.isReward) return -1;

        if (!a.isReward && !b.isReward) {
            // Between two non-reward entries, a completed entry always goes before an incomplete
            // one; with equal completion, the lower category goes first.
            if (a.isComplete != b.isComplete) return a.isComplete ? -1 : 1;
            if (a.category > b.category) { // 퀘스트 a의 카테고리가 큼 
                if (a.isComplete == false && b.isComplete == true) {
                    // 미션 b map/unit 업적  완료
                    return 1;
                }
                if (a.isComplete == true && b.isComplete == false) {
                    // 미션 a map/unit 업적  완료
                    return -1;
                }
                return 1;
            } else if (a.category < b.category) { // 퀘스트 b
                if (a.isComplete == true && b.isComplete == false) {
                    // 미션 a map/unit 업적 완료
                    return -1;
                }
                if (a.isComplete == false && b.isComplete == true) {
                    // 미션 b map/unit 업적 완료
                    return 1;
                }
                return -1;
            }
        }

        // Equal category with equal completion, or two reward entries with equal category, compare as equal.
        return 0;
    }
}
