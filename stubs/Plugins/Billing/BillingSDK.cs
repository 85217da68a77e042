// Stand-in for the billing SDK that takes the game's orders (store top-up and SMS pay). No
// payment can be made here: every order is answered unpaid, as the SDK answers an order the
// player did not pay. Only a test's own call to AnswerNextOrderPaid makes it answer paid.
// The SDK answers once the player has replied to its message: here on a following frame, from a
// kept object of its own, never inside the order's call.
using System;
using System.Collections;
using UnityEngine;

public class BillingSDK : MonoBehaviour
{
	static bool s_NextOrderPaid;
	static BillingSDK s_Runner;

	/// <summary>For tests: the next order is answered as paid.</summary>
	public static void AnswerNextOrderPaid()
	{
		s_NextOrderPaid = true;
	}

	static void Answer(string order, Action<bool> onResult)
	{
		bool paid = s_NextOrderPaid;
		s_NextOrderPaid = false;
		if (s_Runner == null)
		{
			GameObject go = new GameObject("BillingSDK");
			DontDestroyOnLoad(go);
			s_Runner = go.AddComponent<BillingSDK>();
		}
		s_Runner.StartCoroutine(AnswerLater(order, paid, onResult));
	}

	static IEnumerator AnswerLater(string order, bool paid, Action<bool> onResult)
	{
		yield return null;
		Debug.Log("BillingSDK " + order + ": " + (paid ? "paid" : "not paid"));
		onResult(paid);
	}

	/// <summary>Answers with the product id when paid, an empty one when not.</summary>
	public static void Pay(string productId, Action<string> onResult)
	{
		Answer("order " + productId, paid => onResult(paid ? productId : string.Empty));
	}

	/// <summary>Answers an SMS pay order of the given type: true when paid.</summary>
	public static void PaySMS(int payType, Action<bool> onResult)
	{
		Answer("SMS order " + payType, onResult);
	}
}
