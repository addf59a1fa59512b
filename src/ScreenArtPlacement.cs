/*
 * Moves a GameObject or Transform to one of nine screen anchors, optionally inset by a pixel
 * offset and seen through a given camera. Every public overload only fills in the defaults,
 * Vector2.zero for the offset and Camera.main for the camera, and forwards to DoScreenPlacement.
 * That method turns the chosen screen point into a world point at the target's current depth from
 * the camera and assigns it to the transform's position.
 */
using UnityEngine;

/// <summary>
/// Nine anchors as a 3×3 grid, read row by row from the top.
/// </summary>
public enum ScreenPosition
{
    UpperLeft,
    UpperMiddle,
    UpperRight,
    Left,
    Middle,
    Right,
    LowerLeft,
    LowerMiddle,
    LowerRight
}

public static class ScreenPlacementExtension
{
    /// <summary>
    /// Camera.main is null when no camera is tagged MainCamera, and DoScreenPlacement would then
    /// throw on renderingCamera.transform.
    /// </summary>
    public static void ScreenPlacement(this GameObject target, ScreenPosition position)
    {
        target.transform.DoScreenPlacement(position, Vector2.zero, Camera.main);
    }

    public static void ScreenPlacement(this GameObject target, ScreenPosition position, Camera renderingCamera)
    {
        target.transform.DoScreenPlacement(position, Vector2.zero, renderingCamera);
    }

    public static void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge)
    {
        target.transform.DoScreenPlacement(position, pixelsFromEdge, Camera.main);
    }

    public static void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera)
    {
        target.transform.DoScreenPlacement(position, pixelsFromEdge, renderingCamera);
    }

    public static void ScreenPlacement(this Transform target, ScreenPosition position)
    {
        // On a Transform, target.transform is the same Transform, so these overloads behave
        // exactly like the GameObject ones.
        target.transform.DoScreenPlacement(position, Vector2.zero, Camera.main);
    }

    public static void ScreenPlacement(this Transform target, ScreenPosition position, Camera renderingCamera)
    {
        target.transform.DoScreenPlacement(position, Vector2.zero, renderingCamera);
    }

    public static void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge)
    {
        target.transform.DoScreenPlacement(position, pixelsFromEdge, Camera.main);
    }

    public static void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera)
    {
        target.transform.DoScreenPlacement(position, pixelsFromEdge, renderingCamera);
    }

    private static void DoScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera)
    {
        Vector3 newPos = Vector3.zero;
        // ScreenToWorldPoint takes z as distance from the camera; for a camera looking down +z at
        // z -10 and a target at z 0 this is 10, so the target keeps its z.
        float zDistanceToCamera = -renderingCamera.transform.position.z + target.position.z;

        // A value outside the nine cases leaves newPos at Vector3.zero, moving the target to the
        // world origin.
        switch (position)
        {
            case ScreenPosition.UpperLeft:
                // Offsets push inward from edges: on an 800×600 screen, UpperRight with (20, 10)
                // maps to screen point (780, 590).
                newPos = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, zDistanceToCamera));
                break;

            case ScreenPosition.UpperMiddle:
                // Screen.width / 2 is integer division, so an odd width such as 801 centres at
                // 400; a positive x moves right of centre.
                newPos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2 + pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, zDistanceToCamera));
                break;

            case ScreenPosition.UpperRight:
                newPos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, Screen.height - pixelsFromEdge.y, zDistanceToCamera));
                break;

            case ScreenPosition.Left:
                // In the middle row a positive y moves down, while in the lower row it moves up.
                newPos = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, Screen.height / 2 - pixelsFromEdge.y, zDistanceToCamera));
                break;

            case ScreenPosition.Middle:
                newPos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2 + pixelsFromEdge.x, Screen.height / 2 - pixelsFromEdge.y, zDistanceToCamera));
                break;

            case ScreenPosition.Right:
                newPos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, Screen.height / 2 - pixelsFromEdge.y, zDistanceToCamera));
                break;

            case ScreenPosition.LowerLeft:
                newPos = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x, pixelsFromEdge.y, zDistanceToCamera));
                break;

            case ScreenPosition.LowerMiddle:
                newPos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2 + pixelsFromEdge.x, pixelsFromEdge.y, zDistanceToCamera));
                break;

            case ScreenPosition.LowerRight:
                newPos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x, pixelsFromEdge.y, zDistanceToCamera));
                break;
        }
        target.transform.position = newPos;
    }
}
