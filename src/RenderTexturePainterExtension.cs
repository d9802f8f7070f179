using DG.Tweening;
using UnityEngine;


public static class RenderTexturePainterExtension
{
    public static void SetSpriteRendererToSourceTexture(this RenderTexturePainter painter)
    {
        //  Take the sprite renderer's image as the source, then destroy the renderer
        SpriteRenderer sr = painter.GetComponent<SpriteRenderer>();
        if (null == sr)
        {
            return;
        }
        //  Setting the source texture
        if (null == painter.sourceTexture)
        {
            // The renderer must already hold a sprite here, since a missing one fails on this
            // read.
            painter.sourceTexture = sr.sprite.texture;
            //          Show the source if the renderer was visible
            if (sr.enabled)
            {
                painter.isShowSource = true;
            }
        }
        // The renderer is removed even when a source texture was already set, so the sprite never
        // draws over the surface.
        GameObject.DestroyImmediate(sr);
        // Init runs last so it sees the final source texture and show flag.
        painter.Init();
    }
    public static void ResetPainter(this RenderTexturePainter painter)
    {
       painter.ShowScribbleComplete();
    }
}
