// Stand-in for the in-app billing plugin (InAppPurchaseManager, Manager.Callback<T>): a store that
// answers unpaid. Only a test's own call (internal members) makes it pay or leaves an unconsumed
// purchase; purchases live in static state, like a store account outside the app.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using App.Data.Purchase;
using UnityEngine;

public static class Manager
{
	public delegate void Callback<T>(T response);
}

public class InAppPurchaseManager : MonoBehaviour
{
	internal static bool PayForTests;
	// Paid, not yet consumed (by product); receipts kept until removed (by transaction).
	internal static readonly List<Transaction> Unconsumed = new List<Transaction>();
	internal static readonly Dictionary<string, Transaction> Receipts = new Dictionary<string, Transaction>();
	private static int transactionCount;

	private Manager.Callback<ProductPurchaseResponse> purchaseCompleted;
	private Manager.Callback<Transaction> proceedNotConsumed;

	public bool IsBillingSupported { get { return true; } }

	// A paid purchase that the app has not consumed yet; delivered on the next product query.
	internal static Transaction LeaveUnconsumedForTests(string productId)
	{
		Transaction t = NewTransaction(productId);
		Unconsumed.Add(t);
		Receipts[t.TransactionId] = t;
		return t;
	}

	internal static void ResetForTests()
	{
		PayForTests = false;
		Unconsumed.Clear();
		Receipts.Clear();
	}

	public void RegisterInAppPurchaseCompletedCallback(Manager.Callback<ProductPurchaseResponse> callback) { purchaseCompleted = callback; }

	public void RegisterProceedNotConsumedPurchasesCallback(Manager.Callback<Transaction> callback) { proceedNotConsumed = callback; }

	// One product per id; the query also hands over purchases paid but not consumed.
	public void GetProductData(List<string> productIds, Manager.Callback<ProductListResponse> callback)
	{
		if (proceedNotConsumed != null)
		{
			foreach (Transaction t in Unconsumed.ToArray()) proceedNotConsumed(t);
		}
		var list = new List<ProductData>();
		foreach (string id in productIds) list.Add(new ProductData(id, string.Empty, string.Empty, id));
		if (callback != null) callback(ProductListResponse.CreateSuccessResponse(list));
	}

	public void Purchase(string productId)
	{
		ProductPurchaseResponse response;
		if (PayForTests)
		{
			response = ProductPurchaseResponse.CreateSuccessResponse(LeaveUnconsumedForTests(productId));
		}
		else
		{
			Debug.Log("billing: " + productId + " not paid");
			response = ProductPurchaseResponse.CreateCancelResponse("purchase canceled: not paid");
		}
		if (purchaseCompleted != null) purchaseCompleted(response);
	}

	public void ConsumeProduct(string productId) { Unconsumed.RemoveAll(t => t.ProductId == productId); }

	public void RemoveReceipt(string transactionId) { Receipts.Remove(transactionId); }

	// A paid purchase; the server stand-in accepts the receipt only with this signature.
	internal static Transaction NewTransaction(string productId)
	{
		string id = "TX" + (++transactionCount).ToString("D6");
		string receipt = "{\"productId\":\"" + productId + "\",\"orderId\":\"" + id + "\"}";
		string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(receipt)));
		return new Transaction(productId, id, receipt, signature, 1);
	}
}
