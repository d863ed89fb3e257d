/// <summary>
/// Contract for objects exposing readable and writable current and maximum health values.
/// </summary>
public interface IHealth {
    public float Health { get; set; }
    public float MaxHealth { get; set; }
}
