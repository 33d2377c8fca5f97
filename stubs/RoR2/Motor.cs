// Plain stand-in for the host (game/engine/loader/modding library), written for this project.
using KinematicCharacterController;
using UnityEngine;
namespace RoR2;
public class InputBankTest : MonoBehaviour
{
    public struct ButtonState
    {
        public bool down, hasPressBeenClaimed;
        // A press is claimed by the skill it fires, and freed when the button is let go.
        public void PushState(bool newState) => (down, hasPressBeenClaimed) = (newState, hasPressBeenClaimed && newState);
    }
    public Vector3 moveVector, aimDirection = new(0f, 0f, 1f);
    public ButtonState skill1, skill2, skill3, skill4;
    public Vector3 aimOrigin => GetComponent<CharacterBody>() is var body && body ? body.aimOrigin : transform.position;
}
public class CharacterMotor : MonoBehaviour
{
    public Vector3 velocity, moveDirection;
    public bool disableAirControlUntilCollision;
    public KinematicCharacterMotor Motor;
    public bool isGrounded { get; private set; }
    void Awake() => (Motor, isGrounded) = (Motor ? Motor : GetComponent<KinematicCharacterMotor>(), transform.position.y <= 0f);
    // Steers the horizontal velocity toward the wanted move, applies gravity, lands on the ground plane y = 0.
    void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        var body = GetComponent<CharacterBody>();
        if (!disableAirControlUntilCollision || isGrounded)
        {
            float speed = body ? body.moveSpeed : 7f, step = (body && body.baseAcceleration > 0f ? body.baseAcceleration : 80f) * dt;
            Vector3 horizontal = new(velocity.x, 0f, velocity.z), wanted = new(moveDirection.x * speed, 0f, moveDirection.z * speed), change = wanted - horizontal;
            horizontal = change.magnitude <= step ? wanted : horizontal + change.normalized * step;
            (velocity.x, velocity.z) = (horizontal.x, horizontal.z);
        }
        if (!isGrounded || velocity.y > 0f) velocity.y -= 30f * dt;
        var position = transform.position + velocity * dt;
        if (isGrounded = position.y <= 0f)
        {
            position.y = 0f;
            if (velocity.y < 0f) velocity.y = 0f;
            disableAirControlUntilCollision = false;
        }
        transform.position = position;
    }
}
public class CharacterDirection : MonoBehaviour
{
    public Vector3 moveVector;
    public Transform targetTransform;
    Vector3 facing = new(0f, 0f, 1f);
    public Vector3 forward
    {
        get => facing;
        set
        {
            value.y = 0f;
            if (value == Vector3.zero) return;
            facing = value.normalized;
            var target = targetTransform;
            if (!target) { var locator = GetComponent<ModelLocator>(); target = locator && locator.modelTransform ? locator.modelTransform : transform; }
            target.rotation = Quaternion.LookRotation(facing);
        }
    }
    void FixedUpdate() { if (moveVector != Vector3.zero) forward = moveVector; }
}
// Where the camera sits behind the body, and the pitch and yaw (degrees) a recoil kicked it by; it settles back.
public class CameraTargetParams : MonoBehaviour
{
    public float fovOverride = -1f, pivotVerticalOffset = 1.6f, cameraDepth = -10f, recoilPitch, recoilYaw;
    public void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax)
    {
        recoilPitch += Random.Range(verticalMin, verticalMax);
        recoilYaw += Random.Range(horizontalMin, horizontalMax);
    }
}
