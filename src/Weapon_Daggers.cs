/*
 * Dagger attack that keeps _Weapon's behaviour unchanged under its own type.
 */
using UnityEngine;

public class Weapon_Daggers : _Weapon {
}
