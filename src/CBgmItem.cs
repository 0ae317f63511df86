/*
 * Drives one row of a background-music list in the sound settings popup. Init caches child widgets
 * and shows the selection state stored in the user options, plus the play state queried from the
 * popup. The check toggle adds or removes the track id in the user options, asks the popup to
 * re-check its select-all state, and saves user info. The play button asks the popup to start or
 * stop this track, then re-reads the play state.
 */
using UnityEngine;

public class CBgmItem : MonoBehaviour {

	Transform _transform;
	ExportBgmList _data;

	UILabel _name;
	UISprite _checkBoxSpr;
	UISprite _checkSpr;
	bool _isChecked;

	UISprite _playSpr;
	bool _isPlayingBgm;

	UIPopupSoundConfig popupSoundConfig;

	/// <summary>
	/// Index 0 colours the box when unchecked and index 1 when checked.
	/// </summary>
	Color[] _checkBoxColor = new Color[]{
		new Color(27/255f, 88/255f, 170/255f, 255/255f),
		new Color(166/255f, 215/255f, 2/255f, 255/255f)
	};

	/// <summary>
	/// Index 0 is shown while this track is not playing and index 1 while it is.
	/// </summary>
	string[] _sprNames = { "soundeffect_icon", "grahp" };

	public void Init(ExportBgmList data, UIPopupSoundConfig config)
    {
		_transform = transform;
		_data = data;

		_name = _transform.Find("name").GetComponent<UILabel>();

		_checkBoxSpr = _transform.Find("CheckBox").GetComponent<UISprite>();
		_checkSpr = _transform.Find("CheckBox/Check").GetComponent<UISprite>();

		_playSpr = _transform.Find("Play").GetComponent<UISprite>();

		popupSoundConfig = config;

		// Must come after popupSoundConfig is assigned, because CheckPlayBtn queries it.
		CheckPlayBtn();


		_isChecked = UnitySingleton<AppManager>.Instance.UserOption.CheckBgmSelected(_data.id);
		_checkSpr.enabled = _isChecked;

		if (_isChecked)
		{
			_checkBoxSpr.color = _checkBoxColor[1];
		}
		else
		{
			_checkBoxSpr.color = _checkBoxColor[0];
		}

		_name.text = _data.name;
	}

	public void CheckPlayBtn()
	{
		_isPlayingBgm =  popupSoundConfig.IsPlayBgm(_data.id);
		if (_isPlayingBgm) 
		{
			_playSpr.spriteName = _sprNames[1];
		}
		else
		{
			_playSpr.spriteName = _sprNames[0];
		}
	}

	public void OnClickCheck()
	{
		_isChecked = !_isChecked;
		if (_isChecked)
		{
			UnitySingleton<AppManager>.Instance.UserOption.AddBgm(_data.id);
		} 
		else 
		{
			UnitySingleton<AppManager>.Instance.UserOption.SubtractionBgm(_data.id);
		}

		// Runs after the user option is updated, so the popup sees the new selection.
		popupSoundConfig.CheckSelectAll ();

		_checkSpr.enabled = _isChecked;

		if (_isChecked)
        {
			_checkBoxSpr.color = _checkBoxColor [1];
		} 
		else 
		{
			_checkBoxSpr.color = _checkBoxColor [0];
		}

		UnitySingleton<AppManager>.Instance.UserInfoSave();
	}

	public void OnClickPlay()
    {
		if (_isPlayingBgm) {
			popupSoundConfig.StopCurrentPlayBgm ();
		} else {
			popupSoundConfig.SetCurrentPlayBgm (_data.id);
		}

		// Re-reads the play state from the popup rather than flipping the flag locally.
		CheckPlayBtn ();
	}
}
