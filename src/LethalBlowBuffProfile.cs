/*
 * Buff profile with a hit count of 3 by default; its CreateBuff passes on to the generic
 * CreateBuff with LethalBlowBuff.
 */
using UnityEngine;

public class LethalBlowBuffProfile : BuffProfile
{
	public int HitCount = 3;

	public override AbstractBuff CreateBuff(GameObject gameObject, IBuffStarter buffStarter, bool instantStart)
	{
		return CreateBuff<LethalBlowBuff>(gameObject, buffStarter, instantStart);
	}
}
