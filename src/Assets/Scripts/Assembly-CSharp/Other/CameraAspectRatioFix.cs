/*
 * Resizes the camera viewport rectangle so the rendered picture keeps a centered 16:9 shape on any
 * screen, adding bars top and bottom or left and right.
 */
using UnityEngine;

public class CameraAspectRatioFix : MonoBehaviour
{
    void Start()
    {
        Adjust();
    }

    public void Adjust()
    {
        Camera cam = GetComponent<Camera>();

        float targetAspect = 16f / 9f;
        // This value is the screen aspect relative to 16:9. For example, 4:3 gives 0.75, so the
        // viewport is 75% tall with 12.5% bars above and below.
        float currentAspect = (float)Screen.width / Screen.height / targetAspect;

        if (currentAspect < 1.0)
        {
            Rect rect = cam.rect;
            rect.width = 1.0f;
            rect.height = currentAspect;
            rect.x = 0;
            rect.y = (1.0f - currentAspect) / 2.0f;
            cam.rect = rect;
        }
        else
        {
            float scale = 1.0f / currentAspect;

            Rect rect = cam.rect;
            rect.width = scale;
            rect.height = 1.0f;
            rect.x = (1.0f - scale) / 2.0f;
            rect.y = 0;
            cam.rect = rect;
        }
    }
}
