/*
 * Immutable holder of a store product's title, price, description and id, all strings, so the
 * price is kept as text rather than a number.
 */
using UnityEngine;

namespace App.Data.Purchase
{
  public class ProductData
  {
    public ProductData(string title_, string price_, string description_, string productId_)
    {
      this.title = title_;
      this.price = price_;
      this.description = description_;
      this.productId = productId_;
    }

    public string title { get; private set; }
    public string price { get; private set; }
    public string description { get; private set; }
    public string productId { get; private set; }
  }
}
