// Stand-in for the StoreKitInterfacer in-app purchase plug-in (the billing bridge): a billing stand-in
// that always answers unpaid. Answers come back through the callbacks the game registers, on this
// object's first Update of a later frame (the game sets up its "in progress" popup right after MakePurchase
// returns, and a store answers after it has been shown):
// GetProducts -> product info for every id asked; MakePurchase -> a FAILED transaction;
// PurchaseRestoration -> an empty transaction list (nothing restored).
// Only a test may call MarkNextPurchasePaid, which makes the next purchase come back PURCHASED.
using System.Collections.Generic;
using UnityEngine;

public class StoreKitInterfacer : MonoBehaviour
{
	public class IAPProduct
	{
		public string pID;
		public string cost;
	}

	public class Transaction
	{
		public enum STATE { PURCHASING, PURCHASED, FAILED, RESTORED, ALREADY_OWNED }

		public string productId;
		public int quantity;
		public STATE state;
	}

	public delegate void ProductInfoCallback(IAPProduct[] products);
	public delegate void InvalidIDCallback(string[] ids);
	public delegate void TransactionsUpdateCallback(List<Transaction> transactions);

	// The price shown for every product: the stand-in has no price list.
	private const string PRODUCT_COST = "$0.99";

	private static StoreKitInterfacer m_instance;

	private List<ProductInfoCallback> m_productInfoCallbacks = new List<ProductInfoCallback>();
	private List<InvalidIDCallback> m_invalidIDCallbacks = new List<InvalidIDCallback>();
	private List<TransactionsUpdateCallback> m_transactionsCallbacks = new List<TransactionsUpdateCallback>();

	// Answers waiting for a later frame.
	private List<System.Action> m_pending = new List<System.Action>();
	private int m_askedFrame = -1;
	private bool m_nextPurchasePaid;

	public static StoreKitInterfacer instance
	{
		get { return m_instance; }
	}

	public static void Spawn()
	{
		if (m_instance)
			return;
		GameObject go = new GameObject("StoreKitInterfacer");
		m_instance = go.AddComponent<StoreKitInterfacer>();
		DontDestroyOnLoad(go);
	}

	void Awake()
	{
		m_instance = this;
	}

	void OnDestroy()
	{
		if (m_instance == this)
			m_instance = null;
	}

	void Update()
	{
		if (m_pending.Count == 0 || Time.frameCount == m_askedFrame)
			return;
		List<System.Action> answers = new List<System.Action>(m_pending);
		m_pending.Clear();
		foreach (System.Action answer in answers)
			answer();
	}

	public static bool CanMakePayments()
	{
		return true;
	}

	// The plug-in's native side needs no hooking up here.
	public void EnsureHookedUp()
	{
	}

	public void AddReceivedProductInfoCallback(ProductInfoCallback callback) { m_productInfoCallbacks.Add(callback); }
	public void RemoveReceivedProductInfoCallback(ProductInfoCallback callback) { m_productInfoCallbacks.Remove(callback); }
	public void AddInvalidIDCallback(InvalidIDCallback callback) { m_invalidIDCallbacks.Add(callback); }
	public void RemoveInvalidIDCallback(InvalidIDCallback callback) { m_invalidIDCallbacks.Remove(callback); }
	public void AddTransactionsUpdateCallback(TransactionsUpdateCallback callback) { m_transactionsCallbacks.Add(callback); }
	public void RemoveTransactionsUpdateCallback(TransactionsUpdateCallback callback) { m_transactionsCallbacks.Remove(callback); }

	public void GetProducts(string[] productIds)
	{
		List<IAPProduct> products = new List<IAPProduct>();
		foreach (string id in productIds)
		{
			IAPProduct p = new IAPProduct();
			p.pID = id;
			p.cost = PRODUCT_COST;
			products.Add(p);
		}
		IAPProduct[] answer = products.ToArray();
		m_askedFrame = Time.frameCount;
		m_pending.Add(delegate
		{
			foreach (ProductInfoCallback cb in m_productInfoCallbacks.ToArray())
				cb(answer);
		});
	}

	public void MakePurchase(string productId, int quantity, bool consumable)
	{
		Transaction t = new Transaction();
		t.productId = productId;
		t.quantity = quantity;
		t.state = m_nextPurchasePaid ? Transaction.STATE.PURCHASED : Transaction.STATE.FAILED;
		m_nextPurchasePaid = false;
		SendTransactions(new List<Transaction> { t });
	}

	public void PurchaseRestoration()
	{
		SendTransactions(new List<Transaction>());
	}

	/// <summary>
	/// Test hook, called by no game code: the next MakePurchase comes back PURCHASED instead of FAILED.
	/// </summary>
	public void MarkNextPurchasePaid()
	{
		m_nextPurchasePaid = true;
	}

	private void SendTransactions(List<Transaction> transactions)
	{
		m_askedFrame = Time.frameCount;
		m_pending.Add(delegate
		{
			foreach (TransactionsUpdateCallback cb in m_transactionsCallbacks.ToArray())
				cb(new List<Transaction>(transactions));
		});
	}
}
