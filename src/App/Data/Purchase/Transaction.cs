#if UNITY_ANDROID
using OnePF;
#endif

namespace App.Data.Purchase
{
  public class Transaction
  {
    public string ProductId;
    public string TransactionId;
    public string Receipt;
    public string Signature;
    public int Quantity;

    public Transaction(string productId_, string transactionId_, string receipt_, string signature_, int quantity_)
    {
      this.ProductId = productId_;
      this.TransactionId = transactionId_;
      this.Receipt = receipt_;
      this.Signature = signature_;
      this.Quantity = quantity_;
    }

    #if UNITY_ANDROID
    public Transaction(GooglePurchase p) : this(p.productId, p.orderId, p.originalJson, p.signature, 1)
    {
    }
    #endif

  }
}
