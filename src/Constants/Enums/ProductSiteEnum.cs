/*
 * The place a product is offered: Shop is 0, Roulette is 1.
 */
namespace velvivan.Constants.Enums
{
	public enum ProductSiteEnum
	{
		Shop = 0,
		Roulette = 1
	}
}
