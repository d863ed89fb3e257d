/*
 * Drives the player character: input callbacks store movement, jump and interact state, and Update
 * applies a pending jump, refreshes grounding, moves through the CharacterController with gravity,
 * then scans nearby colliders for an interactible. Horizontal input is normalized and turned 45
 * degrees while the eye transforms shift against it. Health changes raise gain or loss events, and
 * reaching zero reloads the active scene. The first eye material swaps when powered up, and the
 * tooltip text object is visible only for a nonempty tooltip.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

[RequireComponent(typeof(CharacterController))]
public class Player : MonoBehaviour, IDamageable, IDamageSource {
    private float playerSpeed = 2.0f;
    private float jumpHeight = 1.0f;
    /// <summary>
    /// Gravity is doubled, so falls and jump arcs are faster than real-world values.
    /// </summary>
    private float gravityValue = -9.81f * 2f;

    public TMP_Text tooltipText;

    private Vector3 eyeOffset = Vector3.zero;
    public float maxEyeOffset = 0.2f;

    /// <summary>
    /// Assigning an empty string clears and hides the text object; any other value shows it.
    /// </summary>
    public string tooltip {
        get { return tooltipText.text; }
        set {
            if (value == "") {
                tooltipText.text = "";
                tooltipText.gameObject.SetActive(false);
                return;
            }

            tooltipText.text = value;
            tooltipText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Refreshed every Update by InteractionCheck, so interact input goes to whatever was in range
    /// on the latest frame.
    /// </summary>
    private IInteractible cacheinteractible;

    [Header("Events")] public UnityEngine.Events.UnityEvent OnGainHealth;
    public UnityEngine.Events.UnityEvent OnLoseHealth;
    public UnityEngine.Events.UnityEvent OnDeath;

    /// <summary>
    /// Layers searched by the interaction overlap sphere; the default of 0 matches no layer.
    /// </summary>
    public LayerMask mask = 0;

    [Header("Movement")] private Vector3 velocity;
    private bool groundedPlayer;
    private Vector2 movmentInput = Vector2.zero;
    private Vector2 lookInput = Vector2.zero;
    public bool hasUSB;

    [Header("Refferences")] public SkinnedMeshRenderer eyeRenderer;
    public Material eyeMaterial;
    public Material eyeGlowMaterial;
    public CharacterController controller;
    public Animator anim;
    public Transform EyeLeft;
    public Transform UsbPort;
    public Transform EyeRight;
    private Vector3 eyeLeftOriginalPosition;
    private Vector3 eyeRightOriginalPosition;

    private bool isPoweredUp;

    private float health = 1f;

    private float maxHealth = 1f;

    /// <summary>
    /// Only material slot 0 of the eye renderer is replaced, toggling between the glow and normal
    /// materials; other slots are copied back unchanged.
    /// </summary>
    public bool IsPoweredUp {
        get => isPoweredUp;
        set {
            isPoweredUp = value;
            if (isPoweredUp) {
                var materials = new List<Material>();
                materials.AddRange(eyeRenderer.materials);
                materials[0] = eyeGlowMaterial;
                eyeRenderer.SetMaterials(materials);
            }
            else {
                var materials = new List<Material>();
                materials.AddRange(eyeRenderer.materials);
                materials[0] = eyeMaterial;
                eyeRenderer.SetMaterials(materials);
            }
        }
    }

    [ContextMenu("Power Up")]
    public void powerUp() {
        IsPoweredUp = true;
    }

    void Start() {
        // Registers this instance as the static player so other code can reach it through Game.
        Game.player = this;
        eyeLeftOriginalPosition = EyeLeft.localPosition;
        eyeRightOriginalPosition = EyeRight.localPosition;
        if (controller == null) {
            controller = GetComponent<CharacterController>();
        }
    }

    public void MovementInput(InputAction.CallbackContext context) {
        movmentInput = context.ReadValue<Vector2>();
    }

    public void LookInput(InputAction.CallbackContext context) {
        lookInput = context.ReadValue<Vector2>();
    }

    public bool doJump = false;

    //using jumpHandling triggers (instead of checking WasPressedThisFrame in Update) ensures that no dropped frames will prevent jump input from being read 
    public void JumpInput(InputAction.CallbackContext context) {
        // Stays true from press until cancel, unless Jump clears it first, so a held button can
        // trigger a jump on a later grounded frame.
        doJump = context.started || context.performed;
    }

    public void InteractInput(InputAction.CallbackContext context) {
        if (context.started) {
            // With no interactible in range the null-conditional calls do nothing, so the input is
            // dropped.
            cacheinteractible?.InteractStart(this);
        }

        if (context.performed) {
            cacheinteractible?.InteractPerform(this);
        }

        if (context.canceled) {
            cacheinteractible?.InteractCancel(this);
        }
    }

    public void Jump(float height) {
        doJump = false;
        // Adds sqrt(height * -3 * gravity); with height 1 and gravity -19.62 that is sqrt(58.86),
        // about 7.67 units per second upward.
        velocity.y += Mathf.Sqrt(height * -3.0f * gravityValue);
    }

    public void AddVelocity(Vector3 velocity) {
        this.velocity += velocity;
    }

    void Update() {
        // Runs before GroundCheck, so grounding comes from the previous frame's controller moves.
        if (doJump && groundedPlayer) {
            Jump(jumpHeight);
        }

        GroundCheck();

        UpdateMovment();

        InteractionCheck();
    }

    void FixedUpdate() {
    }

    void LateUpdate() {
    }

    public void GroundCheck() {
        groundedPlayer = controller.isGrounded;
    }

    public void InteractionCheck() {
        // Radius 1 around the player's pivot, filtered by mask.
        var objects = Physics.OverlapSphere(transform.position, 1f, mask);
        // Cleared first so the tooltip hides and interaction stops when nothing is in range.
        tooltip = "";
        cacheinteractible = null;
        // Each matching collider overwrites the cache, so the last one in the returned array wins.
        foreach (Collider col in objects) {
            // Checks the collider's own object first, then its attached rigidbody, so compound
            // objects can put the interactible on the parent body.
            IInteractible i = col?.GetComponent<IInteractible>() ??
                              col?.attachedRigidbody?.GetComponent<IInteractible>();
            if (i != null) {
                cacheinteractible = i;
                tooltip = i.ToolTip;
            }
        }
    }

    public void UpdateMovment() {
        // Resets downward velocity while grounded so gravity does not keep accumulating across
        // frames.
        if (groundedPlayer && velocity.y < 0) {
            velocity.y = 0f;
        }

        // Normalizing makes the magnitude 0 or 1, so diagonals are not faster and any stick
        // deflection gives full speed.
        Vector3 move = new Vector3(movmentInput.x, 0, movmentInput.y).normalized;

        // Rotates input 45 degrees about up; forward input (0, 1) becomes about (0.707, 0, 0.707).
        move = Quaternion.AngleAxis(45, Vector3.up) * move;


        // Eyes drift toward the opposite of horizontal input scaled by maxEyeOffset, at 10 units
        // per second; input (1, 0) targets (-0.2, 0, 0).
        eyeOffset = Vector3.MoveTowards(eyeOffset,new Vector3(-movmentInput.x,movmentInput.y,0) * maxEyeOffset,10 * Time.deltaTime);

        EyeLeft.localPosition = eyeLeftOriginalPosition + eyeOffset;
        EyeRight.localPosition = eyeRightOriginalPosition + eyeOffset;

        // Because move is normalized, this is true whenever any movement input is held.
        if (move.magnitude >= 0.1f) {
            anim.SetBool("IsWalking", true);
        }
        else {
            anim.SetBool("IsWalking", false);
        }

        controller.Move(move * Time.deltaTime * playerSpeed);

        if (move != Vector3.zero) {
            // Turns the facing gradually, moving the forward vector at most 10 units per second
            // toward the move direction.
            gameObject.transform.forward = Vector3.MoveTowards(gameObject.transform.forward, move, 10 * Time.deltaTime);
        }

        if (Input.GetButtonDown("Jump") && groundedPlayer) {
        }

        // The second Move applies the vertical velocity plus anything added through AddVelocity,
        // separately from walking.
        velocity.y += gravityValue * Time.deltaTime;
        controller.Move(velocity * Time.deltaTime);
    }

    public float MaxHealth {
        get => maxHealth;
        set => maxHealth = value;
    }

    public bool IsDead { get; set; }

    public float Health {
        get => health;
        set {
            // Gain and loss are judged against the old value before clamping; only the upper bound
            // is clamped, so setting 3 when health and max are 1 counts as a gain but stores 1.
            var gainedHealth = health < value;
            var lostHealth = health > value;
            health = value > maxHealth ? maxHealth : value;
            if (gainedHealth) {
                onGainHealth();
            }

            if (lostHealth) {
                onLoseHealth();
            }

            // IsDead stops Kill from running twice before the reload takes effect.
            if (health <= 0 && !IsDead) {
                Kill();
            }
        }
    }

    private void onGainHealth() {
        OnGainHealth.Invoke();
    }

    private void onLoseHealth() {
        OnLoseHealth.Invoke();
    }

    public void Kill() {
        IsDead = true;
        // Reloads the current scene by build index, resetting the level.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// The source is ignored; subtracting through Health raises the loss event and can kill.
    /// </summary>
    public void Damage(float damageAmount, IDamageSource damageSource) {
        Health -= damageAmount;
    }

    void OnControllerColliderHit(ControllerColliderHit hit) {
    }
}
