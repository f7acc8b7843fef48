/// <summary>
/// Message received from another player: sender id, integer content and text.
/// </summary>
public interface IIncomeGameMessage {
    int SenderId { get; }
    int Content { get; }
    string MessageText { get; }
}
