/// <summary>
/// Told by a stacked child shop that it has closed.
/// </summary>
public interface IStackableShopDelegate {
	void DidCloseChildShop();
}
