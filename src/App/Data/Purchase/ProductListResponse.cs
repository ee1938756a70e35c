/*
 * Wraps the result of a product-list request. CreateSuccessResponse carries the list of
 * ProductData with an empty message. CreateFailureResponse carries only the error text.
 */
using System.Collections.Generic;

namespace App.Data.Purchase {

    public class ProductListResponse : Response {
        public ProductListResponse(bool success_, string message_, List<ProductData> productDataList_) : base(success_, message_) {
            ProductDataList = productDataList_;
        }

        /// <summary>
        /// ProductDataList stays null here. CreateFailureResponse uses this constructor, so failure
        /// responses have no list.
        /// </summary>
        public ProductListResponse(bool success_, string message_) : base(success_, message_) {
        }

        public List<ProductData> ProductDataList { get; private set; }

        #region PUBLIC_METHODS

        public static ProductListResponse
        CreateSuccessResponse(List<ProductData> productDataList_) {
            return new ProductListResponse(true, string.Empty, productDataList_);
        }

        public static ProductListResponse CreateFailureResponse(string error) {
            return new ProductListResponse(false, error);
        }

        #endregion
    }
}
