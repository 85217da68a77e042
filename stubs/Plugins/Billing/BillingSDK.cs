// Stand-in for the billing SDK that takes the game's orders (store top-up and SMS pay). No
// payment can be made here: every order is answered unpaid, as the SDK answers an order the
// player did not pay. Only a test's own call to AnswerNextOrderPaid makes it answer paid.
using System;
using UnityEngine;

public static class BillingSDK
{
	static bool s_NextOrderPaid;

	/// <summary>For tests: the next order is answered as paid.</summary>
	public static void AnswerNextOrderPaid()
	{
		s_NextOrderPaid = true;
	}

	static bool Answer()
	{
		bool paid = s_NextOrderPaid;
		s_NextOrderPaid = false;
		return paid;
	}

	/// <summary>Answers with the product id when paid, an empty one when not.</summary>
	public static void Pay(string productId, Action<string> onResult)
	{
		bool paid = Answer();
		Debug.Log("BillingSDK order " + productId + ": " + (paid ? "paid" : "not paid"));
		onResult(paid ? productId : string.Empty);
	}

	/// <summary>Answers an SMS pay order of the given type: true when paid.</summary>
	public static void PaySMS(int payType, Action<bool> onResult)
	{
		bool paid = Answer();
		Debug.Log("BillingSDK SMS order " + payType + ": " + (paid ? "paid" : "not paid"));
		onResult(paid);
	}
}
