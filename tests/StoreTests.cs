/*
 * Drives the store scene's purchase and account panels through simulated time and checks what each
 * one shows. Panel reduces the account panel to one string, and Unpaid checks that the purchase
 * panel still looks unbought. Before the scene opens or reloads, tests write the PlayerPrefs key
 * FibT_acc to set the stored account status. S.Run advances the clock so that server answers
 * arrive, and the printed lines collected by GameTest are read back.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using S = StoreScene;

/// <summary>The purchase panel and the account panel.</summary>
public class StoreTests : GameTest
{
	static BuyPanelScript B { get { return S.buyPanel; } }
	static SyranexCenterPanelScript A { get { return S.account; } }

	/// <summary>The one account panel shown, and the error text when it is the error panel.</summary>
	static string Panel()
	{
		// Exactly one of these seven sub-panels must be active, because Assert.Single fails on
		// none or on several.
		var shown = new[] { A.registerPanel, A.activatePanel, A.needInternetPanel, A.waitPanel, A.errorPanel, A.signedPanel, A.resendEmailPanel }.Where(g => g.activeSelf).ToList();
		Assert.Single(shown);
		// Only the error panel gets its message appended, as in "Error: Unknown error".
		return shown[0].name + (shown[0] == A.errorPanel ? ": " + S.errorText.text : "");
	}

	/// <summary>
	/// Checks the unbought state: buy and restore are visible, the price shows, and no loading
	/// image, already-bought text or trial back button appears.
	/// </summary>
	static void Unpaid(string price)
	{
		Assert.True(B.buyButton.activeSelf);
		Assert.Equal(price, S.priceText.text);
		Assert.True(B.restoreButton.activeSelf);
		Assert.False(B.loadingImage.activeSelf);
		Assert.False(B.alreadyBoughtText.activeSelf);
		Assert.False(S.trial.backButton.activeSelf);
	}

	[Fact]
	public void PurchasePanel_ShowsTheStorePrice_AndBuyAndRestoreStayUnpaid()
	{
		S.Open();
		Unpaid("$4.99");
		Assert.Equal("Please, purchase to unlock the unlimited version.", S.prebuyText.text);
		Assert.True(B.registerPanel.activeSelf);
		B.Buy();
		// This checks for an exact line with two leading spaces, while Output checks only for a
		// substring.
		Assert.Contains("  log: Purchase cancelled: full_game", lines);
		Unpaid("$4.99");
		B.Restore();
		Assert.Contains("log: Transactions restored.", Output);
		Unpaid("$4.99");
		S.Run("later", 1f);
		Assert.DoesNotContain("Purchase OK", Output);
	}

	[Fact]
	public void PurchasePanel_HalfPriceForNonMembers_SignedInHidesTheHint_AndAPaidPurchaseIsRefused()
	{
		PlayerPrefs.SetString("FibT_acc", "OK");
		S.Open();
		Assert.False(B.registerPanel.activeSelf);
		S.trial.premiumFunction = SyranexTrial2.PremiumFunction.HalfPrice;
		S.trial.freemiumType = SyranexTrial2.FreemiumType.TrialLevelPart;
		S.Reopen("half price");
		Unpaid("$4.99");
		Assert.Equal("Please, buy full version to continue.", S.prebuyText.text);
		B.Buy();
		Assert.Contains("  log: Purchase cancelled: full_game", lines);
		// Counts store scene loads before the purchase completes, so the assertion after it shows
		// that the refused purchase reloaded nothing.
		int loads = lines.Count(l => l == "scene loaded: store");
		Unibill.Unibiller.CompletePurchaseForTest("full_game", "{\"json\":\"{\\\"orderId\\\":\\\"GPA.1\\\"}\"}");
		S.Run("server answer", 1f);
		Assert.Contains("  log: Full game has now been purchased 1 times.", lines);
		// The purchase count stays at zero after the completed purchase and the server answer.
		Assert.Equal(0, Unibill.Unibiller.GetPurchaseCount(Unibill.Unibiller.GetPurchasableItemById("full_game")));
		Assert.Equal(loads, lines.Count(l => l == "scene loaded: store"));
		Unpaid("$4.99");
	}

	[Fact]
	public void AccountPanel_RegisterCheckJoinResend_AllRefusedByTheServer()
	{
		S.Open();
		Assert.Equal("Register", Panel());
		A.emailInput.text = "player@example.com";
		A.SendRegisterInfo();
		Assert.Equal("Wait", Panel());
		S.Run("answer", 0.5f);
		Assert.Equal("Error: Registration refused: the account server can't be reached.", Panel());
		A.TryAgain();
		Assert.Equal("Register", Panel());
		A.CheckActivation();
		S.Run("answer", 0.5f);
		Assert.Equal("Error: Unknown error", Panel());
		A.SendSyranexCode("ABCD-EFGH-IJKL");
		S.Run("wait", 2.5f);
		Assert.Equal("Wait", Panel());
		S.Run("answer", 1f);
		Assert.Equal("Error: Invalid Syranex Code, please try again", Panel());
		A.ResendEmail();
		Assert.Equal("Resend", Panel());
		A.TryAgain();
		Assert.Equal("Register", Panel());
	}

	[Fact]
	public void AccountPanel_RejectsBadEmailsAndCodesAtOnce_AndShowsTheStoredStatus()
	{
		S.Open();
		// One address has no @ and the other has no dot after the @.
		foreach (var mail in new[] { "player.example.com", "player@example" })
		{
			A.emailInput.text = mail;
			A.SendRegisterInfo();
			Assert.Equal("Error: Check please e-mail writting, it seems to be wrong.", Panel());
			// The error text is unchanged after time passes, which shows the check ran locally and
			// did not wait on the server.
			S.Run("later", 0.5f);
			Assert.Equal("Error: Check please e-mail writting, it seems to be wrong.", Panel());
			A.TryAgain();
		}
		// The code has 13 symbols and the check requires 14.
		A.SendSyranexCode("ABCD-EFGH-IJK");
		Assert.Equal("Error: Invalide code. Please enter 14 symbols, like XXXX-XXXX-XXXX.", Panel());

		PlayerPrefs.SetString("FibT_acc", "unconfirmed");
		// Reloading picks up the newly stored status.
		S.Press("Retry", S.Reload, 0.5f);
		Assert.Equal("Activate", Panel());
		PlayerPrefs.SetString("FibT_acc", "OK");
		S.Press("Retry", S.Reload, 0.5f);
		Assert.Equal("Signed", Panel());
	}
}
