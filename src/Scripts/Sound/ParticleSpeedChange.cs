/*
 * Eases the sibling particle system's simulation speed from its current value to newSpeed over the
 * given number of seconds, stepping once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleSpeedChange : MonoBehaviour
{
    public float newSpeed = 1;
    public float time = 1;

    private ParticleSystem particleSystem;

    void Start()
    {
        particleSystem = GetComponent<ParticleSystem>();
    }

    public void ChangeSpeed()
    {
        StartCoroutine("ChangeSpeedCor");
    }

    IEnumerator ChangeSpeedCor()
    {
        float currentTime = 0;
        
        var main = particleSystem.main;
        float startSpeed = main.simulationSpeed;
        
        while (currentTime < time)
        {
            yield return null;
            currentTime += Time.deltaTime;
            // For example, with a start of 1, newSpeed 3 and time 2, after 0.5 seconds the speed
            // is 1.5.
            main.simulationSpeed = Mathf.Lerp(startSpeed, newSpeed, currentTime/time);
        }
        // When time is zero or negative the loop never runs, so the speed jumps straight to
        // newSpeed.
        main.simulationSpeed = newSpeed;
    }
}
