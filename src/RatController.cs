/*
 * Enemy that, once its cooldown has run out and the player is within range, turns and leaps at the
 * player with an impulse. It kills the player if they are near its attack point. Any damage
 * destroys it.
 */
using UnityEngine;

public class RatController : MonoBehaviour, IDamageSource, IDamageable, IHealth
{
    public float speed = 5f;
    public LayerMask playerMask = ~0;

    Rigidbody rb;
    Animator anim;
    public float range;
    public Transform attackPoint;
    float timer;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        anim = GetComponent<Animator>();
    }

    public float Health { get; set; }
    public float MaxHealth { get; set; }

    /// <summary>
    /// The damage amount and Health are ignored: every hit destroys the rat and calls Jump(1) on
    /// the player.
    /// </summary>
    public void Damage(float damage)
    {
        anim.SetTrigger("Kill");
        Destroy(gameObject);
        Game.player.Jump(1);
    }

    // Update is called once per frame
    void Update()
    {
        // OverlapBox takes half extents, so this box reaches range plus half a unit from the
        // centre. Agro holds while timer is below 2.5, which covers the second half of the
        // cooldown and the whole ready state.
        anim.SetBool("Agro", timer < 2.5f && Physics.OverlapBox(transform.position, Vector3.one * (range + .5f), Quaternion.identity, LayerMask.GetMask("Player")).Length != 0);

        if (rb.velocity.magnitude < .1f)
            anim.SetBool("Jumping", false);

        if (timer < 0)
        {
            if(Physics.OverlapBox(transform.position, new Vector3(range,range,range), Quaternion.identity, LayerMask.GetMask("Player")).Length != 0)
            {
                // Five seconds between leaps; the else branch counts this down by frame time.
                timer = 5;
                transform.rotation = Quaternion.LookRotation((Game.player.transform.position - transform.position).normalized);
                // Negating speed turns the away-from-player direction into a push toward the
                // player.
                rb.AddForce((transform.position - Game.player.transform.position).normalized * -speed, ForceMode.Impulse);
                anim.SetBool("Jumping", true);

                if (Physics.OverlapBox(attackPoint.position, Vector3.one, Quaternion.identity, LayerMask.GetMask("Player")).Length != 0)
                {
                    Game.player.Kill();
                }
            }
        }
        else
        {
            timer -= Time.deltaTime;
        }
    }
}
