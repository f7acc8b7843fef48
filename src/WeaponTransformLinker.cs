/*
 * Reparents named weapon transforms onto named transforms under the hierarchy root while this
 * object sits under a MainCharacter, and later puts them back. On enable a coroutine waits for the
 * end of the frame, undoes earlier links, then applies each LinkPair from the profile. Each Link
 * records the child's original parent, local position and rotation so that ResetLinking can
 * restore them. Storing in the pool also resets the links, while disabling only cancels a pending
 * coroutine and leaves existing links in place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[DisallowMultipleComponent]
public class WeaponTransformLinker : MonoBehaviour, IObjectPoolElement {
    public WeaponTransformMapProfile TransformMapProfile;

    private readonly List<Link> _linkedTransforms = new List<Link>();

    private void OnEnable() {
        StartCoroutine(LinkTransformsCoroutine());
    }

    private IEnumerator LinkTransformsCoroutine() {
        // Linking is put off until the end of the frame; disabling before then cancels it.
        yield return new WaitForEndOfFrame();

        // Undoes links left from an earlier enable, since OnDisable does not restore them.
        ResetLinking();
        LinkTransforms();
    }

    private void LinkTransforms() {
        if (TransformMapProfile == null) {
            Debug.LogError("TransformMapProfile == null");
            return;
        }

        foreach (var linkInfo in TransformMapProfile.LinkInfo) {
            LinkTransforms(linkInfo);
        } 
    }

    private void OnDisable() {
        StopAllCoroutines();
    }

    private void LinkTransforms(WeaponTransformMapProfile.LinkPair linkPair) {
        // Does nothing unless a MainCharacter is on this object or one of its parents.
        if (GetComponentInParent<MainCharacter>() == null)
            return;

        var owner = transform.root.FindChild(linkPair.OwnerTransformName);
        // Looks among this object's children first, then among the root's.
        var weaponTransform = transform.FindChild(linkPair.WeaponTransformName) ?? transform.root.FindChild(linkPair.WeaponTransformName);

        // A weapon transform may now hang under one linked by an earlier pair, so the children of
        // already linked transforms are searched as well.
        if (weaponTransform == null) {
            foreach (var t in _linkedTransforms
                    .Select(linkedTransform => linkedTransform.Child.FindChild(linkPair.WeaponTransformName))
                    .Where(t => t != null)) {
                weaponTransform = t;
                break;
            }
        }

        // Skips pairs missing either end, and transforms already linked, so a transform named
        // twice in the profile is linked only once.
        if (owner == null || weaponTransform == null || _linkedTransforms.Exists(t => t.Child == weaponTransform))
            return;

        // The original placement is captured before reparenting so ResetLinking can restore it;
        // scale is not saved and is restored as one.
        var startLocalPos = weaponTransform.localPosition;
        var startParent = weaponTransform.parent;
        var startLocalRot = weaponTransform.localRotation;

        // Assigning parent keeps the world pose, so the local values are then reset to snap the
        // weapon exactly onto the owner.
        weaponTransform.parent = owner;
        weaponTransform.localScale = Vector3.one;
        weaponTransform.localPosition = Vector3.zero;
        weaponTransform.localRotation = Quaternion.identity;

        _linkedTransforms.Add(new Link(weaponTransform, startParent, startLocalPos, startLocalRot));
    }

    private void ResetLinking() {
        for (int index = 0; index < _linkedTransforms.Count; index++) {
            var linkedTransform = _linkedTransforms[index];

            linkedTransform.Child.parent = linkedTransform.StartParent;
            linkedTransform.Child.localPosition = linkedTransform.StartLocalPos;
            linkedTransform.Child.localRotation = linkedTransform.StartLocalRot;
            linkedTransform.Child.localScale = Vector3.one;
        }
        
        // Clearing the list lets the same transforms be linked again on the next enable.
        _linkedTransforms.Clear();
    }

    public void OnStoringInPool() {
       ResetLinking();
    }

    public void OnGrabbedFromPool() {
    }

    public void OnUninitializedObjectCreated() {
    }

    /// <summary>
    /// Saved placement of one relinked transform; being a struct, each entry is copied when read
    /// from the list, which is harmless because its fields are only read.
    /// </summary>
    private struct Link {
        public Transform Child;
        public Transform StartParent;
        public Vector3 StartLocalPos;
        public Quaternion StartLocalRot;

        public Link(Transform child, Transform startParent, Vector3 startLocalPos, Quaternion startLocalRot) {
            Child = child;
            StartParent = startParent;
            StartLocalPos = startLocalPos;
            StartLocalRot = startLocalRot;
        }
    }
}
