/*
 * Contract for player-usable objects: a tooltip plus start, perform and cancel interaction calls.
 */
using UnityEngine;

public interface IInteractible {
    public string ToolTip { get; set; }
    public void InteractStart(Player player);
    public void InteractPerform(Player player);
    public void InteractCancel(Player player);
}
