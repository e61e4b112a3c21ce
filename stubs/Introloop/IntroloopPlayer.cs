// Stand-in for E7.Introloop.IntroloopPlayer (the Introloop plug-in): an intro-plus-loop music player
// component. The project only subclasses it; the player itself is not rebuilt.
using UnityEngine;

namespace E7.Introloop
{
    public class IntroloopPlayer : MonoBehaviour
    {
        /// <summary>True in a subclass made for the project.</summary>
        protected virtual bool IsIntroloopSubclass
        {
            get
            {
                return false;
            }
        }
    }
}
