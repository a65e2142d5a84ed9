/*
 * Drives the confirm, void and reverse payment jobs and checks what they leave in FeePayment and
 * in the Fee and Credit ledgers. Payment 20 is a cash payment awaiting confirmation on case 2, and
 * payment 24 is a paid payment on case 3 that covered fees 23 and 24. Payment 25 is an awaiting
 * payment on case 4. Balance, Credit and Status read the database directly, after each job has
 * run.
 */
using Xunit;

namespace Welririx.CDR.Tests
{
	public class ConfirmVoidReverseTests : TestDatabase
	{
		private static decimal Balance(int fee) { return Db.GetDecimal(Db.Scalar("SELECT SUM(Amount) FROM FeeTransaction WHERE Ledger = 'Fee' AND ApplicationFeeKey = @p0", fee)); }
		/// <summary>
		/// Credit is kept per application rather than per fee, so it filters on ApplicationKey; a
		/// held credit sums to a negative amount.
		/// </summary>
		private static decimal Credit(int app) { return Db.GetDecimal(Db.Scalar("SELECT SUM(Amount) FROM FeeTransaction WHERE Ledger = 'Credit' AND ApplicationKey = @p0", app)); }
		private static object Status(int payment) { return Db.Scalar("SELECT Status FROM FeePayment WHERE PaymentKey = @p0", payment); }

		[Fact]
		public void ConfirmingAnAwaitingCashPaymentShowsTheReceiptAndLeavesTheList()
		{
			JobDriver job = JobDriver.Start("CaseFeeConfirmApplet", 2);
			// The grid shows payment keys in their own cells, which is what the >20< match relies
			// on.
			Assert.Contains(">20<", job.Html);
			job.Click("btnNext", "gFeeConfirmGrid$sel", "20");
			Assert.Contains("value=\"200.00\"", job.Html);
			// Confirming the full 200 marks the payment Paid and shows a receipt with the payer,
			// address, fee and amount.
			job.Click("btnConfirm", "uccFeePaymentSwap_ebConfirmAmt", "200");
			Assert.Contains("Payment Receipt", job.Html);
			Assert.Contains("Ann M. Lee", job.Html);
			Assert.Contains("12 Elm Street", job.Html);
			Assert.Contains("Permit Fee", job.Html);
			Assert.Contains("<td>200.00</td>", job.Html);
			Assert.Equal("Paid", Status(20));
			// Closing the receipt ends the job, and a fresh confirm job no longer lists the
			// payment.
			job.Click("btnClose");
			Assert.NotNull(job.Closed);
			Assert.DoesNotContain(">20<", JobDriver.Start("CaseFeeConfirmApplet", 2).Html);
		}

		[Fact]
		public void ARefusedAmountIsNotKeptAndEscrowPaymentsAreNotAwaitingConfirmation()
		{
			JobDriver job = JobDriver.Start("CaseFeeConfirmApplet", 2);
			job.Click("btnNext", "gFeeConfirmGrid$sel", "20");
			// 250 is more than the 200 paid and is refused with a message. After the -50 and 150
			// attempts, the payment is still Awaiting and has 150 recorded as confirmed.
			job.Click("btnConfirm", "uccFeePaymentSwap_ebConfirmAmt", "250");
			Assert.Contains("Invalid Confirmed Amount", job.Html);
			job.Click("btnConfirm", "uccFeePaymentSwap_ebConfirmAmt", "-50");
			job.Click("btnConfirm", "uccFeePaymentSwap_ebConfirmAmt", "150");
			Assert.Equal("Awaiting", Status(20));
			Assert.Equal(150m, Db.GetDecimal(Db.Scalar("SELECT AmountConfirmed FROM FeePayment WHERE PaymentKey = 20")));

			// An escrow payment made through the pay job is saved as Paid straight away, so the
			// confirm job never lists it.
			JobDriver pay = JobDriver.Start("CaseFeePayApplet", 3);
			pay.Post("gFeePayGrid", "select", "gFeePayGrid$sel", "20", "gContacts$sel", "4");
			pay.Post("gFeePayments", "addrow", "gFeePayGrid$sel", "20", "gContacts$sel", "4");
			pay.Click("btnSave", "ddbPaymentMethod", "Escrow", "ebPaymentAmt", "60", "uccFeePaymentSwap_gEscrowAccount$sel", "ESC-2001");
			pay.Click("btnPay", "gFeePayGrid$sel", "20", "gContacts$sel", "4");
			Assert.NotNull(pay.Closed);
			Assert.Equal("Paid", Db.Scalar("SELECT Status FROM FeePayment WHERE PaymentMethod = 'Escrow'"));
			Assert.DoesNotContain("Escrow", JobDriver.Start("CaseFeeConfirmApplet", 3).Html);
		}

