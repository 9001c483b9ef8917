/*
 * Lists products, optionally for a single site number and with a reload flag, and gets the
 * roulette spin product.
 */
using Prism.Mvvm;

namespace velvivan.Models.Product
{
	public interface IProductSource
	{
		Task<IEnumerable<ProductModel>> Get(int? site = null, bool reload = false);

		Task<ProductModel> RouletteSpin();
	}
}
