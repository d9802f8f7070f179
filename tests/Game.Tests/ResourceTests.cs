/*
 * Checks that the resource manager delivers assets by URL on a later frame, shares one asset per
 * URL, reports failures, and frees textures only as disposal allows. A second test starts the game
 * and checks that the home model fills a hair slot from an image on disk and empties the slots
 * that have none.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using Xunit;

public class ResourceTests : GameTest
{
    [Fact]
    public void AUrlIsLoadedOnALaterFrameAndHandsBackTheSameAssetUntilDisposed()
    {
        WriteImage("Model/0.png", 4, 2);
        ResManager.Asset first = null, second = null, failed = null;
        ResManager.Instance.LoadAsset(new ResManager.Asset("Model/0.png"), a => first = a);
        // The load callback is not invoked within the call itself, so the asset only arrives after
        // frames run.
        Assert.Null(first);
        EngineRunner.RunFrames(2);
        ResManager.Instance.LoadAsset(new ResManager.Asset("Model/0.png", ResManager.AssetType.Texture), a => second = a);
        // A URL with no file behind it goes to the third argument, the failure callback, which
        // receives the asset with its URL.
        ResManager.Instance.LoadAsset(new ResManager.Asset("Model/1.png"), a => { }, a => failed = a);
        EngineRunner.RunFrames(2);

        // The second request, with an explicit texture type, gets back the same object as the
        // first, and that asset's sprite is built on its own texture.
        Assert.Same(first, second);
        Assert.Equal(4, first.texture.width);
        Assert.Same(first.texture, first.sprite.texture);
        Assert.Equal("Model/1.png", failed.url);

        // A cached asset survives a plain DisposeAll; only DisposeAll(true) releases its texture.
        first.cached = true;
        ResManager.Instance.DisposeAll();
        Assert.NotNull(first.texture);
        ResManager.Instance.DisposeAll(true);
        Assert.Null(first.texture);
    }

    [Fact]
    public void HomeModelTakesTheHairImagesThatExistAndEmptiesTheOtherSlots()
    {
        // Only the long back-hair image exists, 8 by 4, so only that slot has anything to load.
        WriteImage("Model/Fragment/hair_b/long/0.png", 8, 4);
        Launch();
        EngineRunner.RunSeconds(3f);
        SkeletonAnimation model = GameObject.Find("SceneHome").GetComponent<SceneHomeManager>()._canvasController._modelCenter;
        Skeleton skeleton = model.GetComponent<ModelClothHandler>()._spineSkinHandler.GetComponent<SkeletonGraphic>().Skeleton;

        var hair = (RegionAttachment)skeleton.FindSlot("xj3_hair_b").Attachment;
        Assert.Equal("ok/hair_b/ok", hair.Name);
        // The atlas page width of 8 shows that the attachment uses the written image.
        Assert.Equal(8, ((AtlasRegion)hair.RendererObject).page.width);
        // Slots whose images are absent are left with no attachment rather than keeping a default.
        Assert.Null(skeleton.FindSlot("xj3_hair_l").Attachment);
        Assert.Null(skeleton.FindSlot("ok/dress").Attachment);

        // The same images again keep the loaded hair in its slot.
        model.GetComponent<ModelClothHandler>().InitHome();
        EngineRunner.RunFrames(2);
        Assert.Equal(8, ((AtlasRegion)((RegionAttachment)skeleton.FindSlot("xj3_hair_b").Attachment).RendererObject).page.width);
        AssertNoError();
    }
}
