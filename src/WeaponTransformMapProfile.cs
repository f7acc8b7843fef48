/*
 * Pairs transform names on the owner with transform names on the weapon, held as a list of
 * LinkPair entries.
 */
using System; 
using System.Collections.Generic; 
using UnityEngine; 
 
public class WeaponTransformMapProfile : ScriptableObject 
{ 
    [Serializable] 
    public class LinkPair 
    { 
        public string OwnerTransformName; 
        public string WeaponTransformName; 
    } 
 
    public List<LinkPair> LinkInfo = new List<LinkPair>(); 
}