		[Fact]
		public void PreviousGoesBackToTheGridAndLeavesOnlyItOnThePageStack()
		{
			// Runs the same path for the confirm and reverse jobs. Each entry gives the applet,
			// the case key, the grid selection field and the row key.
			foreach (string[] job in new[] { new[] { "CaseFeeConfirmApplet", "2", "gFeeConfirmGrid$sel", "20" }, new[] { "CaseFeeReverseApplet", "3", "gFeeReverseGrid$sel", "24" } })
			{
				JobDriver d = JobDriver.Start(job[0], int.Parse(job[1]));
				// Going to the detail page and back twice must leave the job on the grid page,
				// with only one entry on the PageNav stack.
				d.Click("btnNext", job[2], job[3]).Click("btnPrevious").Click("btnNext", job[2], job[3]).Click("btnPrevious");
				Assert.Contains("Grid.aspx", d.Url);
				Assert.Single((System.Collections.Stack)d.Applet.GetStateValue("PageNav"));
			}
		}

		[Fact]
		public void VoidingAnAwaitingPaymentGivesItsFeesAndCreditBack()
		{
			JobDriver job = JobDriver.Start("CaseFeeVoidApplet", 4);
			// Void with no selection is refused with a message. With payment 25 selected, the job
			// closes, the payment is Voided, fee 32 owes 100 again and case 4 has no credit left.
			job.Click("btnVoid");
			Assert.Contains("There is no selected payment", job.Html);
			job.Click("btnVoid", "gFeeVoidGrid$sel", "25");
			Assert.NotNull(job.Closed);
			Assert.Equal("Voided", Status(25));
			Assert.Equal(100m, Balance(32));
			Assert.Equal(0m, Credit(4));
		}

		[Fact]
		public void ReversingAPaidPaymentKeepsTheReasonAndTakesTheCreditBack()
		{
			JobDriver job = JobDriver.Start("CaseFeeReverseApplet", 3);
			job.Click("btnNext", "gFeeReverseGrid$sel", "24");
			// Reversal posts a reason, an authorisation and comments; the reason is stored on fee
			// 23's Reverse row in the Fee ledger.
			job.Click("btnReverse", "ebAdjReason", "Bounced check", "ebAuth", "AB12", "ebComments", "Returned by bank");
			Assert.NotNull(job.Closed);
			Assert.Equal("Reversed", Status(24));
			// The payment had paid 250 on fee 23 and 400 on fee 24, so both balances go back to
			// those amounts. Case 3's credit falls to zero, and a fresh reverse job no longer
			// lists payment 24.
			Assert.Equal(250m, Balance(23));
			Assert.Equal(400m, Balance(24));
			Assert.Equal(0m, Credit(3));
			Assert.Equal("Bounced check", Db.Scalar("SELECT AdjustmentReason FROM FeeTransaction WHERE TransactionType = 'Reverse' AND ApplicationFeeKey = 23 AND Ledger = 'Fee'"));
			Assert.DoesNotContain(">24<", JobDriver.Start("CaseFeeReverseApplet", 3).Html);
		}
	}
}
