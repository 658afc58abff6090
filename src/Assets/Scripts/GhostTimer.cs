using UnityEngine;
using System.Collections;
using TMPro;

/// <summary>
/// Handles the ghost timer behavior, including timing the ghost's appearance and transitioning to attack mode.
/// </summary>
public class GhostTimer : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private RoomManager roomManager;
    
    /// <summary>Time (seconds) before the ghost starts attacking.</summary>
    public float timeBeforeAttacking;
    /// <summary>Current elapsed time (seconds).</summary>
    public float time;

    /// <summary>Whether the player is inside the staircase (disables attacking).</summary>
    public bool inStaircase;

    private GhostAI ghostAI;

    // Start is called before the first frame update
    void Start()
    {
        time = 0;
        StartCoroutine(PreGhost());
        Reset();
    }

    /// <summary>
    /// Reset timer and coroutines to initial state.
    /// </summary>
    public void Reset()
    {
        inStaircase = false;
        time = 0;
        StopAllCoroutines();
        text.color = new Color32(255, 255, 255, 255);
        StartCoroutine(PreGhost());
    }

    // Update is called once per frame
    void Update()
    {
        float timeLeft = timeBeforeAttacking - time + 1;
        int minutes = Mathf.FloorToInt(Mathf.Abs(timeLeft) / 60);
        int seconds = Mathf.FloorToInt(Mathf.Abs(timeLeft) % 60);
        text.text = string.Format("{0}:{1:00}", minutes, seconds);
    }

    private IEnumerator PreGhost()
    {
        while(true)
        {
            if(roomManager.loadPlayer)
            {
                time += Time.deltaTime;
            }
            else
            {
                time = 0;
            }
            if(time >= timeBeforeAttacking)
            {
                StartCoroutine(PostGhost());
                break;
            }
            yield return null;
        }
    }

    private IEnumerator PostGhost()
    {
        text.color = new Color32(168, 21, 21, 255);
        if(inStaircase)
        {
            yield break;
        }
        ghostAI = GameObject.Find("Ghostie").GetComponent<GhostAI>();
        StartCoroutine(ghostAI.AttackTime());
        while(true)
        {
            time += Time.deltaTime;
            yield return null;
        }
    }
}
