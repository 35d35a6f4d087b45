// The game's own radar arrow, missing from the first commit: only the type of SearchableCharacter.ScRadarArrow.
using UnityEngine;

public class RadarArrow2 : MonoBehaviour
{
}
