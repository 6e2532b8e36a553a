using System.Linq;
using Unibill;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The store ("store"): the purchase panel (BuyPanelScript) and the account panel
/// (SyranexCenterPanelScript) with the trial SDK's object. The example plays the store's inventory and
/// presses the panels' buttons and types into their fields as a player would; nothing is ever paid.
/// </summary>
public static class StoreScene
{
	public static SyranexTrial2 trial;
	public static GameObject buyPanelObject, accountObject;
	public static BuyPanelScript buyPanel;
	public static SyranexCenterPanelScript account;
	public static Text priceText, prebuyText, errorText;
	/// <summary>The store's items; BuyPanelScript drops the last character of a price string, so each ends in a space.</summary>
	public static PurchasableItem[] inventory =
	{
		new PurchasableItem { Id = "full_game", name = "Full game", description = "Unlimited version", localizedPriceString = "$4.99 " },
		new PurchasableItem { Id = "full_game_sale", name = "Full game (members)", description = "Unlimited version at half price", localizedPriceString = "$2.49 " },
	};

	public static void Build()
	{
		var sdk = Kit.Obj("SyranexTrial");
		var back = Kit.Text(sdk.transform, "BackButton", "Back").gameObject;
		back.SetActive(false);
		trial = sdk.Add<SyranexTrial2>(t => t.backButton = back);

		buyPanelObject = Kit.Obj("BuyPanel");
		var bp = buyPanelObject.transform;
		var buyButton = Kit.Image(bp, "BuyButton", "button").gameObject;
		priceText = Kit.Text(buyButton.transform, "Price", "...");
		prebuyText = Kit.Text(bp, "PrebuyText");
		buyPanel = buyPanelObject.Add<BuyPanelScript>(b =>
		{
			b.registerPanel = Kit.Text(bp, "RegisterHint", "Sign in for the member price").gameObject;
			b.buyButton = buyButton;
			b.restoreButton = Kit.Text(bp, "RestoreButton", "Restore purchases").gameObject;
			b.alreadyBoughtText = Kit.Text(bp, "AlreadyBought", "You own the full version").gameObject;
			b.loadingImage = Kit.Image(bp, "Loading", "spinner").gameObject;
			b.prebuyText = prebuyText.gameObject;
		});

		accountObject = Kit.Obj("AccountPanel");
		var ap = accountObject.transform;
		account = accountObject.Add<SyranexCenterPanelScript>(a =>
		{
			a.registerPanel = Kit.Text(ap, "Register", "Register with your e-mail").gameObject;
			a.activatePanel = Kit.Text(ap, "Activate", "Follow the link in the e-mail, then check activation").gameObject;
			a.needInternetPanel = Kit.Text(ap, "NeedInternet", "Internet needed").gameObject;
			a.waitPanel = Kit.Text(ap, "Wait", "Please wait...").gameObject;
			a.errorPanel = Kit.Text(ap, "Error", "Error").gameObject;
			a.signedPanel = Kit.Text(ap, "Signed", "Signed in").gameObject;
			a.resendEmailPanel = Kit.Text(ap, "Resend", "Send the e-mail again").gameObject;
			a.emailInput = Kit.Child<InputField>(a.registerPanel.transform, "Email");
			a.passwordInput = Kit.Child<InputField>(a.registerPanel.transform, "Password");
			a.memberCodeInput = Kit.Child<InputField>(a.registerPanel.transform, "MemberCode");
			a.errorText = errorText = Kit.Text(a.errorPanel.transform, "ErrorText");
		});
	}

