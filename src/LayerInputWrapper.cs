/*
 * Reports touch presses and releases unless marked done, remembering a press so that a release is
 * reported only once after it.
 */
using UnityEngine;

namespace DalraDor
{
    public class LayerInputWrapper : LayerInput
    {
        public bool isDone
        {
            get; private set;
        }

        /// <summary>
        /// Set by IsTouchDown and cleared by IsTouchUp, so a release counts only after a press was
        /// seen.
        /// </summary>
        private bool isDown;

        public LayerInputWrapper(InputLayerType type, int priority)
            : base(type, priority)
        {
        }

        public void SetDone()
        {
            isDone = true;
        }
        public void Reset()
        {
            isDone = false;
        }

        public bool IsTouchDown()
        {

            if (!isDone
                && (Touch.Down() || Touch.Press()))
            {
                isDown = true;
                return true;
            }
            return false;
        }
        public bool IsTouchUp()
        {
            // Returns true at most once per press; while done, both checks return false.
            if (!isDone && isDown && !Touch.Down() && !Touch.Press())
            {

                isDown = false;
                return true;
            }
            return false;
        }
    }
}
