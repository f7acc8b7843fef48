/*
 * Stores an invite window title and message. Only a non-empty message is needed for IsValid.
 */
using UnityEngine;

public class InviteFriendsProfile : ScriptableObject
{
	public string WindowTitle;
	public string Message;

	public bool IsValid =>
		!string.IsNullOrEmpty(Message);
}