	public static void Play(string[] args)
	{
		string account0 = PlayerPrefs.HasKey("FibT_acc") ? PlayerPrefs.GetString("FibT_acc") : null;
		Open();
		Press("Buy", buyPanel.Buy);
		Press("Restore", buyPanel.Restore);
		trial.premiumFunction = SyranexTrial2.PremiumFunction.HalfPrice;
		trial.freemiumType = SyranexTrial2.FreemiumType.TrialLevelPart;
		Reopen("half price, trial by level part");
		Press("Buy", buyPanel.Buy);

		Type("e-mail", account.emailInput, "player.example.com");
		Press("Register", account.SendRegisterInfo);
		Press("Try again", account.TryAgain);
		Type("e-mail", account.emailInput, "player@example.com");
		Press("Register", account.SendRegisterInfo, 0);
		Run("server answer", 0.5f);
		Press("Try again", account.TryAgain);
		Press("Check activation", account.CheckActivation, 0);
		Run("server answer", 0.5f);
		Type("member code", account.memberCodeInput, "ABCD-EFGH");
		Press("Join", () => account.SendSyranexCode(account.memberCodeInput.text));
		Type("member code", account.memberCodeInput, "ABCD-EFGH-IJKL");
		Press("Join", () => account.SendSyranexCode(account.memberCodeInput.text), 1f);
		Run("server answer", 2.5f);
		Press("Resend e-mail", account.ResendEmail);
		Press("Try again", account.TryAgain);

		foreach (var status in new[] { "unconfirmed", "OK" })
		{
			PlayerPrefs.SetString("FibT_acc", status);
			Kit.Say("FibT_acc = " + status);
			Press("Retry", Reload, 1f);
		}
		if (account0 == null) PlayerPrefs.DeleteKey("FibT_acc"); else PlayerPrefs.SetString("FibT_acc", account0);
	}

	/// <summary>A fresh store with the inventory (SetInventory drops all handlers, so it comes before the scene wakes), then the scene.</summary>
	public static void Open()
	{
		Unibiller.SetInventory(inventory);
		lastBuy = null;
		Host.LoadScene("store");
		Run("store open", 1f);
	}

	/// <summary>The account panel's retry reloads the scene; the store starts afresh with it, as on an app start.</summary>
	public static void Reload()
	{
		Unibiller.SetInventory(inventory);
		account.InternetRetry();
	}

	/// <summary>Closes and opens the purchase panel (its OnEnable redraws it and polls the price again).</summary>
	public static void Reopen(string step)
	{
		buyPanelObject.SetActive(false);
		buyPanelObject.SetActive(true);
		Run(step, 1f);
	}

	public static void Type(string field, InputField input, string text)
	{
		input.text = text;
		Kit.Say("type " + field + ": " + text);
	}

	/// <summary>A UI button's click: calls its handler, then runs frames.</summary>
	public static void Press(string button, System.Action click, float seconds = 0.1f)
	{
		click();
		Run("press " + button, seconds);
	}

	public static void Run(string step, float seconds)
	{
		Host.Run(seconds);
		Show(step);
	}

	static string lastBuy;
	/// <summary>The purchase panel (when it changed since the last line) and the account panel.</summary>
	public static void Show(string step)
	{
		string Shown(GameObject g) => g.activeInHierarchy ? "shown" : "hidden";
		var b = buyPanel;
		string buy = "buy button " + (b.buyButton.activeSelf ? "\"" + priceText.text + "\"" : "hidden") + ", restore " + Shown(b.restoreButton)
			+ ", text " + (b.prebuyText.activeSelf ? "\"" + prebuyText.text + "\"" : "hidden") + ", loading " + Shown(b.loadingImage)
			+ ", bought " + Shown(b.alreadyBoughtText) + ", back " + Shown(trial.backButton) + ", sign-in hint " + Shown(b.registerPanel)
			+ ", paid " + trial.CheckIsPaid() + ", member " + trial.CheckIsMember();
		string panels = string.Join(", ", new[] { account.registerPanel, account.activatePanel, account.needInternetPanel, account.waitPanel, account.errorPanel, account.signedPanel, account.resendEmailPanel }
			.Where(g => g.activeSelf).Select(g => g.name + (g == account.errorPanel ? " \"" + errorText.text + "\"" : "")));
		Kit.Say(step + ": " + (buy == lastBuy ? "purchase unchanged | " : "purchase: " + buy + " | ") + "account: " + panels + " (FibT_acc \"" + PlayerPrefs.GetString("FibT_acc") + "\")");
		lastBuy = buy;
	}
}
