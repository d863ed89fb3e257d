/*
 * A health component whose Health setter does all the work: damage subtracts through it, the
 * setter raises the damage event, clamps health at zero, and fires the death event and optional
 * destruction once.
 */
using UnityEngine;
using UnityEngine.Events;

public class Damageable : MonoBehaviour, IDamageable {
    [SerializeField] private float maxHealth = 1;

    [SerializeField]
    private float health = 1;

    public UnityEvent OnDamage;
    public UnityEvent OnDeath;

    [SerializeField] private bool isInvincible;
    private bool isDead;
    [SerializeField] private bool destroyOnDeath;

    public float Health {
        get { return health; }
        set {
            // OnDamage fires before the invincibility check on every assignment, so invincible
            // objects still report hits, and heals raise it too.
            OnDamage.Invoke();
            if (isInvincible) return;
            health = value;
            if (health <= 0) {
                health = 0;
                // isDead keeps OnDeath and Destroy from repeating when health is set to zero or
                // below again.
                if (!isDead) {
                    isDead = true;
                    OnDeath.Invoke();
                    if(destroyOnDeath) Destroy(gameObject);
                }
            }
        }
    }

    public float MaxHealth {
        get { return maxHealth; }
        set { maxHealth = value; }
    }

    public void Damage(float damage) {
        Health -= damage;
    }

    public void Damage(float damage, IDamageSource damageSource) {
        Damage(damage);
    }
}
