using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Disables a particle system's object once it is no longer playing.
    /// </summary>
    public class ParticleDisable : MonoBehaviour
    {
        private ParticleSystem particle;

        // Use this for initialization
        void Start()
        {
            particle = GetComponent<ParticleSystem>();
        }

        // Update is called once per frame
        void Update()
        {
            if (!particle.isPlaying)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
