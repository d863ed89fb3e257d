/*
 * Socket that, once the player carries the USB, takes it, locks the player onto an anchor
 * transform, and loads the named scene one second later. Plug's InteractStart only acts after usb
 * has set hasUSB.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class Plug : MonoBehaviour, IInteractible
{
    public string sceneName = "Intro";
    public Transform plyerTransLocaiton;
    public string ToolTip
    {
        get
        {
            // Without a USB the tooltip is empty.
            if (!Game.player.hasUSB)
                return "";
            else
                return "connect";
        }
        set
        {
            Debug.Log(value);
        }
    }

    public void InteractCancel(Player player)
    {

    }

    public void InteractPerform(Player player)
    {

    }

    public void InteractStart(Player player)
    {
        if (Game.player.hasUSB)
        {
            Game.player.hasUSB = false;
            Game.player.IsPoweredUp = true;

            // With the CharacterController off, the transform can be set directly without the
            // controller moving it back.
            Game.player.GetComponent<PlayerInput>().enabled = false;
            Game.player.GetComponent<CharacterController>().enabled = false;

            player.transform.SetParent(plyerTransLocaiton);
            player.transform.localPosition = Vector3.zero;
            player.transform.localRotation = Quaternion.identity;

            // The delay runs on this component, so disabling or destroying the plug first stops
            // the scene load.
            StartCoroutine(timer());
        }
    }

    System.Collections.IEnumerator timer()
    {
        yield return new WaitForSeconds(1.0f);
        SceneManager.LoadScene(sceneName);
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
