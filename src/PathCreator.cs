using UnityEngine;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using DG.Tweening;
using EduUtils.Events;
using EduUtils.Common;

/// <summary>
/// Code to visualize the navigational path. Like Paint brushstrokes.
/// Also custom grayscale shader mod.
/// Draggable targets added by LineDragger.cs
/// </summary>
[ExecuteInEditMode]
public class PathCreator : MonoBehaviour {
	public Transform startObject;
    public Transform[] IntermediateObject;
    public Transform endObject;

    //Renders actual path
    public LineRenderer pathRenderer;
    /// <summary>
    /// Also acts in the editor, since the class runs in edit mode.
    /// </summary>
    public bool genPath;

    /// <summary>
    /// Disable path generation when playing
    /// </summary>
    public void Awake()
    {
        if (Application.isPlaying)
        {
            // Only in play mode. In the editor genPath keeps its inspector value, so the preview
            // can be drawn while editing.
            genPath = false;
        }
    }

    public void Update()
    {
        if (genPath && startObject != null && endObject != null)
        {
            Vector3[] pathToDraw = getEditorPath();

            if (pathToDraw != null)
            {
                pathRenderer.SetVertexCount(pathToDraw.Length);
                pathRenderer.SetPositions(pathToDraw);
            }
        }
    }

    /// <summary>
    /// Add grayscale shaders on intermediate objects
    /// </summary>
    public void setGrayscale()
    {
        foreach (Transform waypoint in IntermediateObject)
        {
            waypoint.gameObject.AddComponent<_2dxFX_GrayScale>();
        }
    }

    /// <summary>
    /// Get simulated path
    /// </summary>
    /// <returns></returns>
    Vector3[] getEditorPath()
    {
        //Generate tween animation from path
        Tweener pathDraw = transform.DOPath(getRealPath(), 0, DG.Tweening.PathType.CatmullRom, DG.Tweening.PathMode.TopDown2D, 20).Pause();
        // Builds the path data so PathGetPoint works on a paused, zero-length tween.
        pathDraw.ForceInit();

        //Manually plot resolutions, alongside the way points
        List<Vector3> plotPoints = new List<Vector3>();
        float plotRes = 300;
        for (int i = 0; i <= plotRes; i++)
        {
            // t runs from 0 to 1 in 300 steps, giving 301 points. For example, i = 150 gives
            // (150*100/300)/100 = 0.5.
            float t = (i * 100f / plotRes) / 100;
            Vector3 point = pathDraw.PathGetPoint(t);
            // Puts the drawn line at z = -1, off the z = 0 plane the waypoints are dragged on.
            point.z = -1;
            plotPoints.Add(point);
        }
        // Kill(false) drops the helper tween without completing it, so this transform is not moved
        // along the path.
        pathDraw.Kill(false);
        return plotPoints.ToArray();
    }
    /// <summary>
    /// Gather the points in real time
    /// </summary>
    /// <returns></returns>
    public Vector3[] getRealPath()
    {
        List<Vector3> plotPoints = new List<Vector3>();
        //Set start point position to own position
        gameObject.transform.position = startObject.transform.position;
        foreach (Transform waypoint in IntermediateObject)
        {
            plotPoints.Add(waypoint.position);
        }
        plotPoints.Add(endObject.position);
        return plotPoints.ToArray();
    }
}
