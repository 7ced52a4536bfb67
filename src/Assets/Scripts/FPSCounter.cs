/*
 * Shows a frame rate by counting the frames that pass in each frequency-second window of real time
 * and writing the rounded rate to a label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour {

    public Text fps_txt;
    public float frequency = 0.5f;

    public int FramesPerSec { get; protected set; }
    void Start()
    {
        StartCoroutine(FPS());
    }
    IEnumerator FPS()
    {
        for (; ; )
        {
            // Capture frame-per-second
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;
            yield return new WaitForSeconds(frequency);
            // Real time is used, so Time.timeScale does not affect the reading; for example 30
            // frames in 0.5 s gives 60 fps.
            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            // Display it
            FramesPerSec = Mathf.RoundToInt(frameCount / timeSpan);
            fps_txt.text = FramesPerSec.ToString() + " fps";
        }
    }
}
