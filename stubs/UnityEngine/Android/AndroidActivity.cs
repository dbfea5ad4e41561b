// Stand-in for the game's Android activity (UnityPlayer.currentActivity) and the billing service behind its store
// calls: PurchaseItem answers unpaid (GOOGLE_OnError) and ConsumeUnconsumedPurchase finds nothing unconsumed. Its Java
// side answers through UnitySendMessage to the GameObject the purchase manager lives on; here the answer goes through
// GameObject.Find(name).SendMessage on the main thread at the next frame. Other calls do nothing. Written from the
// project's callers.
namespace UnityEngine
{
    // Stand-in only (not Unity API).
    public sealed class AndroidActivity : AndroidJavaObject
    {
        internal static readonly AndroidActivity Current = new AndroidActivity();

        // The GameObject that the store's callbacks are sent to.
        const string StoreReceiver = "PurchaseManager";

        static (string price, string currency)? s_paidNext;

        AndroidActivity() : base("com.unity3d.player.UnityPlayerActivity") { }

        // TEST ONLY: the next PurchaseItem is answered paid (GOOGLE_OnComplete with a receipt at this price and
        // currency); every other purchase is answered unpaid. No run or setting calls it.
        public static void PayNextPurchaseForTest(string price, string currency) => s_paidNext = (price, currency);

        public override void Call(string methodName, params object[] args)
        {
            if (methodName != "PurchaseItem") return;
            string method = "GOOGLE_OnError", arg = "not paid";
            if (s_paidNext is var (price, currency))
            {
                s_paidNext = null;
                // productId|||signedData|||signature|||price|||currency; the signed data carries the server's token.
                string signedData = "{\"productId\":\"" + args[0] + "\",\"developerPayload\":\"" + args[1] + "\"}";
                method = "GOOGLE_OnComplete";
                arg = string.Join("|||", args[0], signedData, "unsigned", price, currency);
            }
            EngineLoop.Post(() =>
            {
                var receiver = GameObject.Find(StoreReceiver);
                if (receiver == null) Debug.LogWarning("UnitySendMessage: object " + StoreReceiver + " not found");
                else receiver.SendMessage(method, arg);
            });
        }
    }
}
