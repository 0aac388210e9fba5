/*
 * Talks to the server over HTTP and turns the replies into MainData state and events. Each public
 * action starts a coroutine that builds a form request, attaches a response handler and an error
 * handler, and posts it. The handler copies fields from the parsed reply and raises a success or
 * failure event. Init writes a bundled promo image to persistent storage and then waits for the
 * currency history download. Sharing the invite code uses an Android send intent.
 */
using UnityEngine;
using Evledex.MVC;
using System.Collections;
using UnityEngine.Networking;

public class MainModel : ModelBase<MainData>
{
	[SerializeField] string serverVerificationURL;
	[SerializeField] string serverRegisterURL;
	[SerializeField] string serverLoginURL;
	[SerializeField] string serverActivityURL;
	[SerializeField] string currencyHistoryURL;
	[SerializeField] string serverWalletURL;
	[SerializeField] string promoMessage;
	[SerializeField] string currencyID;

	public IViewField<string> PromoCode {
		get {
			return data.promoCode;
		}
	}

	public IViewField<string> PaymentInfo {
		get {
			return data.paymentInfo;
		}
	}

	public IViewField<float> CurrencyEarned {
		get {
			return data.currencyEarned;
		}
	}

	public IViewField<float> CurrencyModifier {
		get {
			return data.currencyModifier;
		}
	}

	public IViewField<int> UsersInvited {
		get {
			return data.usersInvited;
		}
	}

	public IViewField<int> PaymentInfoSent {
		get {
			return data.paymentInfoSent;
		}
	}

	public IViewEvent OnVerificationFailed {
		get {
			return data.onVerificationFailed;
		}
	}

	public IViewEvent OnVerificationSuccess {
		get {
			return data.onVerificationSuccess;
		}
	}

	public IViewEvent OnRegisterFailed {
		get {
			return data.onRegisterFailed;
		}
	}

	public IViewEvent OnRegisterSuccess {
		get {
			return data.onRegisterSuccess;
		}
	}

	public IViewEvent OnLoginFailed {
		get {
			return data.onLoginFailed;
		}
	}

	public IViewEvent OnLoginSuccess {
		get {
			return data.onLoginSuccess;
		}
	}

	public IViewEvent OnUpdateActivityFailed {
		get {
			return data.onUpdateActivityFailed;
		}
	}

	public IViewEvent OnUpdateActivitySuccess {
		get {
			return data.onUpdateActivitySuccess;
		}
	}

	protected override IEnumerator Init()
	{
		data.paymentInfo.Init();
		// Writes the JPG-encoded Resources texture "promo" under persistentDataPath on every Init,
		// overwriting any earlier file.
		System.IO.File.WriteAllBytes(System.IO.Path.Combine(Application.persistentDataPath, "promo.jpg"), Resources.Load<Texture2D>("promo").EncodeToJPG());
		data.promoImagePath.SetValue(System.IO.Path.Combine(Application.persistentDataPath, "promo.jpg"));
		// This Init coroutine does not finish until the history GET ends. Get retries network
		// errors with no limit, so an offline start keeps it waiting.
		yield return UserGetHistory();
	}

	public void SetInvitationPromoCode(string val) {
		data.invitationPromoCode.SetValue(val);
	}

	public void SetPaymentInfo(string val) {
		Debug.Log("set payment info");
		// Editing the wallet resets the sent flag to 0. It stays 0 until SendPaymentInfo succeeds
		// or the next login sets it to 1.
		data.paymentInfoSent.SetValue(0);
		data.paymentInfo.SetValue(val);
	}

	#region REST API to server
	/// <summary>
	/// Generic form request whose response body is parsed as T by JsonUtility. The base constructor
	/// adds values from Telvatia and the product name before any derived constructor runs, so every
	/// request carries them ahead of its own fields.
	/// </summary>
	class ClientRequest<T>
	{
		public readonly WWWForm form;
		ModelEvent<T> onResponseSuccess = new ModelEvent<T>();
		ModelEvent onResponseError = new ModelEvent();
		public ClientRequest()
		{
			form = new WWWForm();
			form.AddField("x", new Telvatia().GetDeviceID());
			form.AddField("y", new Telvatia().GetDeviceModel());
			form.AddField("an", Application.productName);
		}
		public IViewEvent<T> OnResponseSuccess {
			get {
				return onResponseSuccess;
			}
		}
		public IViewEvent OnResponseError {
			get {
				return onResponseError;
			}
		}
		public IEnumerator Post(string address) {
			var www = UnityWebRequest.Post(address, form);
			yield return www.Send();
			const int RESEND_FREQUENCY = 5;
			// Only network errors are retried: every five seconds, with a new request object and
			// no attempt limit. An HTTP error status falls through and raises the error event
			// once.
			while(www.isNetworkError) {
				Debug.Log(string.Format("network error: {0}, http error: {1}, error: {2}", www.isNetworkError, www.isHttpError, www.downloadHandler.text));
				yield return new WaitForSeconds(RESEND_FREQUENCY);
				www = UnityWebRequest.Post(address, form);
				yield return www.Send();
			}
			if(www.isHttpError) {
				Debug.Log(string.Format("network error: {0}, http error: {1}, error: {2}", www.isNetworkError, www.isHttpError, www.downloadHandler.text));
				onResponseError.Call();
			} else {
				// Any reply not flagged as an HTTP error is parsed. Keys missing from the JSON
				// keep their field defaults, so an empty object yields result false and takes the
				// failure branch.
				var response = JsonUtility.FromJson<T>(www.downloadHandler.text);
				onResponseSuccess.Call(response);
			}
		}

