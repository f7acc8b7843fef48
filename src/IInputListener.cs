/// <summary>
/// Receives a touch, told only which UnitBase.Side was touched.
/// </summary>
public interface IInputListener {
    void OnTouch(UnitBase.Side side);
}
