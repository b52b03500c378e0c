using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Basic functionality for menu objects of any kind.
/// </summary>
public class NewUI_Object : MonoBehaviour
{

}
