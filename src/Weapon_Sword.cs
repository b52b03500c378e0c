/*
 * Plain sword attack with _Weapon's behaviour; the overhead roll attacks derive from it.
 */
using UnityEngine;

public class Weapon_Sword : _Weapon {

}
