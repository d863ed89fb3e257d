/// <summary>
/// Health contract whose default Damage methods subtract from Health; the damage source argument is
/// ignored.
/// </summary>
public interface IDamageable : IHealth {
    public void Damage(float damage) {
        Health -= damage;

    }
    public void Damage(float damage, IDamageSource damageSource) {
        Damage(damage);
    }
}
