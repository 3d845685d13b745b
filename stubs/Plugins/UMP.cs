// Stand-in for UMP's UniversalMediaPlayer: only the component type (a field of VideoMenuUIView);
// the app plays nothing through it.
using UnityEngine;

namespace UMP
{
    public class UniversalMediaPlayer : MonoBehaviour
    {
    }
}
