/*
 * Trigger volume that kills any Player entering it, found on the collider or on its attached
 * rigidbody.
 */
using UnityEngine;

public class Killer : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Player>())
            other.GetComponent<Player>().Kill();

        if (other.attachedRigidbody && other.attachedRigidbody.GetComponent<Player>())
            other.attachedRigidbody.GetComponent<Player>().Kill();
    }
}
