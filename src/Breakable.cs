/*
 * Lets an object take damage and break once. Breaking hides the sprite or swaps in a broken one,
 * plays particles and a break sound, emits noise credited to the breaker, and records a broken
 * window if a player broke one. DealDamage takes away health and plays a hit sound until health
 * reaches zero or below, then calls Break. Break uses m_isBroken to ignore every call after the
 * first.
 */
using UnityEngine;

namespace Boomtown
{
	[RequireComponent(typeof(SpriteRenderer),
		              typeof(ParticleSystem),
		              typeof(AudioSource))]
	public class Breakable : MonoBehaviour
	{
		private enum Mode
		{
			Hide,
			Swap
		}

		public bool IsWindow { get; set; }

		[SerializeField]
		private Mode m_mode = Mode.Hide;

		[SerializeField]
		private Sprite m_brokenSprite = null;

		[SerializeField]
		private AudioClip m_hitSound = null;

		[SerializeField]
		private AudioClip m_breakSound = null;

		[SerializeField]
		private int m_health = 5;

		private float m_breakAudibleRange = 5f;

		private bool m_isBroken = false;

		private SpriteRenderer m_renderer;
		private ParticleSystem m_particle;
		private AudioSource m_audio;

		private void Awake()
		{
			m_renderer = GetComponent<SpriteRenderer>();
			m_particle = GetComponent<ParticleSystem>();
			m_audio	   = GetComponent<AudioSource>();
		}

		public virtual void Break(Character breaker)
		{
			if (m_isBroken)
			{
				return;
			}

			if (m_mode == Mode.Hide)
			{
				m_renderer.enabled = false;
			}
			else if (m_mode == Mode.Swap)
			{
				m_renderer.sprite = m_brokenSprite;
			}

			m_particle.Play();
			m_audio.clip = m_breakSound;
			m_audio.Play();

			// The noise spreads 5 units around this object and is credited to the breaker.
			Character.EmitNoise(breaker, transform.position, m_breakAudibleRange);

			m_isBroken = true;
			// Health is set to zero so it stays consistent when Break is called directly rather
			// than through DealDamage.
			m_health = 0;

			if (IsWindow && breaker.IsPlayerOwned())
			{
				Game.Stats.RecordWindowBroken();
			}
		}

		public bool IsBroken() { return m_isBroken; }

		/// <summary>
		/// Example: with health 5, two hits of 2 leave 1 and play two hit sounds. A third hit
		/// leaves -1 and breaks the object. Damage after that calls Break again, which returns
		/// early.
		/// </summary>
		public void DealDamage(Character damager, int damage)
		{
			m_health -= damage;
			if (m_health <= 0)
			{
				Break(damager);
			}
			else
			{
				m_audio.clip = m_hitSound;
				m_audio.Play();
			}
		}
	}
}
