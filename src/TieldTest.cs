using UnityEngine;

/// <summary>
/// Switched on when the flight starts and off at death and landing; nothing else reads it.
/// </summary>
public class TieldTest : MonoBehaviour {
}
