// Stand-in for Stan's Assets' PreviewScreenUtil (example/preview utility shipped with their
// plugins): screen-space bounds of an object. Only the static helper the scripts call is here.
using UnityEngine;

public class PreviewScreenUtil : MonoBehaviour
{
    // The object's Renderer world bounds projected by the main camera into a screen-pixel Rect,
    // y measured down from the top (flipped with Screen.height). default(Rect) when the object
    // has no Renderer or there is no main camera.
    public static Rect getObjectBounds(GameObject obj)
    {
        if (obj == null)
        {
            return default(Rect);
        }
        Renderer renderer = obj.GetComponent<Renderer>();
        Camera camera = Camera.main;
        if (renderer == null || camera == null)
        {
            return default(Rect);
        }

        Bounds bounds = renderer.bounds;
        Vector3 min = bounds.min;
        Vector3 max = bounds.max;
        float left = float.MaxValue;
        float right = float.MinValue;
        float bottom = float.MaxValue;
        float top = float.MinValue;
        // Project all eight corners so rotated or perspective views are covered.
        for (int i = 0; i < 8; ++i)
        {
            Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
            Vector3 screen = camera.WorldToScreenPoint(corner);
            left = System.Math.Min(left, screen.x);
            right = System.Math.Max(right, screen.x);
            bottom = System.Math.Min(bottom, screen.y);
            top = System.Math.Max(top, screen.y);
        }
        return new Rect(left, Screen.height - top, right - left, top - bottom);
    }
}
