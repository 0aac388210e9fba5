/*
 * Holds the state of the main model: observable fields the views bind to, events raised after each
 * server call, and the currency history filled from a server reply.
 */
using Evledex.MVC;

[System.Serializable]
public class CurrencyHistory {
	/// <summary>
	/// JsonUtility maps the reply's keys to these field names, so renaming them breaks parsing.
	/// </summary>
	[System.Serializable]public class DayData
	{
		public float time;
		public float close;
	}
	/// <summary>
	/// The name Data must match the JSON array key. The list starts empty, so callers get an empty
	/// list before any history arrives.
	/// </summary>
	public System.Collections.Generic.List<DayData> Data = new System.Collections.Generic.List<DayData>();
}

public class MainData
{
	public ModelStringField invitationPromoCode = new ModelStringField(string.Empty);
	public ModelStringField promoImagePath = new ModelStringField(string.Empty);
	public ModelStringField paymentInfo = new ModelStringField(string.Empty);
	/// <summary>
	/// Used as a flag: 0 after the wallet text is edited, 1 after login or a successful send.
	/// </summary>
	public ModelIntField paymentInfoSent = new ModelIntField(string.Empty);

	public ModelStringField promoCode = new ModelStringField(string.Empty);
	public ModelIntField usersInvited = new ModelIntField(string.Empty);
	public ModelFloatField currencyModifier = new ModelFloatField(string.Empty);
	public ModelFloatField currencyEarned = new ModelFloatField(string.Empty);

	public ModelEvent onRegisterFailed = new ModelEvent();
	public ModelEvent onRegisterSuccess = new ModelEvent();
	public ModelEvent onVerificationFailed = new ModelEvent();
	public ModelEvent onVerificationSuccess = new ModelEvent();
	public ModelEvent onLoginFailed = new ModelEvent();
	public ModelEvent onLoginSuccess = new ModelEvent();
	public ModelEvent onUpdateActivityFailed = new ModelEvent();
	public ModelEvent onUpdateActivitySuccess = new ModelEvent();

	public CurrencyHistory currencyHistory = new CurrencyHistory();
	public ModelEvent onSendPaymentInfoFailed = new ModelEvent();
	public ModelEvent onSendPaymentInfoSuccess = new ModelEvent();
	
}
