using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    [RequireComponent(typeof (ThirdPersonCharacter))]
    public class ThirdPersonUserControl : MonoBehaviour
    {
        public string Id;
        public string Name;
        public bool IsPlayer;
        public int Score;

        private ThirdPersonCharacter m_Character;
        private Vector3 m_Move;     // world-relative move, handed to the character every frame
        private Vector3 m_SentMove; // the last move the local player sent


        void Start()
        {
            m_Character = GetComponent<ThirdPersonCharacter>();
        }


        void Update()
        {
            // only the local player reads input; the others are moved by the server
            if (IsPlayer)
            {
                m_Move = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
                if (!m_Move.Equals(m_SentMove))
                {
                    m_SentMove = m_Move;
                    MyNetworkManager.Move(m_Move, transform.position);
                }
            }
            m_Character.Move(m_Move, false, false);
        }


        public void Move(Vector3 move, Vector3 pos)
        {
            transform.position = pos;
            m_Move = move;
        }


        public void SetUsername(string username)
        {
            Name = username;
        }


        public void SetScore(int score)
        {
            Score = score;
        }
    }
}
