/*
 * Draws a line between two splines. Each of the resolution points blends the same spline parameter
 * on both splines, weighted by progress. The line is rebuilt when progress changes and on editor
 * validation.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.Splines;

public class SplineLineAnimate : MonoBehaviour
{
    public int resolution = 100;
    [RangeSlider(0, 1)] public float progress;

    public Vector3[] positions;
    [SerializeField] private SplineContainer spline1;
    [SerializeField] private SplineContainer spline2;
    [SerializeField] private LineRenderer lineRenderer;

    /// <summary>
    /// Starts at -1, outside the 0–1 slider range, so the first Update always draws.
    /// </summary>
    float oldProgress = -1;

    void Awake()
    {
        positions = new Vector3[resolution];
    }

    void OnValidate()
    {
        if(spline1 != null && spline2 != null && lineRenderer !=null)
        {
            // Reallocated here because resolution may have changed in the inspector.
            positions = new Vector3[resolution];
            UpdateLine();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(progress != oldProgress)
        {
            UpdateLine();
            oldProgress = progress;
        }
    }

    void UpdateLine()
    {
        lineRenderer.positionCount = resolution;
        for (int i = 0; i < resolution; i++)
        {
            // The parameter runs from 0 to 1 inclusive; with resolution 100, point 99 gets t =
            // 99/99 = 1.
            var t = (float)i / (resolution - 1);
            positions[i] = Vector3.Lerp(spline1.EvaluatePosition(t), spline2.EvaluatePosition(t), progress);
        }

        lineRenderer.SetPositions(positions);
    }
}
