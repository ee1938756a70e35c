/*
 * Reports how a purchase attempt ended, in one of three forms built by the static factories:
 * success with a Transaction and an empty message, failure with an error text, or cancel. A cancel
 * is also marked unsuccessful, so only Canceled tells it apart from an error.
 */
namespace App.Data.Purchase {

    public class ProductPurchaseResponse : Response {
        public ProductPurchaseResponse(bool success_, string message_, Transaction transaction_) : base(success_, message_) {
            transaction = transaction_;
        }

        public ProductPurchaseResponse(bool success_, string message_) : base(success_, message_) {
        }

        public ProductPurchaseResponse(bool success_, string message_, bool canceled) : base(success_, message_) {
            Canceled = canceled;
        }

        /// <summary>
        /// Null on failure and cancel responses, since only the constructor that takes a
        /// Transaction sets it.
        /// </summary>
        public Transaction transaction { get; private set; }
        public bool Canceled { get; private set; }

        #region PUBLIC_METHODS

        public static ProductPurchaseResponse CreateSuccessResponse(Transaction t) {
            return new ProductPurchaseResponse(true, string.Empty, t);
        }

        public static ProductPurchaseResponse CreateFailureResponse(string error) {
            return new ProductPurchaseResponse(false, error);
        }

        public static ProductPurchaseResponse CreateCancelResponse(string error) {
            return new ProductPurchaseResponse(false, error, true);
        }

        #endregion
    }
}