		/// <summary>
		/// Same retry and parsing rules as Post, but a plain GET, so the common form fields are not
		/// sent.
		/// </summary>
		public IEnumerator Get(string address) {
			var www = UnityWebRequest.Get(address);
			yield return www.Send();
			const int RESEND_FREQUENCY = 5;
			while(www.isNetworkError) {
				Debug.Log(string.Format("network error: {0}, http error: {1}, error: {2}", www.isNetworkError, www.isHttpError, www.downloadHandler.text));
				yield return new WaitForSeconds(RESEND_FREQUENCY);
				www = UnityWebRequest.Get(address);
				yield return www.Send();
			}
			if(www.isHttpError) {
				Debug.Log(string.Format("network error: {0}, http error: {1}, error: {2}", www.isNetworkError, www.isHttpError, www.downloadHandler.text));
				onResponseError.Call();
			} else {
				var response = JsonUtility.FromJson<T>(www.downloadHandler.text);
				onResponseSuccess.Call(response);
			}
		}
	}

	#region CLASSES

	[System.Serializable]class ServerData
	{
		public bool result;
	}

	[System.Serializable]class ServerLoginData : ServerData
	{
		/// <summary>
		/// Names must match the server's JSON keys exactly, because JsonUtility maps fields by
		/// name.
		/// </summary>
		public int refs_сount;
		public float modifier;
		public float balanse;
		public string promo_code = string.Empty;
		public string promoImage = string.Empty;
		public string wallet = string.Empty;
	}
	[System.Serializable]class ServerActivityData : ServerData
	{
		public int refs_сount;
		public float modifier;
		public float balanse;
	}

	#endregion

	#region CONCRETE_CLASSES

	class ClientSimpleRequest : ClientRequest<ServerData>
	{
		
	}
	class ClientRegisterRequest : ClientRequest<ServerData>
	{
		/// <summary>
		/// The promo code is added only when it is non-empty, so RegisterSimple and an empty
		/// invitation code send the same request. currencyID is always sent.
		/// </summary>
		public ClientRegisterRequest(string currencyID, string promo = "") {
			if(!string.IsNullOrEmpty(promo)) {
				form.AddField("pc", promo);
			}
			form.AddField("cur", currencyID);
		}
	}
	class ClientLoginRequest : ClientRequest<ServerLoginData>
	{
		
	}
	class ClientActivityRequest : ClientRequest<ServerActivityData>
	{
		
	}
	class ClientPaymentInfoRequest : ClientRequest<ServerData>
	{
		public ClientPaymentInfoRequest(string info) {
			form.AddField("w", info);
		}
	}
	class ClientHistoryRequest : ClientRequest<CurrencyHistory>
	{
		
	}

	#endregion

	void OnRegisterResponse(ServerData response) {
		if(response.result) {
			data.onRegisterSuccess.Call();
		} else {
			data.onRegisterFailed.Call();
		}
	}
	void OnRegisterError() {
		data.onRegisterFailed.Call();
	}

	IEnumerator RegisterRequest(string code = "") {
		var request = new ClientRegisterRequest(currencyID, code);
		request.OnResponseSuccess.AddListener(OnRegisterResponse);
		request.OnResponseError.AddListener(OnRegisterError);
		yield return request.Post(serverRegisterURL);
	}

	public void RegisterWithPromoCode() {
		StartCoroutine(RegisterRequest(data.invitationPromoCode.Value));
	}
	public void RegisterSimple() {
		StartCoroutine(RegisterRequest(string.Empty));
	}


	void OnVerificationResponse(ServerData response) {
		if(response.result) {
			data.onVerificationSuccess.Call();
		} else {
			data.onVerificationFailed.Call();
		}
	}
	void OnVerificationError() {
		data.onVerificationFailed.Call();
	}

	IEnumerator UserVerify() {
		var request = new ClientSimpleRequest();
		request.OnResponseSuccess.AddListener(OnVerificationResponse);
		request.OnResponseError.AddListener(OnVerificationError);
		yield return request.Post(serverVerificationURL);
	}

