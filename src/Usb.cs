/*
 * USB plug that keeps a three-point cable drawn up to 20 units above itself. On interaction it
 * snaps into the player's port, marks the player as holding it, and powers them up briefly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class usb : MonoBehaviour, IInteractible
{
    public Collider collider;

    public LineRenderer lineRenderer;

    public string ToolTip { 
        get 
        {
            return "Connect to usb"; 
        }
        set
        {
            Debug.Log(value);
        }
    }

    void Update()
    {
        // Redrawn every frame so the cable follows the plug after it is parented to the player.
        lineRenderer.positionCount = 3;
        lineRenderer.SetPositions(new Vector3[] { 
            transform.position,
            transform.position + (transform.up * 1),
            transform.position + (Vector3.up * 20)
        });
    }

    void OnValidate()
    {
        // Reusing Update previews the cable in the editor whenever inspector values change.
        Update();
    }

    public void InteractCancel(Player player)
    {

    }

    public void InteractPerform(Player player)
    {

    }

    public void InteractStart(Player player)
    {
        collider.enabled = false;

        transform.SetParent(player.UsbPort);
        transform.localRotation = Quaternion.identity;
        transform.localPosition = Vector3.zero;

        // IsPoweredUp is true only until the coroutine clears it 0.05 seconds later; hasUSB stays
        // set until Plug consumes it.
        player.IsPoweredUp = true;
        player.hasUSB = true;
        StartCoroutine(timer(player));
    }

    System.Collections.IEnumerator timer(Player player)
    {
        yield return new WaitForSeconds(0.05f);
        player.IsPoweredUp = false;
    }
}
