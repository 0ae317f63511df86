using UnityEngine;

/// <summary>
/// Welcome gift after the first won game: shows the welcome card deck. OK (or back) sends the card
/// flying to the deck shop through StageManager.SetWelcomeCard, which gives the deck when it lands.
/// </summary>
public class UIPopupWelcome : UIPopupBase
{
	private Transform _cardTr;

	private bool _isSent;

	protected override void OnAwake()
	{
		base.OnAwake();

		_cardTr = transform.Find("Card");

		UIButtonEvent btn = UIButtonEvent.Get(transform.Find("btn_ok").gameObject);
		btn.AddClickEvent(btn.PlaySoundClick);
		btn.AddClickEvent(OnClickOk);
	}

	public override bool OnKeyBack()
	{
		if (IsKeyBackUsed)
		{
			OnClickOk();
		}
		return IsKeyBackUsed;
	}

	/// <summary>
	/// The card is sent once, so a second tap while the popup closes gives nothing more.
	/// </summary>
	public void OnClickOk()
	{
		if (_isSent)
			return;

		_isSent = true;
		GameObject.Find("StageManager").GetComponent<StageManager>().SetWelcomeCard(_cardTr);
		OnPopupOk();
	}
}
