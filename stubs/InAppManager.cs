// Billing stand-in: no store exists here, so every purchase answers unpaid through
// LocalData.StoreData.purchasecallback. Only a test's own AnswerPaidForTest call makes one answer paid.
public static class InAppManager
{
    public static string lasterror = string.Empty;

    private static string paidForTest;

    public static void BuyGameItem(string id)
    {
        bool paid = id == paidForTest;
        if (paid)
        {
            paidForTest = null;
        }
        else
        {
            lasterror = "Purchases are not available.";
        }
        LocalData.StoreData.purchasecallback(LocalData.StoreData.GetData(id), paid);
    }

    // For tests only: the next purchase of this id answers paid.
    public static void AnswerPaidForTest(string id)
    {
        paidForTest = id;
    }
}
