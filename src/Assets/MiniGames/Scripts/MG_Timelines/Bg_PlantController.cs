/*
 * Defines a MonoBehaviour whose Start and Update callbacks have empty bodies.
 */
using UnityEngine;

public class Bg_PlantController : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
