/*
 * Runs the start menu. The back input action is created in Awake and subscribed in OnEnable, and
 * it only closes the options menu when that menu is open. Options toggles the menu and moves
 * controller selection to a matching button one frame later. StartGame stops the music, fades a
 * full-screen image to opaque over one second, then loads the next scene in build order.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartScreen : MonoBehaviour
{
    private InputSystem_Actions inputActions;
    private InputAction back;
    [SerializeField] private Image loadingScreen;
    [SerializeField] private GameObject backButton;
    [SerializeField] private GameObject playButton;
    [SerializeField] private GameObject optionsMenu;
    private bool optionsOpen;
    

    private void Awake()
    {
        // Must be built here because OnEnable, which runs after Awake, reads the Player action map
        // from it.
        inputActions = new InputSystem_Actions();
    }
    
    //Enables Controller Back button to close options menu
    private void OnEnable()
    {
        back = inputActions.Player.ControllerBack;
        back.Enable();
        back.performed += ControllerBack;
    }
    
    private void OnDisable()
    {
        back?.Disable();
        back.performed -= ControllerBack;
    }

    private void ControllerBack(InputAction.CallbackContext context)
    {
        // Back never opens the options menu. It only closes it, through the same path as the
        // button.
        if (optionsOpen)
            Options();
    }
    
    
    public void StartGame()
    {
        loadingScreen.enabled = true;
        
        MusicManager.MenuSFX(true);
        MusicManager.SwitchToMusic("Stop");
        StartCoroutine(FadeOut());
    }

    public void Quit()
    {
        MusicManager.MenuSFX(true);
        Application.Quit();
    }
    
    //Opens and Closes Options Menu
    public void Options()
    {
        optionsOpen = !optionsOpen;
        MusicManager.MenuSFX(true);
        optionsMenu.SetActive(optionsOpen);
        
        if (optionsOpen)
        {
            StartCoroutine(SelectButton(backButton));
            return;
        }
        StartCoroutine(SelectButton(playButton));
    }
    
    //This is so that the 'selected' button doesn't look weird when loading in
    private IEnumerator SelectButton(GameObject button)
    {
        // Waits one frame so the newly activated or deactivated menu is in place before selection
        // changes.
        yield return null;
        
        // Clearing the selection first makes the following call register as a new selection even
        // when the same button was already selected.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(button);
    }

    //Transitions scene from Start Menu to Main Game after click Play button
    private IEnumerator FadeOut()
    {
        float duration = 1f;
        float elapsedTime = 0f;

        Color color = loadingScreen.color;
        color.a = 0f;
        loadingScreen.color = color;

        // With one-second duration at 60 frames per second, this takes about 60 frames.
        // elapsedTime can overshoot 1, but Lerp clamps the alpha to 1.
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            color.a = Mathf.Lerp(0f, 1f, elapsedTime / duration);
            loadingScreen.color = color;
            yield return null;
        }

        // Forces a fully opaque image before the scene change, however the last frame's time
        // rounded.
        color.a = 1f;
        loadingScreen.color = color;
        
        // Loads the scene right after the current one in build order, so the game scene must
        // follow this one.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
}
