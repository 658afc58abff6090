/*
 * Holds player health in static fields that other scripts read. It applies incoming damage after
 * an evade roll and runs two camera zoom sequences. When health reaches zero, time freezes and the
 * camera zooms onto the player before the death screen opens. EmpowerAttack uses the same zoom,
 * then spawns the attack prefab ahead of the player and zooms back out. Start must run first,
 * because TakeDamage uses its camera and baseHealth.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class PlayerHealth : MonoBehaviour
{
    #region Setup
    /// <summary>
    /// Health is static, so HealthBar reads it without a reference. Start resets it each time this
    /// component starts.
    /// </summary>
    public static float health;
    public static float baseHealth;
    [SerializeField] private float startHealth;
    /// <summary>
    /// Treated as a percentage: a value of 25 evades when Random.value is at most 0.25.
    /// </summary>
    public static float evadeChance;
    public static bool isDead;
    private Camera mainCamera;
    [SerializeField] private GameObject DeathScreen, evadeText, mainMenuButton;
    [SerializeField] private GameObject empoweredAttackPrefab;
    public GameObject lightningAttackPrefab;
    #endregion

    void Start()
    {
        health = startHealth;
        baseHealth = startHealth;
        isDead = false;
        mainCamera = GameObject.Find("GameCamera").GetComponent<Camera>();
    }

    #region Damage/Healing Code
    void Update()
    {
        // isDead stops the death zoom from restarting on later frames while health stays at or
        // below zero.
        if (health <= 0f && !isDead)
        {
            isDead = true;
            StartCoroutine(ZoomIn(1f, 0.75f, true));
        }
    }

    IEnumerator ZoomIn(float zoomAmount, float zoomSpeed, bool deathZoom)
    {
        // With time frozen, the loops advance by unscaled delta time and the empowered branch
        // waits in real time.
        Time.timeScale = 0f;
        mainCamera.GetComponent<CameraShake>().StopShake();

        float initialSize = mainCamera.orthographicSize;
        Vector3 initialPosition = mainCamera.transform.position;
        Vector3 targetPosition = transform.position;
        targetPosition.z = initialPosition.z;

        while (mainCamera.orthographicSize > initialSize - zoomAmount)
        {
            mainCamera.orthographicSize -= zoomSpeed * Time.unscaledDeltaTime;
            // The lerp factor is the fraction of zoomAmount covered so far. For the death zoom (1
            // at 0.75/s), this takes about 1.33 s, and at half the size change the camera is
            // halfway to the player.
            mainCamera.transform.position = Vector3.Lerp(initialPosition, targetPosition, (initialSize - mainCamera.orthographicSize) / zoomAmount);
            yield return null;
        }

        mainCamera.orthographicSize = initialSize - zoomAmount;
        mainCamera.transform.position = targetPosition;

        if (deathZoom)
        {
            DeathScreen.SetActive(true);
            StartCoroutine(SelectButton());
        }
        else
        {
            yield return new WaitForSecondsRealtime(0.25f);

            foreach (Transform child in gameObject.transform)
            {
                if (child.CompareTag("Empowered"))
                {
                    Destroy(child.gameObject);
                }
            }

            Time.timeScale = 1f;

            GameObject attackInstance = Instantiate(empoweredAttackPrefab, gameObject.transform.position, Quaternion.identity);

            var bowAnimator = gameObject.GetComponentInChildren<BowAnimator>();
            // Facing comes from the bow animator when one is present, otherwise from the player's
            // x scale.
            float dirX = bowAnimator != null ? bowAnimator.direction.x : gameObject.transform.localScale.x;

            if (dirX > 0)
            {
                attackInstance.transform.localScale = new Vector3(-attackInstance.transform.localScale.x, attackInstance.transform.localScale.y, attackInstance.transform.localScale.z);
            }

            // Places the attack 3.5 units along the player's right vector, on the side given by
            // the sign of dirX.
            Vector3 offset = Mathf.Sign(dirX) * 3.5f * transform.right;
            attackInstance.transform.position += offset;

            float targetSize = initialSize;
            while (mainCamera.orthographicSize < targetSize)
            {
                // Zooms out at a fixed 10 units per second until the original size is reached.
                mainCamera.orthographicSize += 10 * Time.unscaledDeltaTime;
                mainCamera.transform.position = Vector3.Lerp(targetPosition, initialPosition, (mainCamera.orthographicSize - (initialSize - zoomAmount)) / zoomAmount);
                yield return null;
            }

            mainCamera.orthographicSize = targetSize;
            mainCamera.transform.position = initialPosition;
            mainCamera.GetComponent<CameraShake>().CallCameraShake(0.5f, 1f);
        }
    }

    public void TakeDamage(float damage)
    {
        float evadeRoll = Random.value;
        float evadePercent = evadeChance / 100f;

        // Evaded hits only spawn a popup, mirrored when the player faces left, and return before
        // health or the camera change.
        if (evadeRoll <= evadePercent)
        {
            GameObject evadeTextInstance = Instantiate(evadeText, transform.position, Quaternion.identity);
            EvadePopup evadePopup = evadeTextInstance.GetComponent<EvadePopup>();

            if (gameObject.transform.localScale.x < 0f)
            {
                evadePopup.TurnCyrus();
            }
            return;
        }

        health -= damage;

        float relativeDamage = damage / baseHealth;
        // Shake scales with damage as a fraction of base health. For example, 10 damage against
        // 100 base gives 0.1, which is clamped up to 0.15.
        float shakeMagnitude = Mathf.Clamp(relativeDamage, 0.15f, 0.55f);
        mainCamera.GetComponent<CameraShake>().CallCameraShake(0.15f, shakeMagnitude);
    }


    public void EmpowerAttack()
    {
        StartCoroutine(ZoomIn(0.5f, 1.5f, false));
    }

    private IEnumerator SelectButton()
    {
        // Waits one frame after the death screen is activated, then clears and sets the selection
        // so mainMenuButton becomes selected.
        yield return null;
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(mainMenuButton);
    }
    #endregion
}
