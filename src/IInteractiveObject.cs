/*
 * Scene object the main character can interact with, adding activity, action count, attack timing
 * and a hit lock to ISceneObject.
 */
using JetBrains.Annotations;
public interface IInteractiveObject : ISceneObject {
    bool IsActive { get; }

	int AvaliableActionsCount {
		get;
	}

    bool Interact(MainCharacter character);

    float RecalcTimeToAttack();

    void StartInstantHitLocker();
}
