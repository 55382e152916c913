/*
 * Sets the linked particle system's simulation speed multiplier at runtime.
 */
using UnityEngine;

public class Bg_ParticleSpeed : MonoBehaviour
{
    public ParticleSystem particle;
    public void ChangeParticleSpeed(float speed)
    {
        var main = particle.main;
        // The module struct writes through to the particle system.
        main.simulationSpeed = speed;
    }
}
