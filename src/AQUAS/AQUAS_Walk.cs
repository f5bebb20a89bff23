using UnityEngine;

namespace AQUAS
{
    public class AQUAS_Walk : MonoBehaviour  
    {
        public float m_moveSpeed = 10;  
        public CharacterController m_controller; 

        void Start()
        {
            // Falls back to the CharacterController on this object when none is assigned in the
            // Inspector.
            if (m_controller == null) m_controller = GetComponent<CharacterController>();
        }
        void Update()
        {
            if (m_controller != null && m_controller.enabled)
            {
                 //we create a vector called 'moveVertical' from the up or down arrow keys
                Vector3 moveVertical = Input.GetAxis("Vertical") * transform.TransformDirection(Vector3.forward) * m_moveSpeed;
                m_controller.Move(moveVertical * Time.deltaTime);  //move the character

                //do the same for left and right
               Vector3 moveHorizontal = Input.GetAxis("Horizontal") * transform.TransformDirection(Vector3.right) * m_moveSpeed; 
               m_controller.Move(moveHorizontal * Time.deltaTime);
               // SimpleMove ignores the y speed and applies its own gravity, so with default
               // gravity this call only makes the character fall.
               m_controller.SimpleMove(Physics.gravity);
            }
        }
    }
}
