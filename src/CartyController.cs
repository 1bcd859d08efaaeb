/*
 * Moves the player-driven cart and tracks whether it is standing, knocked down or dead. Each frame
 * Update reads the input axes into a flat direction relative to the main camera and advances the
 * state. FixedUpdate walks the rigidbody along that direction only in Normal. BigOof is how hits
 * from outside reach the cart: it applies the launch impulse and sets Knockdown, which Update
 * counts back to Normal, or Dead, which no code in this class leaves.
 */
using UnityEngine;

public enum CartyState
{
    Normal, Knockdown, Dead
}

// Super carty!!!
public class CartyController : MonoBehaviour
{
    // Lib
    public Rigidbody body;
    public Animator animator;

    // Yips
    public float deadzone = 0.1f;
    public float speed = 0.7f;
    public float spin = 1.0f;
    public float knockdownBaseTime = 4.0f;

    // Yaps
    public CartyState state;
    private float knockdownTimer = 0;
    private Vector3 desiredDir = Vector3.zero;
    public AudioSource oof;

    // Once a frame timestep
    protected void Update()
    {
        // desiredDir is refreshed in every state, so movement uses current input as soon as the
        // cart is Normal again.
        desiredDir = DirFromCameraSpace(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"), deadzone);

        switch (state)
        {
            case CartyState.Normal:
                animator.SetBool("tumbling", false);
                break;
            case CartyState.Knockdown:
                animator.SetBool("tumbling", true);
                knockdownTimer -= Time.deltaTime;
                if (knockdownTimer < 0)
                    state = CartyState.Normal;
                break;
            case CartyState.Dead:
                animator.SetBool("dead", true);
                break;
        }
    }

    // You hitted carty too HARD !?!!?!??!???!??!?
    public void BigOof(Vector3 launch, bool instantDeath, bool noKill)
    {

        // You merked ... "launch" carty!!!?!!?! BAD BOY
        if (state != CartyState.Dead && (noKill || ( (state == CartyState.Normal) && !instantDeath )))
        {
            // A hit only knocks down when the cart is alive and either noKill is set, or it is
            // Normal and the hit is not instantDeath. So a plain second hit during Knockdown
            // kills.
            body.AddForce(launch, ForceMode.Impulse);
            // Each knockdown hit restarts the full timer, so it runs knockdownBaseTime from the
            // latest hit.
            knockdownTimer = knockdownBaseTime;
            state = CartyState.Knockdown;

            oof.Play();
        }
        else
        {
            // The dead branch also covers hits on a cart already dead, which keep pushing it at
            // 0.8 strength.
            body.AddForce(0.8f * launch, ForceMode.Impulse); // oof
            state = CartyState.Dead;
        }
    }

    // Affects our terrible velocity situation
    private void FixedUpdate()
    {
        if(state == CartyState.Normal)
        {
            // A normalized desiredDir moves speed units per second, e.g. 0.7 × 0.02 s = 0.014 per
            // physics step.
            var step = (desiredDir.sqrMagnitude > deadzone) ?
                desiredDir * speed * Time.fixedDeltaTime :
                Vector3.zero;

            body.MovePosition(body.position + step);

            // Rotate when moving
            if (desiredDir.magnitude > deadzone)
                ApplyRotation();
        }
    }

    // You never Quaternioned, did you?
    private void ApplyRotation()
    {
        // desiredDir has y set to 0, so the cart turns only around the up axis.
        transform.rotation = Quaternion.LookRotation(desiredDir, Vector3.up);
    }

    // To figure the direction based on the camera or something UWUWUWUWUWUWUWUWUWUW
    private static Vector3 DirFromCameraSpace(float h, float v, float deadzone)
    {
        // Vertical input pushes along the camera's forward and horizontal along its right;
        // clearing y keeps the direction on the ground plane.
        Vector3 dir = Camera.main.transform.forward * v + Camera.main.transform.right * h;
        dir.y = 0;
        // Above the deadzone the direction is normalized so diagonals are not faster; below it the
        // short raw vector comes back, which FixedUpdate's sqrMagnitude test treats as no step.
        return (dir.sqrMagnitude > deadzone) ? dir.normalized : dir;
    }
}
