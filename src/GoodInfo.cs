/// <summary>
/// One pack's data, which PaymentVisualizer.SetGoods matches to a BuyItem by id.
/// </summary>
public class GoodInfo {
	public int id = -1;
	public int chips = 0;
	public int aziks = 0;
	public float price = 0f;
	public int modifier = 1;

	public GoodInfo(int id, int chips, int aziks, float price, int modifier) {
		this.id = id;
		this.chips = chips;
		this.aziks = aziks;
		this.price = price;
		this.modifier = modifier;
	}
}
