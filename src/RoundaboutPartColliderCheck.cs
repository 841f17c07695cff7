/*
 * Keeps a live list of Car-tagged colliders inside this trigger, adding on enter and removing on
 * exit; RoundaboutPartCheck reads its count each frame to tell whether the zone is occupied.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoundaboutPartColliderCheck : MonoBehaviour
{
    private List<Collider> colliders = new List<Collider>();

    public List<Collider> ReturnColliders()
    {
        return this.colliders;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.transform.CompareTag("Car"))
        {
            colliders.Add(other);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.transform.CompareTag("Car"))
        {
            colliders.Remove(other);
        }
    }
}
