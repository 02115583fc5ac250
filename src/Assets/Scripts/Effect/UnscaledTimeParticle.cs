/*
 * Keeps a particle system moving while the game is paused through the time scale.
 */
using UnityEngine;

[RequireComponent (typeof (ParticleSystem))]
public class UnscaledTimeParticle : MonoBehaviour
{
    private ParticleSystem _paticleSystem;

	void Awake()
    {
        _paticleSystem = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    void Update()
    {
        // Below a time scale of 0.01, the system and its children are advanced by real frame time
        // without restarting; above that, Unity's normal scaled playback runs.
        if ( Time.timeScale < 0.01f )
        {
            _paticleSystem.Simulate(Time.unscaledDeltaTime, true, false, false);
        }
    }
}
