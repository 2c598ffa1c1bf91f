using UnityEngine;

/// <summary>
/// Marks a broken bridge; PlayerMovement keeps a list of them.
/// </summary>
public class BrokenBridgeBehaviour : MonoBehaviour
{
}
