/*
 * A Unity component whose Start and Update hooks run no code.
 */
using UnityEngine;

public class UICoordinateSystem : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }

}
