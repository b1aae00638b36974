/*
 * Shows a character's name, occupation, money and weapon name, refreshed every frame from the
 * target given to Init. A click focuses the camera on that character.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Boomtown {
	public class PipeInspector : MonoBehaviour {

        [SerializeField] private Text m_name;
        [SerializeField] private Text m_occupation;
        [SerializeField] private Text m_money;
        [SerializeField] private Text m_weapon;

        private Character m_target;

        public void Init(Character character) {
            m_target = character;
        }
        
        private void Update() {
            if(m_target != null)
            {
                m_name.text = m_target.m_name.GetFullName();
                m_occupation.text = m_target.m_occupation.ToString();
                m_money.text = "$" + m_target.GetMoney().ToString();
                // An unarmed character shows an empty weapon field.
                m_weapon.text = m_target.Weapon != null ? m_target.Weapon.GetName() : string.Empty;
            }
        }

        public void OnClick() {
            Game.PlayerInput.FocusCameraOnTransform(m_target.transform);
        }

        public Character GetTarget() {
            return m_target;
        }
    }
} // Boomtown namespace
