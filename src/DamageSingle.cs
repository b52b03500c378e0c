/*
 * Declares no members of its own, so it behaves exactly like DamageableCharacter.
 */
using UnityEngine;

public class DamageSingle : DamageableCharacter {
}
