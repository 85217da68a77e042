/*
 * Fades a logo in over the screen, holds it, fades it out and then destroys its own object. Update
 * changes alpha, or the state, through FadeIn, FadeWaiting and FadeOut. OnGUI draws the logo and
 * makes the switch to FadeWaiting, or finishes, when alpha leaves the 0 to 1 range.
 * FadeWaitingEvent fires when the fade-in ends, and FadeFinishEvent fires just before destruction.
 */
using System;

using UnityEngine;


public class SplashScreen : MonoBehaviour
{
    public enum LogoPositioning
    {
        Centered,
        Stretched,
    }

    /// <summary>
    /// Alpha change per second; at 0.3 both the fade-in and the fade-out take about 3.3 seconds.
    /// </summary>
    public float fadeSpeed = 0.3f;
    /// <summary>
    /// Seconds to hold the full logo after the fade-in, used only when waitForInput is false.
    /// </summary>
    public float waitTime = 0.5f;
    public Texture2D splashLogo;
    public LogoPositioning logoPositioning = LogoPositioning.Stretched;
    public bool waitForInput = false;
    public event EventHandler FadeWaitingEvent;
    public event EventHandler FadeFinishEvent;

    private Rect splashLogoPos;
    private Color splashColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
    private float timeFadingInFinished;
    private float alpha;
    /// <summary>
    /// Starts as FadeIn, the enum's default value.
    /// </summary>
    private FadeStatus status;
    
    private enum FadeStatus
    {
        FadeIn,
        FadeWaiting,
        FadeOut,
    } 
    
    
    private void Start()
    {
        // Centered reads splashLogo's size, so a logo must be assigned before Start; the rectangle
        // is computed once and does not follow later screen size changes.
        if (logoPositioning == LogoPositioning.Centered)
        {
            // For centered positioning we can already calculate the position of the logo.
            splashLogoPos.x = Screen.width * 0.5f - splashLogo.width * 0.5f;
            splashLogoPos.y = Screen.height * 0.5f - splashLogo.height * 0.5f;
            splashLogoPos.width = splashLogo.width;
            splashLogoPos.height = splashLogo.height;
        }
        else
        {
            // For stretched positioning the logo covers the whole screen.
            splashLogoPos.x = 0;
            splashLogoPos.y = 0;
            splashLogoPos.width = Screen.width;
            splashLogoPos.height = Screen.height;
        }

        // Keeps the splash alive across scene loads so the fade can finish.
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        switch (status)
        {
            case FadeStatus.FadeIn:
                alpha += fadeSpeed * Time.deltaTime;
                break;
            case FadeStatus.FadeWaiting:
                // Without waitForInput, the logo holds until waitTime seconds after the fade-in
                // ended; with it, any held key or mouse button starts the fade-out.
                if ((!waitForInput && Time.time >= timeFadingInFinished + waitTime) || (waitForInput && Input.anyKey))
                {
                    status = FadeStatus.FadeOut;
                }
                break;
            case FadeStatus.FadeOut:
                alpha += -fadeSpeed * Time.deltaTime;
                break;
        }
    }

    private void OnGUI()
    {
        // With no logo, nothing is drawn and no state switch ever happens.
        if (splashLogo != null)
        {
            splashColor.a = Mathf.Clamp01(alpha);
            // Keeps the current GUI tint and replaces only its alpha.
            splashColor.r = GUI.color.r;
            splashColor.g = GUI.color.g;
            splashColor.b = GUI.color.b;
            GUI.color = splashColor;
            GUI.DrawTexture(splashLogoPos, splashLogo);
            
            // Resetting alpha to 1 makes this fire once, because alpha no longer grows while
            // waiting.
            if (alpha > 1.0f)
            {
                status = FadeStatus.FadeWaiting;
                timeFadingInFinished = Time.time;
                alpha = 1.0f;
                
                if (FadeWaitingEvent != null)
                {
                    FadeWaitingEvent(this, new EventArgs());
                }
            }
            
            if (alpha < 0.0f)
            {
                alpha = 0.0f;

                if (FadeFinishEvent != null)
                {
                    FadeFinishEvent(this, new EventArgs());
                }

                // Destroying the GameObject ends both Update and OnGUI.
                Destroy(gameObject);
            }
        }
    }

    private void OnDrawGizmos()
    {
        // Editor-only marker: a half-transparent red unit cube at the object's position.
        Gizmos.color = new Color(1f, 0.0f, 0.0f, 0.5f);
        Gizmos.DrawCube(transform.position, new Vector3(1f, 1f, 1f));
    }
}
