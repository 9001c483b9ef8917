/*
 * Records a purchase from a product id, token, price string and paywall type, finds a product by
 * id, and updates a product with a token.
 */
using Prism.Mvvm;
using velvivan.Constants.Enums;
using velvivan.Models.Product;

namespace velvivan.Models.Purchases
{
	public interface IPurchaseService
	{
		Task<bool> Generate(string productId, string token, string price, SubscriptionTypeEnum paywallType);
		Task<ProductModel> Find(int id);
		Task<bool> Update(ProductModel product, string token);
	}
}
