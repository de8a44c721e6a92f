/*
 * Shop content kinds: chips or exchange.
 */
namespace CALVENEX.Visual
{
	public enum ShopContentType
	{
		chips,
		exchange
	}
}
