/*
 * Swaps the image in a Spine slot at runtime for a texture loaded through ResManager. Start takes
 * the skeleton from a SkeletonGraphic with the UI/Default shader, or else a SkeletonAnimation with
 * Sprites/Default, so it must run before UpdateSlotImage. On a successful load the slot is set to
 * the named attachment, which is then replaced by a clone that draws the whole new texture with
 * its own material. One loaded asset per slot stays cached until it is replaced or a later load
 * fails.
 */
using System.Collections.Generic;
using Spine;
using Spine.Unity;

using UnityEngine;

public class SpineSkinHandler : MonoBehaviour
{
	private Skeleton _skeleton;

	private string _shaderName;

	/// <summary>
	/// Keyed by slot name; holds the asset now shown in that slot so it can be released when
	/// replaced.
	/// </summary>
	private Dictionary<string, ResManager.Asset> _dicCachedAsset = new Dictionary<string, ResManager.Asset>();

	private void Start()
	{
		if (base.GetComponent<SkeletonGraphic>())
		{
			_skeleton = base.GetComponent<SkeletonGraphic>().Skeleton;
			_shaderName = "UI/Default";
		}
		else if (base.GetComponent<SkeletonAnimation>())
		{
			_skeleton = base.GetComponent<SkeletonAnimation>().Skeleton;
			_shaderName = "Sprites/Default";
		}
	}

	public void UpdateSlotImage(string slotName, string attachmentName, string resUrl)
	{
		ResManager.Instance.LoadAsset(new ResManager.Asset(resUrl, ResManager.AssetType.Texture), delegate(ResManager.Asset loadedAsset)
		{
			if (null != loadedAsset.texture)
			{
				if (_dicCachedAsset.ContainsKey(slotName))
				{
					ResManager.Asset asset = _dicCachedAsset[slotName];
					// Same url already shown: the slot is left unchanged, and the newly loaded
					// asset is neither cached nor kept here.
					if (asset.url == resUrl)
					{
						return;
					}
					// The previous asset is marked uncached before DisposeAsset, then dropped from
					// the map.
					asset.cached = false;
					ResManager.Instance.DisposeAsset(asset);
					_dicCachedAsset.Remove(slotName);
				}
				_dicCachedAsset[slotName] = loadedAsset;
				// The named attachment is set first so the clone below copies its geometry.
				_skeleton.SetAttachment(slotName, attachmentName);
				Material material = CreateAttachmentByTexture(_skeleton.FindSlot(slotName), loadedAsset.texture);
				material.mainTexture = loadedAsset.texture;
				loadedAsset.cached = true;
			}
		}, delegate
		{
			// On a failed load the slot is emptied and any cached asset for it is released.
			_skeleton.SetAttachment(slotName, null);
			if (_dicCachedAsset.ContainsKey(slotName))
			{
				ResManager.Asset asset = _dicCachedAsset[slotName];
				asset.cached = false;
				ResManager.Instance.DisposeAsset(asset);
				_dicCachedAsset.Remove(slotName);
			}
		});
	}

	private AtlasRegion CreateRegion(Texture2D texture)
	{
		// One unrotated region covering the full texture on a page of the same size, clamped at
		// the edges.
		AtlasRegion atlasRegion = new AtlasRegion();
		atlasRegion.width = texture.width;
		atlasRegion.height = texture.height;
		atlasRegion.originalWidth = texture.width;
		atlasRegion.originalHeight = texture.height;
		atlasRegion.rotate = false;
		atlasRegion.page = new AtlasPage();
		atlasRegion.page.name = texture.name;
		atlasRegion.page.width = texture.width;
		atlasRegion.page.height = texture.height;
		atlasRegion.page.uWrap = TextureWrap.ClampToEdge;
		atlasRegion.page.vWrap = TextureWrap.ClampToEdge;
		return atlasRegion;
	}

	public Material CreateAttachmentByTexture(Slot slot, Texture2D texture)
	{
		if (slot == null)
		{
			return null;
		}
		if (slot.Attachment is RegionAttachment)
		{
			return CreateRegionAttachmentByTexture(slot, texture);
		}
		if (slot.Attachment is MeshAttachment)
		{
			return CreateMeshAttachmentByTexture(slot, texture);
		}
		// Null for a null slot or for an attachment that is neither a region nor a mesh.
		return null;
	}

	public Material CreateRegionAttachmentByTexture(Slot slot, Texture2D texture)
	{
		RegionAttachment regionAttachment = slot.Attachment as RegionAttachment;
		if (regionAttachment == null || null == texture)
		{
			return null;
		}
		RegionAttachment regionAttachment2 = new RegionAttachment(regionAttachment.Name);
		regionAttachment2.RendererObject = CreateRegion(texture);
		regionAttachment2.Width = regionAttachment.Width;
		regionAttachment2.Height = regionAttachment.Height;
		regionAttachment2.offset = regionAttachment.offset;
		regionAttachment2.Path = regionAttachment.Path;
		regionAttachment2.X = regionAttachment.X;
		regionAttachment2.Y = regionAttachment.Y;
		regionAttachment2.Rotation = regionAttachment.Rotation;
		regionAttachment2.ScaleX = regionAttachment.ScaleX;
		regionAttachment2.ScaleY = regionAttachment.ScaleY;
		// UVs span the whole texture, since the region is the full texture.
		regionAttachment2.SetUVs(0f, 1f, 1f, 0f, false);
		Material material = new Material(Shader.Find(_shaderName));
		material.mainTexture = texture;
		(regionAttachment2.RendererObject as AtlasRegion).page.rendererObject = material;
		slot.Attachment = regionAttachment2;
		return material;
	}

	public Material CreateMeshAttachmentByTexture(Slot slot, Texture2D texture)
	{
		MeshAttachment meshAttachment = slot.Attachment as MeshAttachment;
		if (meshAttachment == null || null == texture)
		{
			return null;
		}
		MeshAttachment meshAttachment2 = new MeshAttachment(meshAttachment.Name);
		meshAttachment2.RendererObject = CreateRegion(texture);
		meshAttachment2.Path = meshAttachment.Path;
		// Geometry comes from the old mesh; region bounds of 0 to 1 make UpdateUVs map the stored
		// RegionUVs onto the whole new texture.
		meshAttachment2.Bones = meshAttachment.Bones;
		meshAttachment2.Edges = meshAttachment.Edges;
		meshAttachment2.Triangles = meshAttachment.Triangles;
		meshAttachment2.Vertices = meshAttachment.Vertices;
		meshAttachment2.WorldVerticesLength = meshAttachment.WorldVerticesLength;
		meshAttachment2.HullLength = meshAttachment.HullLength;
		meshAttachment2.RegionRotate = false;
		meshAttachment2.RegionU = 0f;
		meshAttachment2.RegionV = 1f;
		meshAttachment2.RegionU2 = 1f;
		meshAttachment2.RegionV2 = 0f;
		meshAttachment2.RegionUVs = meshAttachment.RegionUVs;
		meshAttachment2.UpdateUVs();
		Material material = new Material(Shader.Find(_shaderName));
		material.mainTexture = texture;
		(meshAttachment2.RendererObject as AtlasRegion).page.rendererObject = material;
		slot.Attachment = meshAttachment2;
		return material;
	}
}
