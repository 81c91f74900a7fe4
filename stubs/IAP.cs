// Stand-in for the in-app billing plug-in wrapper: it answers unpaid (no purchase completes, no price is known).
using System.Collections.Generic;

public class IAP
{
    public static IAP instance = new IAP();
    public bool unlocked;
    public string[] productsGoldRegular = Ids("YOUR_GOLD_PRODUCT_ID_");
    public string[] productsGemRegular = Ids("YOUR_GEM_PRODUCT_ID_");
    /// <summary>The amounts the store item in progress would credit.</summary>
    public int goldAmount, gemAmount;
    /// <summary>The product ids asked for, in order; none is ever paid.</summary>
    public List<string> requests = new List<string>();

    public void BuyProduct(string productId) { requests.Add(productId); }

    public static string GetPrice(string productId) { return string.Empty; }

    static string[] Ids(string prefix)
    {
        string[] ids = new string[6];
        for (int i = 0; i < ids.Length; i++) ids[i] = prefix + (i + 1);
        return ids;
    }
}
