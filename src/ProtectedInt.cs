/*
 * Holds an int XORed with a random key and converts implicitly to and from int, so it can stand in
 * for a plain int.
 */
using System; 
using UnityEngine; 
 
public struct ProtectedInt 
{ 
    private static readonly System.Random _random = new System.Random(); 
    private readonly int _key; 
    private readonly int _encrypted; 
private ProtectedInt(int n) 
{ 
    _key = _random.Next(0, int.MaxValue); 
    _encrypted = n ^ _key; 
} 
 
public static implicit operator int(ProtectedInt n) 
{ 
    return n._key ^ n._encrypted; 
} 
 
public static implicit operator ProtectedInt(int n) 
{ 
    return new ProtectedInt(n); 
} 
}
