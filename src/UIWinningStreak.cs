using UnityEngine;

/// <summary>
/// The winning streak badge above the bottom bar: the player's current streak and a gauge that
/// fills towards the next step of DataManager's streak range.
/// </summary>
public class UIWinningStreak : UnitySingleton<UIWinningStreak>
{
	private Transform _transform;

	private GameObject _obj;

	private UILabel _countLabel;

	private UISprite _gauge;

	protected override void Init()
	{
		_transform = transform;

		_obj = _transform.Find("Obj").gameObject;
		_countLabel = _obj.transform.Find("Count").GetComponent<UILabel>();
		_gauge = _obj.transform.Find("Gauge").GetComponent<UISprite>();
	}

	/// <summary>
	/// Runs at PREPLAY; the badge stays hidden until something shows it.
	/// </summary>
	public void WinningObjInit()
	{
		_obj.SetActive(false);
	}

	/// <summary>
	/// Places the badge on BotUI's streak anchor and shows the current streak.
	/// </summary>
	public void OnWinningStreakObj()
	{
		Transform anchor = UnitySingleton<BotUI>.Instance._winningStreakAnchor;
		if (null != anchor)
		{
			_transform.position = anchor.position;
		}

		int streak = UnitySingleton<AppManager>.Instance.UserPlay.winningStreak;
		_countLabel.text = string.Format("{0:#,##0}", streak);

		// The range is ascending. Example: a streak of 7 lies between 5 and 10, so the gauge is at
		// 2/5. Past the last step it stays full.
		int[] range = UnitySingleton<DataManager>.Instance._winningStreakRange;
		float fill = 1f;
		for (int i = 1; i < range.Length; i++)
		{
			if (streak < range[i])
			{
				fill = (float)(streak - range[i - 1]) / (range[i] - range[i - 1]);
				break;
			}
		}
		_gauge.fillAmount = fill;

		_obj.SetActive(true);
	}

	/// <summary>
	/// Sets the badge's visibility; every caller hides it with false.
	/// </summary>
	public void OffWinningStreakObj(bool isShow)
	{
		_obj.SetActive(isShow);
	}
}
