/// <summary>
/// Implemented by whatever must be told that a buff has completed.
/// </summary>
public interface IBuffStarter {
    void OnBuffComplete();
}
