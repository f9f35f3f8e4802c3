/*
 * Turns the Animator off while the object is off-screen or disabled. On becoming visible, the
 * object enables the Animator only if the main camera's orthographic size is within maxCameraSize.
 */
using UnityEngine;

public class animatorController : MonoBehaviour
{
    Animator animator;
    Camera camera;
    public float maxCameraSize = 100f;

    void Start()
    {
        animator = GetComponent<Animator>();
        camera = GameObject.Find("Main Camera").GetComponent<Camera>();
    }


    void OnBecameVisible()
    {
        if (camera)
        {
            // When the camera is zoomed out past the limit, the scale is reset to one and the
            // animation stays off.
            if (camera.orthographicSize > maxCameraSize)
            {
                transform.localScale = Vector3.one;
                if (animator)
                    animator.enabled = false;
            }
            else
                if (animator)
                    animator.enabled = true;
        }
    }

    void OnBecameInvisible()
    {
        if (animator)
            animator.enabled = false;
    }

    void destroyAnimator()
    {
        if (animator)
            Destroy(animator);
    }

    void OnDisable()
    {
        if (animator)
            animator.enabled = false;
    }
}
