/*
 * Destroys its game object once time seconds pass after Start.
 */
using UnityEngine;
public class DestroyEffect : MonoBehaviour
{
    public float time;

    void Start()
    {
        Destroy(gameObject, time);     
    } 
}
