/*
 * Base for camera shake settings. CreateShaker adds the component type chosen by the subclass's
 * ShakerType to the camera object, then hands it this profile through Init.
 */
using System;
using UnityEngine;

public abstract class CameraShakerBaseProfile : ScriptableObject
{
    public float Delay;

    public abstract Type ShakerType { get; }
    
    public ICameraShaker CreateShaker(GameObject cameraGameObject)
    {
        Component component = cameraGameObject.AddComponent(ShakerType);
        ICameraShaker shaker = component as ICameraShaker;
        // A type that does not implement ICameraShaker cannot be initialized, so the component is
        // removed and null returned.
        if(shaker == null)
        {
            Destroy(component);
            return null;
        }

        shaker.Init(this);
        return shaker;
    }
}
