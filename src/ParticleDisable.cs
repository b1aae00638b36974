using UnityEngine;

namespace Boomtown
{
    /// <summary>
    /// Stops a particle system once it is no longer playing.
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
                particle.Stop();
            }
        }
    }
}
