/*
 * Checks that saving a target object as a PNG blends its enabled sprite layers by alpha and sizes
 * the image either as asked or from the first layer. Layer builds solid-colour sprites under a
 * parent, and Saved reads the written tmp_ file back for checking.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SavePictureTests : GameTest
{
    /// <summary>
    /// Builds a size by size texture of one colour and wraps it in a sprite with a centred pivot on
    /// a new renderer under parent.
    /// </summary>
    static Transform Layer(string name, Transform parent, Color color, int size = 2)
    {
        var texture = new Texture2D(size, size);
        texture.SetPixels(Enumerable.Repeat(color, size * size).ToArray());
        SpriteRenderer layer = Make<SpriteRenderer>(name, parent, Vector3.zero);
        layer.sprite = Sprite.Create(texture, new Rect(0, 0, size, size), new Vector2(0.5f, 0.5f));
        return layer.transform;
    }

    Texture2D Saved(string name)
    {
        // The 1 by 1 size is a placeholder: LoadImage replaces it with the PNG's own size, and the
        // assert fails the test if decoding fails.
        var image = new Texture2D(1, 1);
        Assert.True(image.LoadImage(File.ReadAllBytes(Path.Combine(DataPath, "tmp_" + name + ".png"))));
        return image;
    }

    [Fact]
    public void ATargetIsSavedAsItsEnabledLayersBlendedByAlpha()
    {
        Transform target = Layer("Target", null, new Color(1f, 0f, 0f, 1f));
        Layer("Over", target, new Color(0f, 0f, 1f, 0.5f));
        Layer("Hidden", target, new Color(0f, 1f, 0f, 1f)).GetComponent<SpriteRenderer>().enabled = false;
        Make<RenderTexturePainter>("Unpainted", target, Vector3.zero);

        GameManager.Instance.SaveTargetAsPNG(target, "sized", new Vector2(4, 4));
        GameManager.Instance.SaveTargetAsPNG(target, "unsized", Vector2.zero);

        Texture2D sized = Saved("sized"), unsized = Saved("unsized");
        // A requested size of 4 by 4 is used as given, while Vector2.zero keeps the 2 by 2 source
        // size.
        Assert.Equal(new[] { 4, 4, 2, 2 }, new[] { sized.width, sized.height, unsized.width, unsized.height });
        foreach (Color c in sized.GetPixels())
        {
            // Red over half-blue gives red and blue at 0.5 with alpha 0.75; green stays 0, showing
            // that the disabled layer and the unpainted painter add nothing.
            Assert.Equal(0.5f, c.r, 2);
            Assert.Equal(0f, c.g, 2);
            Assert.Equal(0.5f, c.b, 2);
            Assert.Equal(0.75f, c.a, 2);
        }
        // Every pixel is the same colour, so any pixel of one image matches any pixel of the
        // other.
        Assert.Equal(sized.GetPixels()[0], unsized.GetPixels()[3]);

        // Kept at the source size, a smaller layer is stretched over the first layer's size.
        Layer("Dot", target, new Color(0f, 1f, 0f, 1f), 1);
        GameManager.Instance.SaveTargetAsPNG(target, "dot", Vector2.zero);
        // The opaque green layer is blended last and covers the earlier layers on every pixel.
        Assert.All(Saved("dot").GetPixels(), c => Assert.Equal(new Color(0f, 1f, 0f, 1f), c));
    }
}
