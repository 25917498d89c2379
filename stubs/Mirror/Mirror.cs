/*
 * Stand-in for the Mirror networking library: only the base classes that the game's classes
 * derive from. Nothing is sent over a network; the host is the only peer.
 */
using UnityEngine;

namespace Mirror
{
    public class NetworkBehaviour : MonoBehaviour { }

    public class NetworkManager : MonoBehaviour { }
}
