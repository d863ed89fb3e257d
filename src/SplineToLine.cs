/*
 * Samples a spline at evenly spaced parameter values and feeds the points to a line renderer, at
 * start and whenever inspector values change.
 */
using UnityEngine;
using UnityEngine.Splines;

public class SplineToLine : MonoBehaviour {
    [SerializeField] private SplineContainer spline = null;
    [SerializeField] private LineRenderer lineRenderer = null;
    public int resolution = 100;
    private int oldres;

    public Vector3[] positions;

    private void OnValidate() //debug
    {
        if (spline != null && lineRenderer != null) {
            // Reallocated so the array length matches the current resolution before sampling.
            positions = new Vector3[resolution];
            UpdateLine();
        }
    }

    private void Start() {
        oldres = resolution;
        positions = new Vector3[resolution];
        
        
        // Components on the same object replace any inspector-assigned references.
        spline = GetComponent<SplineContainer>();
        lineRenderer = GetComponent<LineRenderer>();
        UpdateLine();
    }

    void UpdateLine() {
        lineRenderer.positionCount = resolution;
        for (int i = 0; i < resolution; i++) {
            // t runs from 0 to 1 inclusive; with resolution 100, i = 1 gives about 0.0101 and i =
            // 99 gives exactly 1.
            float t = (float)i / (resolution - 1);
            positions[i] = spline.EvaluatePosition(t);
        }

        lineRenderer.SetPositions(positions);
    }
}
