/*
 * Shows frame time and frame rate twice: once from an exponentially smoothed delta, and once
 * further averaged over a rolling buffer and eased toward that average. Update maintains
 * deltaTime, and OnGUI converts it, feeds both queues through UpdateBuffer, lerps the smoothed
 * values and writes both texts.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class FPSCounter : MonoBehaviour {
  private float deltaTime;

  [Header("Average Calculation")]
  [SerializeField] private bool calculateAverageAndSmoothe = true;
  [SerializeField] private int frameBufferSize = 60;
  [SerializeField] private float fpsSmoothingSpeed = 1f;
  [SerializeField] private float msecSmoothingSpeed = 1f;

  private Queue<float> fpsBuffer = new Queue<float>();
  private Queue<float> msecBuffer = new Queue<float>();

  [Header("Display")]
  [SerializeField] private TextMeshProUGUI textObject;
  [SerializeField] private TextMeshProUGUI textObjectSmoothed;

  private float smoothedFPS;
  private float smoothedMsec;

  private float averageFPS;
  private float averageMsec;


  private void Start() {
  }

  private void Update() {
    // Moves 10% of the way toward the latest unscaled delta each frame; e.g. a value of 0.020
    // followed by a 0.030 frame gives 0.021.
    deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
  }

  private void OnGUI() {
    float msec = deltaTime * 1000.0f;
    float fps = 1.0f / deltaTime;
    string fpsText = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);

    // OnGUI can run more than once per frame, so each run adds its own sample to the buffers.
    UpdateBuffer(fps, msec);

    // The lerp factor is deltaTime times the speed, so at 0.016 seconds and speed 1 each call
    // closes 1.6% of the gap to the average.
    smoothedMsec = calculateAverageAndSmoothe ? Mathf.Lerp(smoothedMsec, averageMsec, deltaTime * msecSmoothingSpeed) : msec;
    smoothedFPS = calculateAverageAndSmoothe ? Mathf.Lerp(smoothedFPS, averageFPS, deltaTime * fpsSmoothingSpeed) : fps;

    string smoothedText = string.Format("{0:0.0} ms ({1:0.} fps)", smoothedMsec, smoothedFPS);

    textObject.text = fpsText;
    textObjectSmoothed.text = smoothedText;
  }

  private void UpdateBuffer(float fps, float msec) {
    if (calculateAverageAndSmoothe) {
      fpsBuffer.Enqueue(fps);
      msecBuffer.Enqueue(msec);

      // With one enqueue per call, a single dequeue holds each queue at frameBufferSize samples.
      if (fpsBuffer.Count > frameBufferSize) {
        fpsBuffer.Dequeue();
      }

      if (msecBuffer.Count > frameBufferSize) {
        msecBuffer.Dequeue();
      }

      averageFPS = CalculateAverage(fpsBuffer);
      averageMsec = CalculateAverage(msecBuffer);
    }
    else {
      averageFPS = fps;
      averageMsec = msec;
    }
  }

  public void ResetBuffer() {
    msecBuffer.Clear();
    fpsBuffer.Clear();
  }

  private float CalculateAverage(Queue<float> buffer) {
    float sum = 0;
    foreach (float value in buffer) {
      sum += value;
    }
    // The count is never zero here, since UpdateBuffer enqueues just before calling this.
    return sum / buffer.Count;
  }
}
