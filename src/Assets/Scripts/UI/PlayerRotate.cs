/*
 * Each frame, while the player is alive and the game is not paused, this sets which way the player
 * faces by the sign of its X scale, and moves the camera in fixed steps once the player gets far
 * enough from it. Facing follows the mouse, or the look or move input when the mouse is disabled.
 * The stamina bar takes the player's scale times a constant, so it flips along with the player.
 */
using UnityEngine;

public class PlayerRotate : MonoBehaviour
{
    [SerializeField] private PlayerMovement playerMovement;
    [SerializeField] private DynamicCulling dynamicCulling;
    [SerializeField] private RoomManager roomManager;
    [SerializeField] private Camera mainCamera;
    [SerializeField] private Transform staminaBar;

    // Compute the current scale without flipping
    void Update()
    {
        Vector3 currentScale = transform.localScale;

        // The camera check still runs while weapon animation blocks rotation, but it stops when
        // the player is dead or the game is paused.
        if (!PlayerHealth.isDead && Time.timeScale != 0) {
            if (!WeaponAnimationManager.disableRotate) {
                // GetInt returns 0 for a missing key, so facing follows the mouse by default.
                if (PlayerPrefs.GetInt("MouseDisabled") == 1) {
                    if (PlayerPrefs.GetInt("PreciseTurning") == 1) {
                        // Flip horizontally while preserving Y and Z axis.
                        if (playerMovement.lookInput.x > 0) {
                            currentScale.x = 1;
                        }
                        else if (playerMovement.lookInput.x < 0) {
                            currentScale.x = -1;
                        }
                    }
                    else {
                        // A zero input matches neither branch, so the player keeps its last
                        // facing.
                        if (playerMovement.moveInput.x > 0) {
                            currentScale.x = 1;
                        }
                        else if (playerMovement.moveInput.x < 0) {
                            currentScale.x = -1;
                        }
                    }

                    transform.localScale = currentScale;
                    // The bar copies the whole scale vector, Y and Z included, times the factor.
                    staminaBar.localScale = currentScale * 0.01363825f;
                }
                else {
                    // Only the X of the converted point is compared. An exact tie keeps the
                    // current facing.
                    Vector3 mousePosition = Camera.main.ScreenToWorldPoint(UnityEngine.InputSystem.Mouse.current.position.ReadValue());
                    if (mousePosition.x > transform.position.x) {
                        currentScale.x = 1;
                    }
                    else if (mousePosition.x < transform.position.x) {
                        currentScale.x = -1;
                    }

                    transform.localScale = currentScale;
                    staminaBar.transform.localScale = currentScale * 0.01363825f;

                }

            }

            UpdateCamera();
        }
    }

    private void UpdateCamera() {
        var distance = new Vector3(Mathf.Abs(mainCamera.transform.position.x - transform.position.x), Mathf.Abs(mainCamera.transform.position.y - transform.position.y));

        // For example, with the camera at x=0 and the player at 12, the camera moves to 23. The
        // player is then 11 from the camera, below the limit, so each crossing causes one step.
        if (distance.x > 11.95f) {
            CameraShake cameraShake = mainCamera.GetComponent<CameraShake>();
            cameraShake.StopShake();

            if (transform.position.x > mainCamera.transform.position.x) {
                mainCamera.transform.position = new Vector3(mainCamera.transform.position.x + 23, mainCamera.transform.position.y, mainCamera.transform.position.z);
            }
            else {
                mainCamera.transform.position = new Vector3(mainCamera.transform.position.x - 23, mainCamera.transform.position.y, mainCamera.transform.position.z);
            }

            // Rooms are re-culled only when loadPlayer is set.
            if (roomManager.loadPlayer) {
                dynamicCulling.CullRooms();
            }

            // The shake is stopped before the move and given the new position after it.
            cameraShake.UpdateOriginalPosition();
        }

        // The Y check runs separately from the X check, so leaving at a corner can move the camera
        // on both axes in the same frame.
        if (distance.y > 7.3f) {
            CameraShake cameraShake = mainCamera.GetComponent<CameraShake>();
            cameraShake.StopShake();

            if (transform.position.y > mainCamera.transform.position.y) {
                mainCamera.transform.position = new Vector3(mainCamera.transform.position.x, mainCamera.transform.position.y + 13, mainCamera.transform.position.z);
            }
            else {
                mainCamera.transform.position = new Vector3(mainCamera.transform.position.x, mainCamera.transform.position.y - 13, mainCamera.transform.position.z);
            }

            if (roomManager.loadPlayer) {
                dynamicCulling.CullRooms();
            }

            cameraShake.UpdateOriginalPosition();
        }
    }
}
