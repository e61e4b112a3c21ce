// Stand-in for UnityEngine.Behaviour: a component that can be enabled or disabled; the player
// loop (Player) sends its messages (Awake, Start, Update, ...).
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        // Player-loop state: Awake sent, Start sent, OnEnable sent (and no OnDisable since).
        internal bool awakeSent;
        internal bool startSent;
        internal bool enableSent;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                Player.RefreshBehaviour(this);
            }
        }

        internal override Component CloneFor(GameObject owner)
        {
            Behaviour copy = (Behaviour)base.CloneFor(owner);
            copy.awakeSent = false;
            copy.startSent = false;
            copy.enableSent = false;
            return copy;
        }
    }
}
