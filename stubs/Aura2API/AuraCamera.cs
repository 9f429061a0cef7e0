// Stand-in for the volumetric-lighting camera component (a third-party asset that can't be had):
// a plain MonoBehaviour with nothing of its own; the game only switches it on and off.
using UnityEngine;

namespace Aura2API
{
    public class AuraCamera : MonoBehaviour
    {
    }
}
