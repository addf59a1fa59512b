using UnityEngine;


//====================================================
// Custom Sprite & Color Extension Methods
//----------------------------------------------------
// Use these by calling sprite.FunctionName(params);
public static class ExtensionsSprite
{
    /// <summary>
    /// Sets the alpha of the sprite renderer
    /// </summary>
    /// <param name="sprite">SpriteRenderer</param>
    /// <param name="a">Desired alpha</param>
    public static void SetSpecialAlpha(this SpriteRenderer sprite, float a)
    {
        // Copy, change and reassign: Color is a struct, so assigning sprite.color.a directly would
        // not compile.
        Color c = sprite.color;
        c.a = a;
        sprite.color = c;
    }

    /// <summary>
    /// Sets the blue color variable of the sprite renderer
    /// </summary>
    public static void SetSpecialBrightness(this SpriteRenderer sprite, float brightness)
    {
        // Only the blue channel takes the brightness; the other channels keep their values.
        Color c = sprite.color;
        c.b = brightness;
        sprite.color = c;
    }
    /// <summary>
    /// Sets the red color variable of the sprite renderer
    /// </summary>
    public static void SetSpecialRamp(this SpriteRenderer sprite, float ramp)
    {
        // Only the red channel takes the ramp value; the other channels keep their values.
        Color c = sprite.color;
        c.r = ramp;
        sprite.color = c;
    }
}
