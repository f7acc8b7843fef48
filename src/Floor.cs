/*
 * Keeps an endless floor under the character. Each Floor adds itself to a shared static list. The
 * one the character is standing on destroys tiles that have fallen too far away. When the
 * character nears its edge, it clones itself one Width further in that direction, unless another
 * tile already covers that reach.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Floor : MonoBehaviour
{
    /// <summary>
    /// Holds every live floor; entries are added in Start and removed in OnDestroy or
    /// DestroyFloors.
    /// </summary>
    public static readonly List<Floor> Floors = new List<Floor>();

    /// <summary>
    /// Margin around a tile's half-width. Example: with Width 50 and margin 10, the character is on
    /// the tile within 25, near its border from 15, and still supported within 35.
    /// </summary>
    public float DistanceToCreate = 10f;
    public float Width = 50f;

    public bool IsInRange
    {
        get
        {
            return Mathf.Abs(transform.position.x - Global.Instance.Character.Pos.x) <= Width / 2f + DistanceToCreate;
        }
    }

    public bool IsCharacterOnBoard
    {
        get
        {
            return Mathf.Abs(transform.position.x - Global.Instance.Character.Pos.x) <= Width / 2f;
        }
    }

    public bool IsNearToBorder
    {
        get
        {
            return Mathf.Abs(transform.position.x - Global.Instance.Character.Pos.x) >= Width / 2f - DistanceToCreate;
        }
    }

    public bool IsBorderSupported
    {
        get
        {
            var width = Mathf.Abs(transform.position.x - Global.Instance.Character.Pos.x);
            return width <= Width / 2f + DistanceToCreate;
        }
    }

    private void Start()
    {
        Floors.Add(this);
    }

    private void Update()
    {
        var character = Global.Instance.Character;
        if (character == null || character.IsDead) return;
        if (!IsCharacterOnBoard) return;

        DestroyFloors();
        CreateFloor();
    }

    private void DestroyFloors()
    {
        // ToList copies the matches first, because the loop then removes them from Floors.
        var unnesesaryFloors = Floors.Where(x => x != this && !x.IsBorderSupported).ToList();
        for (int i = 0; i < unnesesaryFloors.Count(); i++)
        {
            Destroy(unnesesaryFloors[i].gameObject);
            Floors.Remove(unnesesaryFloors[i]);
        }
    }

    private void CreateFloor()
    {
        if (!IsNearToBorder) return;
        // A tile already within supported reach blocks a new clone, so the same gap is not filled
        // twice.
        if (Floors.Where(x => x != this).Any(x => x.IsBorderSupported)) return;

        float newPosX = Global.Instance.Character.Pos.x > transform.position.x
                        ? transform.position.x + Width
                        : transform.position.x - Width;
        var position = new Vector3(newPosX, transform.position.y, transform.position.z);

        // The clone carries this Floor component, and its Start adds it to Floors.
        Instantiate(gameObject, position, Quaternion.identity);
    }

    private void OnDestroy()
    {
        Floors.Remove(this);
    }
}
