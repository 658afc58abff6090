/*
 * Keeps the first instance alive across scene loads and destroys the whole object of any later
 * copy in Awake.
 */
using UnityEngine;

public class CameraSingletonManager : MonoBehaviour
{
    //Variables
    private static CameraSingletonManager instance;

    //Do Not Destroy Instance
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else
        {
            Destroy(gameObject);
        } 
    }
}
