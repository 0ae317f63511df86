using UnityEngine;

[System.Serializable]
/// <summary>
/// 특정위치로 스크롤 뷰 포워싱 시켜주는 클래스
/// 스크롤 뷰 클래스를 붙여줘야 사용 가능함
/// </summary>
public class CScrollFocus
{
	public UIScrollView m_ScrollView;
	UIPanel m_Panel;
	float m_InitBound;
	bool m_bHorizontal;

	/// <summary>
	/// Must be called before SetFocus; it reads the panel's base clip size once. Horizontal views
	/// start from minus half the width, others from plus half the height.
	/// </summary>
	public void Init()
	{
		m_Panel = m_ScrollView.GetComponent<UIPanel>();
		Vector4 finalRect = m_Panel.baseClipRegion;
		Vector2 size = new Vector2(finalRect.z, finalRect.w);
		if (m_ScrollView.movement == UIScrollView.Movement.Horizontal)
		{
			m_bHorizontal = true;
			m_InitBound = -size.x * 0.5f;
		}
		else
		{
			m_bHorizontal = false;
			m_InitBound = size.y * 0.5f;
		}
	}
	// UI 절대 좌표로 오프셋을 설정한다.
	// 포커싱 시키려는 오버젝트 월드 좌표 등을 넣어준다.
	public void SetFocus(float position)
    {
		Vector3 offsetPosition;
		offsetPosition = new Vector3();
		Vector4 clipRegion = m_Panel.finalClipRegion;
		float t;
		if (m_bHorizontal)
		{//가로 스크롤뷰
			t = clipRegion.z;
			float offset = m_InitBound + position;
			float lockValue = m_InitBound + clipRegion.z * 0.5f;
			//UI panel 영역 벗어나면 panel 경계선 좌표
			offset = Mathf.Max(offset, lockValue);
			offsetPosition.x = offset - clipRegion.x;
		}
		else
		{//세로 스크롤 뷰
			t = clipRegion.w;
			float offset = m_InitBound - position;
			float lockValue = m_InitBound - clipRegion.w * 0.5f;
			//UI panel 영역 벗어나면 panel 경계선 좌표
			offset = Mathf.Min(offset, lockValue);
			offsetPosition.y = offset - clipRegion.y;
		}
		// Springs the panel toward the target with strength 8 instead of jumping.
		SpringPanel.Begin(m_Panel.cachedGameObject, m_Panel.cachedTransform.localPosition - offsetPosition, 8);
	}
}
