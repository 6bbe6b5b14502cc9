// Stand-in for Unibill (Unibiller, PurchasableItem, UnibillState, UnibillError): a store that takes
// no payment. Its items come from the inventory resource "unibillInventory", e.g.
// {"items": [{"id": "diamonds_1", "type": "Consumable", "price": 0.99, "currency": "USD"}]}
// (type: Consumable, NonConsumable or Subscription). Every purchase fails as unpaid; only a test's
// own call to SimulatePurchaseForTest completes one. Results come in the next frame, as a store's do.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Internal;

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public enum UnibillError { INVENTORY_MISSING }

public class PurchasableItem
{
    internal string _type;

    public string Id { get; internal set; }
    public decimal priceInLocalCurrency { get; internal set; }
    public string isoCurrencySymbol { get; internal set; }
    public string localizedPriceString { get { return priceInLocalCurrency.ToString("0.00", CultureInfo.InvariantCulture) + " " + isoCurrencySymbol; } }
}

public static class Unibiller
{
    static PurchasableItem[] _items = new PurchasableItem[0];
    static readonly Dictionary<string, int> _purchaseCounts = new Dictionary<string, int>();

    public static event Action<UnibillState> onBillerReady;
    public static event Action<PurchasableItem> onPurchaseComplete;
    public static event Action<PurchasableItem> onPurchaseCancelled;
    public static event Action<PurchasableItem> onPurchaseFailed;
    public static event Action<PurchasableItem> onPurchaseRefunded;
    public static event Action<bool> onTransactionsRestored;

    public static UnibillError[] Errors { get; private set; } = new UnibillError[0];
    public static PurchasableItem[] AllPurchasableItems { get { return _items; } }
    public static PurchasableItem[] AllConsumablePurchasableItems { get { return _items.Where(i => i._type == "Consumable").ToArray(); } }
    public static PurchasableItem[] AllNonConsumablePurchasableItems { get { return _items.Where(i => i._type == "NonConsumable").ToArray(); } }
    public static PurchasableItem[] AllSubscriptions { get { return _items.Where(i => i._type == "Subscription").ToArray(); } }

    /// <summary>Reads the inventory; onBillerReady tells SUCCESS, or CRITICAL_ERROR when there is none.</summary>
    public static void Initialise()
    {
        var inventory = Resources.Load("unibillInventory", typeof(TextAsset)) as TextAsset;
        Errors = inventory == null ? new[] { UnibillError.INVENTORY_MISSING } : new UnibillError[0];
        if (inventory != null)
            using (var doc = JsonDocument.Parse(inventory.text))
                _items = doc.RootElement.GetProperty("items").EnumerateArray().Select(i => new PurchasableItem
                {
                    Id = i.GetProperty("id").GetString(),
                    _type = i.GetProperty("type").GetString(),
                    priceInLocalCurrency = i.GetProperty("price").GetDecimal(),
                    isoCurrencySymbol = i.GetProperty("currency").GetString(),
                }).ToArray();
        var state = Errors.Length == 0 ? UnibillState.SUCCESS : UnibillState.CRITICAL_ERROR;
        Debug.Log("Unibill: " + state + ", " + _items.Length + " items; purchases are not paid here");
        Engine.SendPluginMessage(() => { if (onBillerReady != null) onBillerReady(state); });
    }

    public static PurchasableItem GetPurchasableItemById(string id) { return _items.FirstOrDefault(i => i.Id == id); }

    public static int GetPurchaseCount(string id) { int n; return _purchaseCounts.TryGetValue(id, out n) ? n : 0; }

    public static void clearTransactions() { _purchaseCounts.Clear(); }

    /// <summary>Nothing was ever paid, so nothing is restored.</summary>
    public static void restoreTransactions()
    {
        Engine.SendPluginMessage(() => { if (onTransactionsRestored != null) onTransactionsRestored(true); });
    }

    /// <summary>No payment can be taken: the purchase fails.</summary>
    public static void initiatePurchase(string id)
    {
        var item = GetPurchasableItemById(id);
        Debug.Log("Unibill: the purchase of " + id + " fails, unpaid");
        Engine.SendPluginMessage(() => { if (onPurchaseFailed != null) onPurchaseFailed(item); });
    }

    /// <summary>For tests only: completes a purchase of the item, as a paid store would (in the next frame).</summary>
    public static void SimulatePurchaseForTest(string id)
    {
        var item = GetPurchasableItemById(id);
        Engine.SendPluginMessage(() =>
        {
            _purchaseCounts[id] = GetPurchaseCount(id) + 1;
            if (onPurchaseComplete != null) onPurchaseComplete(item);
        });
    }
}
