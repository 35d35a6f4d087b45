using UnityEngine;

/// <summary>
/// The radar arrow of a searchable character (SearchableCharacter.ScRadarArrow).
/// </summary>
public class RadarArrow2 : MonoBehaviour
{
}
