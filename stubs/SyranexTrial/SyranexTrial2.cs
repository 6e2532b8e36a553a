// Stand-in for the Syranex trial and account SDK: a licence and sign-in server client that always refuses, written from the game's callers.
// Nothing can make it paid or a member: there is no setter, key or hook for that.
using System.Collections;
using UnityEngine;

public class SyranexTrial2 : MonoBehaviour
{
	public enum PremiumFunction { Unlock, HalfPrice }
	public enum FreemiumType { TrialTotalMinutes, TrialLevelPart }

	public static SyranexTrial2 instance;

	public PremiumFunction premiumFunction;
	public FreemiumType freemiumType;
	public GameObject backButton;

	/// <summary>Empty until a server call is refused.</summary>
	public string lastError { get; private set; } = string.Empty;
	/// <summary>The stored account status ("FibT_acc"); no server call changes it.</summary>
	public string accStatus { get; private set; } = string.Empty;

	void Awake()
	{
		instance = this;
		accStatus = PlayerPrefs.GetString("FibT_acc");
	}

	public bool CheckIsPaid() => false;
	public bool CheckIsMember() => false;
	public bool IsTrialEnd() => true;

	/// <summary>Would count trial use; the trial is over already, so there is nothing to count.</summary>
	public void TriLast(bool levelEnd, bool levelStart) { }

	IEnumerator Refuse(string message)
	{
		yield return null;
		lastError = message;
	}

	public IEnumerator _SendRegisterInfo(string email, string memberCode) => Refuse("Registration refused: the account server can't be reached.");
	public IEnumerator CheckAccountActivation() => Refuse("Activation check refused: the account server can't be reached.");
	public IEnumerator _Join(string code) => Refuse("Member code refused: the account server can't be reached.");
	public IEnumerator SendAndroidInApp(string purchase) => Refuse("Purchase refused: the licence server can't be reached.");
	public IEnumerator SendIOSInApp(string purchase) => Refuse("Purchase refused: the licence server can't be reached.");
}
