// Stand-in for two components of the third-party 2D sprite-effects package (shader effects).
// Rendering is not rebuilt: the components only hold their setting, so a scene shows which
// sprites are greyed and which colour an effect gives.
using UnityEngine;

/// <summary>
/// Greys the sprite of its object while present.
/// </summary>
public class _2dxFX_GrayScale : MonoBehaviour
{
}

/// <summary>
/// Tints the sprite of its object with <see cref="_Color"/>.
/// </summary>
public class _2dxFX_Color : MonoBehaviour
{
    public Color _Color = Color.white;

    /// <summary>
    /// Applies a changed <see cref="_Color"/>; nothing is drawn here, so there is nothing to refresh.
    /// </summary>
    public void CallUpdate()
    {
    }
}
