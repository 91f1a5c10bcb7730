/*
 * While this component is enabled the frame rate target is menuFps, or the display refresh rate
 * under VSync; when it is disabled, except during quit, the game's FpsLimit or refresh rate from
 * Configuration is restored.
 */
using UnityEngine;

namespace TeldaLin
{
    public class MenuFps : MonoBehaviour
{
    public int menuFps = 60;
    public double delay = 5;
    public bool running = true;
    private bool terminated = false;
    private void Start()
    {
        setMenuFrameRate();
    }

    private void OnEnable()
    {
        setMenuFrameRate();
    }

    void setMenuFrameRate()
    {
        Debug.Log("setMenuFrameRate");
        Application.targetFrameRate = Configuration.instance.config.graphics.VSync ? (int)Screen.mainWindowDisplayInfo.refreshRate.value : menuFps;
    }

    void setGameFrameRate()
    {
        Debug.Log("setGameFrameRate");
        Application.targetFrameRate = Configuration.instance.config.graphics.VSync ? (int)Screen.mainWindowDisplayInfo.refreshRate.value : Configuration.instance.config.graphics.FpsLimit;
    }

    private void OnApplicationQuit()
    {
        // Unity calls OnDisable after this during quit, so the flag makes it skip resetting the
        // frame rate.
        terminated = true;
    }

    private void OnDisable()
    {
        if(!terminated)
            setGameFrameRate();
    }
}
}
