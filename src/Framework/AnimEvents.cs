using UnityEngine;

/// <summary>
/// Marks the Fireworks object, whose animation the game manager plays.
/// </summary>
public class AnimEvents : MonoBehaviour
{
}
