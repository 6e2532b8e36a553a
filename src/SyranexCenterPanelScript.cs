/*
 * Switches an account panel between the register, activate, need-internet, wait, signed, error and
 * resend views. ChangeType hides all views and then shows one. On Awake the starting view comes
 * from the PlayerPrefs key "FibT_acc": "OK" gives signed, "unconfirmed" gives activate, and
 * anything else gives register. Button handlers validate input locally, then start coroutines that
 * show the wait view, run the matching SyranexTrial2 request, and choose the next view from
 * lastError, accStatus or membership. Messages go to errorText before the error view is shown.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;

public  class SyranexCenterPanelScript : MonoBehaviour
{
		public enum ShowType { register, activate, needInternet, wait, signed, error, resend };

		ShowType showType = ShowType.register;

		public GameObject registerPanel;
		public GameObject activatePanel;
		public GameObject needInternetPanel;
		public GameObject waitPanel;
		public GameObject errorPanel;
		public GameObject signedPanel;
		public GameObject resendEmailPanel;

		public InputField emailInput;
		public InputField passwordInput;
		public InputField memberCodeInput;

		public Text errorText;

		void CheckAccStatus ()
		{
				Init ();

				HideAll ();
				string accStatus;
				accStatus = PlayerPrefs.GetString ("FibT_acc");
				if (accStatus == "OK") {
						ChangeType (ShowType.signed);
				} else if (accStatus == "unconfirmed") {
						ChangeType (ShowType.activate);
				} else {
						ChangeType (ShowType.register);
				}
		}

		void OnEnable ()
		{


		}

		void HideAll ()
		{
				registerPanel.SetActive (false);
				activatePanel.SetActive (false);
				needInternetPanel.SetActive (false);
				waitPanel.SetActive (false);
				signedPanel.SetActive (false);
				errorPanel.SetActive (false);
				resendEmailPanel.SetActive (false);
		}

		/// <summary>
		/// Each handled value hides all views before showing its own, so only one view is active; a
		/// value with no case leaves the views unchanged.
		/// </summary>
		public void ChangeType (ShowType newShowType)
		{
				if (newShowType == ShowType.needInternet) {
						HideAll ();
						needInternetPanel.SetActive (true);
				}

				if (newShowType == ShowType.activate) {
						HideAll ();
						activatePanel.SetActive (true);
				}

				if (newShowType == ShowType.wait) {
						HideAll ();
						waitPanel.SetActive (true);
				}

				if (newShowType == ShowType.error) {
						HideAll ();
						errorPanel.SetActive (true);
						return;
				}

				if (newShowType == ShowType.register) {
						HideAll ();
						registerPanel.SetActive (true);
				}

				if (newShowType == ShowType.signed) {
						HideAll ();
						signedPanel.SetActive (true);
				}

				if (newShowType == ShowType.resend) {
						HideAll ();
						resendEmailPanel.SetActive (true);
				}
		}

		SyranexTrial2 ft;

		bool initialized = false;

		/// <summary>
		/// Looks up the SyranexTrial2 once; CheckAccStatus calls this too, so it works whichever of
		/// the two runs first.
		/// </summary>
		void Init ()
		{
				if (initialized)
						return;

				ft = FindObjectOfType<SyranexTrial2> ();

				initialized = true;
		}

		void Awake ()
		{
				Init ();

				CheckAccStatus ();
		}

		void Start ()
		{
		}

		public void SendRegisterInfo ()
		{
				bool valid = true;

				string[] split = emailInput.text.Split ('@');
				if (split.Length != 2) {
						valid = false;
				} else {
						string[] splitDomain = split [1].Split ('.');
						if (splitDomain.Length < 2) {
								valid = false;
						}
				}

				if (!valid) {
						errorText.text = Localization.Instance.GetString ("SyranexTrial", "Check please e-mail writting, it seems to be wrong.");
						ChangeType (ShowType.error);
						return;
				}

				StartCoroutine (_SendRegisterInfo (emailInput.text, string.Empty));
		}

		/// <summary>
		/// Yields one frame so the wait view is drawn before the request. An empty lastError with
		/// an accStatus other than "unconfirmed" or "OK" still ends in the error view, showing that
		/// empty lastError.
		/// </summary>
		IEnumerator _SendRegisterInfo (string email, string memberCode)
		{
				ChangeType (ShowType.wait);
				yield return new WaitForEndOfFrame ();
				yield return StartCoroutine (ft._SendRegisterInfo (email, memberCode));

				if (ft.lastError != string.Empty) {
						errorText.text = ft.lastError;
						ChangeType (ShowType.error);
				} else {
						if (ft.accStatus == "unconfirmed") {
								ChangeType (ShowType.activate);
						} else if (ft.accStatus == "OK") {
								ChangeType (ShowType.signed);
						} else {
								errorText.text = ft.lastError;
								ChangeType (ShowType.error);
						}
				}
		}

		public void CheckActivation ()
		{
				StartCoroutine (_CheckActivation ());
		}

		IEnumerator _CheckActivation ()
		{
				ChangeType (ShowType.wait);
				yield return new WaitForEndOfFrame ();
				yield return StartCoroutine (ft.CheckAccountActivation ());

				if (ft.lastError != string.Empty) {
						errorText.text = "ERROR: " + ft.lastError;
						ChangeType (ShowType.error);
				}

				if (ft.accStatus == "OK") {
						ChangeType (ShowType.signed);
				} else if (ft.accStatus == "unconfirmed") {
						errorText.text = Localization.Instance.GetString ("SyranexTrial", "Sorry, account is unconfirmed yet. Please, follow the link, we sent you on e-mail");
						ChangeType (ShowType.error);
				} else {
						errorText.text = Localization.Instance.GetString ("SyranexTrial", "Unknown error");
						ChangeType (ShowType.error);
				}
		}

		/// <summary>
		/// Re-reads the stored account status and shows the matching view again.
		/// </summary>
		public void TryAgain ()
		{
				CheckAccStatus ();
		}

		/// <summary>
		/// Reloads the active scene so every panel starts over.
		/// </summary>
		public void InternetRetry ()
		{
                UnityEngine.SceneManagement.SceneManager.LoadScene (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		}
    
		void Update ()
		{
            
		}

		/// <summary>
		/// Only the length is checked: exactly 14 characters, matching the XXXX-XXXX-XXXX pattern
		/// in the message.
		/// </summary>
		public void SendSyranexCode (string code)
		{
				if (code.Length != 14) {
						errorText.text = Localization.Instance.GetString ("SyranexTrial", "Invalide code. Please enter 14 symbols, like XXXX-XXXX-XXXX.");
						ChangeType (ShowType.error);
						return;
				}

				StartCoroutine (_SendSyranexCode (code));
		}

		/// <summary>
		/// Shows the wait view for 3 seconds before joining; success is judged only by
		/// CheckIsMember afterwards.
		/// </summary>
		public IEnumerator _SendSyranexCode (string code)
		{
				ChangeType (ShowType.wait);
				yield return new WaitForSeconds (3);

				yield return StartCoroutine (ft._Join (code));
				if (!ft.CheckIsMember ()) {
						errorText.text = Localization.Instance.GetString ("SyranexTrial", "Invalid Syranex Code, please try again");
						ChangeType (ShowType.error);
				} else {
						ChangeType (ShowType.signed);
				}

		}

		public void ResendEmail ()
		{
				ChangeType (ShowType.resend);
		}
}
