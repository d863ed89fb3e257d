/*
 * Holds a static reference to the player, which Player assigns in its Start.
 */
using UnityEngine;

public class Game : MonoBehaviour{
    public static Player player;
}
