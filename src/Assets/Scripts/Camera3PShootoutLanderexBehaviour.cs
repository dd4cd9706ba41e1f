/*
 * Unity component whose Start and Update hooks run no code.
 */
using RalreVio;
using UnityEngine;

public class Camera3PShootoutLanderexBehaviour:MonoBehaviour
{
    // Metodos --------------------------------------------------------------------
    private void Start()
    {

    }

    private void Update()
    {
    }
}
