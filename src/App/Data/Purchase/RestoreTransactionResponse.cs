/*
 * Reports only whether restoring earlier transactions succeeded. The factories pass the base
 * Response a success flag with either an empty message or the error text.
 */
namespace App.Data.Purchase {

    public class RestoreTransactionResponse : Response {
        public RestoreTransactionResponse(bool success_, string message_) : base(success_, message_) {
        }

        #region PUBLIC_METHODS

        public static RestoreTransactionResponse CreateSuccessResponse() {
            return new RestoreTransactionResponse(true, string.Empty);
        }

        public static RestoreTransactionResponse CreateFailureResponse(string error) {
            return new RestoreTransactionResponse(false, error);
        }

        #endregion
    }
}
