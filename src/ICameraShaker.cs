/// <summary>
/// Camera shake contract: Init configures a shake from a profile and Stop halts it.
/// </summary>
public interface ICameraShaker {
    void Init(CameraShakerBaseProfile profile);
    void Stop();
}