	public void VerifyUser() {
		StartCoroutine(UserVerify());
	}

	/// <summary>
	/// A successful reply fills every profile field and marks the stored wallet as sent. Both
	/// result false and an HTTP error raise onLoginFailed, which the controller retries.
	/// </summary>
	void OnLoginResponse(ServerLoginData response) {
		if(response.result) {
			data.promoCode.SetValue(response.promo_code);
			data.usersInvited.SetValue(response.refs_сount);
			data.currencyEarned.SetValue(response.balanse);
			data.currencyModifier.SetValue(response.modifier);
			data.paymentInfo.SetValue(response.wallet);
			data.paymentInfoSent.SetValue(1);
			data.onLoginSuccess.Call();
		} else {
			data.onLoginFailed.Call();
		}
	}
	void OnLoginError() {
		data.onLoginFailed.Call();
	}
	IEnumerator UserLogin() {
		var request = new ClientLoginRequest();
		request.OnResponseSuccess.AddListener(OnLoginResponse);
		request.OnResponseError.AddListener(OnLoginError);
		yield return request.Post(serverLoginURL);
	}

	public void Login() {
		StartCoroutine(UserLogin());
	}

	/// <summary>
	/// Activity replies refresh only the invite count, balance and modifier. The promo code and
	/// wallet keep the values set at login.
	/// </summary>
	void OnActivityResponse(ServerActivityData response) {
		if(response.result) {
			data.usersInvited.SetValue(response.refs_сount);
			data.currencyEarned.SetValue(response.balanse);
			data.currencyModifier.SetValue(response.modifier);
			data.onUpdateActivitySuccess.Call();
		} else {
			data.onUpdateActivityFailed.Call();
		}
	}
	void OnActivityError() {
		data.onUpdateActivityFailed.Call();
	}
	IEnumerator UserUpdateActivity() {
		var request = new ClientActivityRequest();
		request.OnResponseSuccess.AddListener(OnActivityResponse);
		request.OnResponseError.AddListener(OnActivityError);
		yield return request.Post(serverActivityURL);
	}	

	public void UpdateActivity() {
		StartCoroutine(UserUpdateActivity());
	}

	public void SendPromo() {
		// Joins the localized text for the promoMessage key, the user's promo code, a newline and
		// a store page address built from Application.identifier. Before login, the promo code
		// part is empty.
		string message = Localization.Static.LocalizationManager.GetText(promoMessage) + " " + data.promoCode.Value + '\n' + "https://play.google.com/store/apps/details?id=" + Application.identifier;
		ShareMessage(message);
	}

	void ShareMessage(string message, string imagePath = "")
     	{
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		if(System.IO.File.Exists(imagePath)) {
			AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://"+imagePath);
			intentObject.Call<AndroidJavaObject>("setType", "image/*");
			intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
		} else {
			intentObject.Call<AndroidJavaObject>("setType", "text/plain");
		}
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", intentObject);
     	}

	void OnHistoryResponse(CurrencyHistory response) {
		// Replaces the whole history object. No error handler is attached, so an HTTP error leaves
		// the previous list in place.
		data.currencyHistory = response;
	}

	IEnumerator UserGetHistory() {
		var request = new ClientHistoryRequest();
		request.OnResponseSuccess.AddListener(OnHistoryResponse);
		yield return request.Get(currencyHistoryURL);
	}

	public System.Collections.Generic.List<CurrencyHistory.DayData> GetHistoryData() {
		// Returns the live list held in MainData, not a copy. The null check covers a history
		// object replaced by null.
		if(data.currencyHistory == null) {
			return null;
		}
		return data.currencyHistory.Data;
	}

	void OnPaymentInfoResponse(ServerData response) {
		if(response.result) {
			// Only a successful send sets the flag to 1. A failure leaves the 0 written by
			// SetPaymentInfo.
			data.paymentInfoSent.SetValue(1);
			data.onSendPaymentInfoSuccess.Call();
		} else {
			data.onSendPaymentInfoFailed.Call();
		}
	}

	void OnPaymentInfoError() {
		data.onSendPaymentInfoFailed.Call();
	}

	IEnumerator UserSendPaymentInfo(string info) {
		var request = new ClientPaymentInfoRequest(info);
		request.OnResponseSuccess.AddListener(OnPaymentInfoResponse);
		request.OnResponseError.AddListener(OnPaymentInfoError);
		yield return request.Post(serverWalletURL);
	}

	public void SendPaymentInfo() {
		// Sends the wallet value as it is at call time, so later edits need another send.
		StartCoroutine(UserSendPaymentInfo(data.paymentInfo.Value));
	}

	#endregion
}
