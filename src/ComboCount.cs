using UnityEngine;
using System.Collections;

/// <summary>
/// Pooled combo number that pops up where a combo move ended, rises while it fades, then returns
/// itself to the COMBOCOUNT pool.
/// </summary>
public class ComboCount : CObject
{
	// Rises 60 units in 0.6 seconds.
	private static Vector3 _rise = new Vector3(0f, 60f, 0f);
	private const float _showTime = 0.6f;

	private UILabel _label;

	public override void Awake()
	{
		base.Awake();
		_label = _transform.Find("Label").GetComponent<UILabel>();
	}

	/// <summary>
	/// Shows count, e.g. "x3", over the transform, under the top panel so it draws above the cards.
	/// </summary>
	public void SetComboCount(Transform transform, int count)
	{
		_transform.parent = TopUI.Instance._topPanel.transform;
		_transform.localScale = Vector3.one;
		_transform.position = transform.position;

		_label.text = string.Format("x{0}", count);
		_label.alpha = 1f;

		ObjectOn();
	}

	public override void ObjectOn()
	{
		_gameobject.SetActive(true);
		StartCoroutine(RiseProc());
	}

	private IEnumerator RiseProc()
	{
		Vector3 start = _transform.localPosition;
		float fs = 0f;
		while (fs < 1f)
		{
			fs += Time.deltaTime / _showTime;
			_transform.localPosition = start + _rise * fs;
			_label.alpha = Mathf.Lerp(1f, 0f, fs);
			yield return null;
		}

		ObjectOff();
	}

	public override void ObjectOff()
	{
		_transform.parent = null;
		UnitySingleton<ObjectPool>.Instance.ReturnObject(POOL_NAME.COMBOCOUNT, this);
	}
}
