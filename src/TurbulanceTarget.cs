using UnityEngine;

/// <summary>
/// The plane's turbulence target, held by ArrowComboManager.
/// </summary>
public class TurbulanceTarget : MonoBehaviour
{
}
