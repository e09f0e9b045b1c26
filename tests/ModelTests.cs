/*
 * Checks the avatar model pipeline. It covers combining body, face and weapon slots into one
 * skinned mesh packed into a texture atlas, bounds transforms and skinned weapon meshes, and bone
 * records matched by name. It also covers bind poses, atlas sizing and overlay UV maps, rendering
 * overlays into an atlas texture through quads, and saving terrain data and applying it to a
 * Terrain. Tri builds one-triangle meshes whose positions, UVs, bone weights and bounds make each
 * combined result traceable by hand. Avatar builds named bone hierarchies for MainAvatar.
 */
using System;
using System.IO;
using UMAUtility;
using UnityEngine;
using Xunit;

public class ModelTests : EngineTest
{
	/// <summary>
	/// A pure translation along x, used as a distinct, recognizable bind pose.
	/// </summary>
	static Matrix4x4 At(float x) { return Matrix4x4.TRS(new Vector3(x, 0f, 0f), Quaternion.identity, Vector3.one); }

	/// <summary>A one-triangle mesh at x with bounds 2 wide around (cx, 2, 2).</summary>
	static Mesh Tri(float x, float cx, Vector2 uv, int[] bone0, params Matrix4x4[] bindposes)
	{
		// The vertices are (x,0,0), (x+1,0,0) and (x,1,0), with UVs 0, 1 and uv. bone0 gives each
		// vertex in order a single bone with weight 1; null leaves the mesh unskinned.
		Mesh m = new Mesh { name = "tri" + x };
		m.vertices = new[] { new Vector3(x, 0f, 0f), new Vector3(x + 1f, 0f, 0f), new Vector3(x, 1f, 0f) };
		m.normals = new[] { Vector3.forward, Vector3.forward, Vector3.forward };
		m.tangents = new[] { new Vector4(1f, 0f, 0f, 1f), new Vector4(1f, 0f, 0f, 1f), new Vector4(1f, 0f, 0f, 1f) };
		m.uv = new[] { Vector2.zero, Vector2.one, uv };
		m.triangles = new[] { 0, 1, 2 };
		if (bone0 != null) m.boneWeights = Array.ConvertAll(bone0, b => new BoneWeight { boneIndex0 = b, weight0 = 1f });
		m.bindposes = bindposes;
		m.bounds = new Bounds(new Vector3(cx, 2f, 2f), new Vector3(2f, 2f, 2f));
		return m;
	}

	[Fact]
	public void CombineMeshesPacksSlotsIntoTheAtlasWithTranslatedBones()
	{
		ModelSlot body = ScriptableObject.CreateInstance<ModelSlot>(), face = ScriptableObject.CreateInstance<ModelSlot>();
		body.mesh = Tri(0f, 2f, new Vector2(0.5f, 0.5f), new[] { 0, 1, 1 }, At(1f), At(2f));
		body.boneIndex = new[] { 5, 7 };
		body.rendererLocalBounds = new Bounds(new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 1f));
		face.mesh = Tri(2f, 4f, new Vector2(0.5f, 0.5f), new[] { 0, 1, 0 }, At(3f), At(4f));
		face.boneIndex = new[] { 7, 2 };
		face.rendererLocalBounds = new Bounds(new Vector3(0f, 2f, 0f), new Vector3(1f, 1f, 1f));
		WeaponSlot weapon = ScriptableObject.CreateInstance<WeaponSlot>();
		weapon.mesh = WeaponSlot.CreateSkinnedmesh(Tri(5f, 0f, Vector2.one, null), At(9f));
		weapon.parentBoneIndex = 9;
		ModelCombiner.CombineParams param = new ModelCombiner.CombineParams { body = body, face = face, weaponR = weapon };
		param.CalculateRect();

		Assert.Equal(new Rect(0, 0, 320, 512), body.atlasRect);
		Assert.Equal(new Rect(320, 384, 192, 128), face.atlasRect);
		Assert.Equal(new Rect(0, 384, 0, 0), weapon.atlasRect);
		Mesh dest = new Mesh();
		ModelCombiner.CombinedMesh combined = ModelCombiner.CombineMeshes(param, ref dest);

		Assert.Same(dest, combined.mesh);
		Assert.Equal(9, dest.vertexCount);
		// Vertices are appended in slot order body, face, weapon without being moved, so index 5
		// is the face's third vertex (2, 1, 0).
		Assert.Equal(new Vector3(2f, 1f, 0f), dest.vertices[5]);
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8 }, dest.triangles);
		// UVs are mapped into each slot's atlas rect over 512. Body vertex 2, uv (0.5, 0.5),
		// becomes (0 + 160, 0 + 256) / 512 = (0.3125, 0.5). Face vertex 5 becomes (320 + 96, 384 +
		// 64) / 512 = (0.8125, 0.875). Weapon vertex 7, uv (1, 1), falls in the empty rect at (0,
		// 384), giving (0, 0.75).
		Assert.Equal(new Vector2(0.3125f, 0.5f), dest.uv[2]);
		Assert.Equal(new Vector2(0.8125f, 0.875f), dest.uv[5]);
		Assert.Equal(new Vector2(0f, 0.75f), dest.uv[7]);
		// Slot bones 5, 7 | 7, 2 | 9 become 0, 1 | 1, 2 | 3, each bind pose taken once, in that order.
		Assert.Equal(new[] { 5, 7, 2, 9 }, combined.usedBones);
		// Body's local indices 0, 1, 1 mean bones 5, 7, 7, which become 0, 1, 1; face's 0, 1, 0
		// mean 7, 2, 7, which become 1, 2, 1; the weapon's 0 means 9, which becomes 3. Bone 7
		// keeps body's At(2), so face's At(3) is dropped and its At(4) serves bone 2.
		Assert.Equal(new[] { 0, 1, 1, 1, 2, 1, 3, 3, 3 }, Array.ConvertAll(dest.boneWeights, w => w.boneIndex0));
		Assert.Equal(new[] { At(1f), At(2f), At(4f), At(9f) }, dest.bindposes);
		Assert.Equal(9, dest.normals.Length);
		// These equal the union of the body bounds (1,1,1)–(3,3,3), the face bounds
		// (3,1,1)–(5,3,3) and the weapon triangle's vertex extent x 5–6, y 0–1, z 0.
		Assert.Equal(new Vector3(1f, 0f, 0f), dest.bounds.min);
		Assert.Equal(new Vector3(6f, 3f, 3f), dest.bounds.max);
		// localBound unites the renderer local bounds: body (−0.5,0,−0.5)–(0.5,2,0.5) and face
		// (−0.5,1.5,−0.5)–(0.5,2.5,0.5).
		Assert.Equal(new Vector3(-0.5f, 0f, -0.5f), combined.localBound.min);
		Assert.Equal(new Vector3(0.5f, 2.5f, 0.5f), combined.localBound.max);

		// With the third argument true, the local bound has extents of 5 on every axis.
		Assert.Equal(new Vector3(5f, 5f, 5f), ModelCombiner.CombineMeshes(param, ref dest, true).localBound.extents);
		// Combining again into the same mesh without the weapon leaves its vertices out.
		param.weaponR = null;
		// dest is reused; without the weapon it ends with the six body and face vertices and as
		// many weights.
		ModelCombiner.CombineMeshes(param, ref dest);
		Assert.Equal(6, dest.vertexCount);
		Assert.Equal(6, dest.boneWeights.Length);
		// A slot mesh without tangents cannot be copied.
		body.mesh.tangents = null;
		Assert.Throws<ArgumentException>(() => ModelCombiner.CombineMeshes(param, ref dest));
	}

	static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 1e-4f, expected + " != " + actual); }

	[Fact]
	public void SlotsTransformBoundsSkinWeaponsAndShowInfos()
	{
		Transform src = new GameObject("src").transform, dst = new GameObject("dst").transform;
		src.localRotation = Quaternion.Euler(0f, 90f, 0f);
		dst.localPosition = new Vector3(10f, 0f, 0f);
		// The result boxes the corners alone, away from the origin.
		Bounds b = ModelSlot.TransformBounds(new Bounds(new Vector3(1f, 0f, 0f), new Vector3(2f, 2f, 4f)), src, dst);
		// The corners span x 0..2, y −1..1 and z −2..2. The 90° turn about y maps (x, z) to (z,
		// −x), giving x −2..2 and z −2..0, and dst's offset of 10 shifts x to −12..−8.
		Near(new Vector3(-12f, -1f, -2f), b.min);
		Near(new Vector3(-8f, 1f, 0f), b.max);
		// A translation by 5 moves the unit box centre to (5,0,0).
		b = WeaponSlot.TransformBounds(new Bounds(Vector3.zero, Vector3.one), At(5f));
		Near(new Vector3(4.5f, -0.5f, -0.5f), b.min);
		// A rotated box grows to hold all eight corners.
		b = WeaponSlot.TransformBounds(new Bounds(Vector3.zero, Vector3.one), Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0f, 0f, 45f), Vector3.one));
		// Turned 45° about z, each of the x and y extents becomes 0.5·cos45 + 0.5·sin45 ≈ 0.7071,
		// while z stays 0.5.
		Near(new Vector3(0.7071f, 0.7071f, 0.5f), b.extents);

		Mesh plain = Tri(0f, 0f, Vector2.one, null);
		// CreateSkinnedmesh keeps geometry and UVs and binds every vertex to bone 0 with weight 1
		// under the one bind pose given.
		Mesh skinned = WeaponSlot.CreateSkinnedmesh(plain, At(3f));
		Assert.Equal(plain.vertices, skinned.vertices);
		Assert.Equal(plain.uv, skinned.uv);
		Assert.Equal(new[] { 0, 1, 2 }, skinned.triangles);
		Assert.All(skinned.boneWeights, w => { Assert.Equal(0, w.boneIndex0); Assert.Equal(1f, w.weight0); });
		Assert.Equal(new[] { At(3f) }, skinned.bindposes);

		ModelSlot slot = ScriptableObject.CreateInstance<ModelSlot>();
		slot.mesh = plain;
		// Without tangents and with uv2 set, ShowInfos is expected to log one submesh, normals and
		// "has uv1", but no tangent, color or "has uv2" line.
		plain.tangents = null;
		plain.uv2 = plain.uv;
		slot.ShowInfos();
		Assert.True(Logged("sub 1") && Logged("has normal") && Logged("has uv1"));
		Assert.False(Logged("has tangent") || Logged("has color") || Logged("has uv2"));
	}

	/// <summary>An avatar root with Bip01 (Spine (Head), Pelvis) and Render, children in the given order.</summary>
	static GameObject Avatar(params string[] paths)
	{
		// Each path is created under the node its prefix names, found from the root, so a parent
		// must precede its children. localPosition x is the path's length, for example 16 for
		// Bip01/Spine/Head, which gives each bone a recognizable position.
		GameObject root = new GameObject("Avatar");
		foreach (string path in paths)
		{
			int slash = path.LastIndexOf('/');
			Transform parent = slash < 0 ? root.transform : root.transform.Find(path.Substring(0, slash));
			Transform t = new GameObject(path.Substring(slash + 1)).transform;
			t.SetParent(parent, false);
			t.localPosition = new Vector3(path.Length, 1f, 0f);
		}
		return root;
	}

	/// <summary>
	/// Four bones under Bip01, plus a Render node outside the skeleton.
	/// </summary>
	static readonly string[] Bones = { "Bip01", "Bip01/Spine", "Bip01/Spine/Head", "Bip01/Pelvis", "Render" };

	[Fact]
	public void MainAvatarRecordsBonesAndMatchesThemByName()
	{
		GameObject avatar = Avatar(Bones);
		MainAvatar recorded = ScriptableObject.CreateInstance<MainAvatar>();
		recorded.Init(avatar);
		MainAvatar main = ScriptableObject.CreateInstance<MainAvatar>();
		// Only serializedChunk is copied, so the checks below show the record survives through it
		// alone.
		main.serializedChunk = recorded.serializedChunk;

		Assert.Equal("Head", main.GetBoneName(2));
		// boneInfo holds the Bip01 subtree only, while globalInfo also has the root and Render. An
		// index outside either list gives an empty name, and a name not found gives −1.
		Assert.Equal(new[] { "Bip01", "Spine", "Head", "Pelvis" }, Array.ConvertAll(main.boneInfo, s => s.name));
		Assert.Equal(new[] { "Avatar", "Bip01", "Spine", "Head", "Pelvis", "Render" }, Array.ConvertAll(main.globalInfo, s => s.name));
		Assert.Equal(3, main.GetBoneArrayIndex("Pelvis"));
		Assert.Equal(-1, main.GetBoneArrayIndex("Render"));
		Assert.Equal(string.Empty, main.GetBoneName(4));
		Assert.Equal(5, main.GetGlobalArrayIndex("Render"));
		Assert.Equal("Avatar", main.GetGlobalName(0));
		Assert.Equal(string.Empty, main.GetGlobalName(-1));
		// Head's recorded position is (16, 1, 0), from the length of Bip01/Spine/Head.
		Assert.Equal(new Vector3(16f, 1f, 0f), main.GetBoneSkeleton(2).position);

		Transform[] bones = main.GetBoneArray(avatar);
		Assert.Equal(new[] { "Bip01", "Spine", "Head", "Pelvis" }, Array.ConvertAll(bones, t => t.name));
		Assert.Equal(6, main.GetGlobalArray(avatar).Length);
		// An index list selects bones in the given order; a null avatar gives null.
		Assert.Equal(new[] { "Head", "Bip01" }, Array.ConvertAll(main.GetBoneArray(avatar, new[] { 2, 0 }), t => t.name));
		Assert.Null(main.GetBoneArray(null, new[] { 0 }));

		// SetAvatarTPos puts the recorded local pose back.
		bones[1].localPosition = Vector3.zero;
		bones[1].localScale = new Vector3(2f, 2f, 2f);
		main.SetAvatarTPos(bones);
		// Bip01/Spine has 11 characters, so Spine's recorded pose is (11, 1, 0) with unit scale.
		Assert.Equal(new Vector3(11f, 1f, 0f), bones[1].localPosition);
		Assert.Equal(Vector3.one, bones[1].localScale);

		// The same bones in another order are placed by name, with a warning.
		GameObject reordered = Avatar("Render", "Bip01", "Bip01/Pelvis", "Bip01/Spine", "Bip01/Spine/Head");
		Assert.Equal(new[] { "Bip01", "Spine", "Head", "Pelvis" }, Array.ConvertAll(main.GetBoneArray(reordered), t => t.name));
		Assert.Equal(new[] { "Spine", "Pelvis" }, Array.ConvertAll(main.GetBoneArray(reordered, new[] { 1, 3 }), t => t.name));
		Assert.Equal("Render", main.GetGlobalArray(reordered)[5].name);
		Assert.True(Logged("baseAvatar and boneNames order not match") && Logged("baseAvatar and globalNames order not match"));
		Assert.False(Logged("Error"));

		// Another bone name, or another count, gives null.
		GameObject renamed = Avatar("Bip01", "Bip01/Spine", "Bip01/Spine/Neck", "Bip01/Pelvis", "Render");
		Assert.Null(main.GetBoneArray(renamed));
		Assert.Null(main.GetBoneArray(renamed, new[] { 2 }));
		Assert.Null(main.GetGlobalArray(renamed));
		Assert.Null(main.GetBoneArray(Avatar("Bip01", "Bip01/Spine")));
		Assert.True(Logged("baseAvatar and boneNames not match") && Logged("baseAvatar and globalNames not match"));
	}

	[Fact]
	public void ComputeBindPoseMapsRenderSpaceIntoEachBone()
	{
		GameObject prefab = Avatar(Bones);
		prefab.transform.Find("Render").localRotation = Quaternion.Euler(0f, 90f, 0f);
		Transform[] bones;
		Matrix4x4[] bindpose;
		Transform root = MainAvatar.ComputeBindPose(prefab, out bones, out bindpose);

		// The root returned is Bip01. Each bind pose maps a point in Render's space into that
		// bone's space, checked here for Head with Render turned 90° about y.
		Assert.Equal("Bip01", root.name);
		Assert.Equal(new[] { "Bip01", "Spine", "Head", "Pelvis" }, Array.ConvertAll(bones, t => t.name));
		Vector3 p = new Vector3(1f, 2f, 3f);
		Vector3 expected = bones[2].InverseTransformPoint(prefab.transform.Find("Render").TransformPoint(p));
		Near(expected, bindpose[2].MultiplyPoint(p));
	}

	static OverlayElement Overlay(Rect rect, int w = 512, int h = 512)
	{
		return new OverlayElement { rect = rect, textureList = new[] { new Texture2D(w, h), new Texture2D(w, h) } };
	}

	[Fact]
	public void AtlasDefinitionOptimizesAndMapsOverlays()
	{
		// With a scale of 0.5 on both axes the crop stays at the full 2048 × 2048.
		AtlasDefinition atlas = new AtlasDefinition(2048, 2048) { resolutionXScale = 0.5f, resolutionYScale = 0.5f };
		OverlayElement source = Overlay(new Rect(100, 0, 200, 400));
		atlas.ovDefs.Add(new OverlayDefinition { source = source, atlasRegion = new Rect(300, 0, 400, 256) });
		atlas.Optimize();
		Assert.Equal(new Vector2(2048, 2048), atlas.cropResolution);

		atlas.resolutionXScale = 1f;
		atlas.Optimize();
		// At x scale 1 the crop shrinks to 1024 × 256, which still holds the region's right edge
		// at 700 and its top at 256.
		Assert.Equal(new Vector2(1024, 256), atlas.cropResolution);
		// UVs divide the region by the crop: 300/1024 to 700/1024 across, and 256/256 = 1 at the
		// top.
		Rect uv = atlas.OverlayUV()[0];
		Assert.Equal(300f / 1024, uv.xMin, 5);
		Assert.Equal(700f / 1024, uv.xMax, 5);
		Assert.Equal(1f, uv.yMax, 5);

		// Optimize is not run again, so cropResolution is still 1024 × 256 when OverlayUVMap runs
		// with x scale 0.5.
		atlas.resolutionXScale = 0.5f;
		UVMap map = atlas.OverlayUVMap()[0];
		Assert.Equal(100f / 1024, map.m00, 5);
		Assert.Equal(250f / 1024, map.m01, 5);
		Assert.Equal(200f / 256, map.m10, 5);
		Assert.Equal(0f, map.m11, 5);
		Assert.Equal(new Vector2(0.5f, 1f), UVMap.GenerateMap(0.25f, 0.5f, 0.75f, 1f) * new Vector2(0.5f, 1f));

		// With no regions the crop halves down to one pixel and stops.
		AtlasDefinition empty = new AtlasDefinition(2048, 512) { resolutionXScale = 1f, resolutionYScale = 1f };
		// Optimize runs on a task with a five second limit, so a never-ending Optimize fails the
		// test instead of hanging it.
		Assert.True(System.Threading.Tasks.Task.Run(empty.Optimize).Wait(5000), "Optimize never ended");
		Assert.Equal(new Vector2(1, 1), empty.cropResolution);
	}

	[Fact]
	public void OverlayElementValuesAndOrder()
	{
		// TexUV_ST is rect size and offset over texture size. small's 256 × 512 at x 128 on 512
		// textures gives (0.5, 1, 0.25, 0), and the null rect means the whole texture, (1, 1, 0,
		// 0).
		OverlayElement small = Overlay(new Rect(128, 0, 256, 512)), whole = Overlay(UMATypes.nullRect, 256, 1024), empty = new OverlayElement { tagID = 4 };
		Assert.Equal(256f * 1024, whole.Area);
		Assert.Equal(256f, whole.PicWidth);
		Assert.Equal(512f, small.PicHeight);
		Assert.Equal(0f, empty.Area);
		Assert.Equal(0, empty.TextureCount);
		Assert.Equal(new Color(0.5f, 1f, 0.25f, 0f), small.TexUV_ST);
		Assert.Equal(new Color(1f, 1f, 0f, 0f), whole.TexUV_ST);
		OverlayElement[] input = { empty, small, whole };
		// OrderOverlays sorts by area, largest first (262144, 131072, 0), and leaves the input
		// array in its original order.
		Assert.Equal(new[] { whole, small, empty }, AtlasGenerator.OrderOverlays(input));
		Assert.Same(empty, input[0]);

		// The channel 0 multiplier is the overlay colour; other channels default to white and
		// additives to zero until masks supply them per channel.
		small.color = new Color(1f, 0f, 0f, 1f);
		Assert.Equal(new Color32(255, 0, 0, 255), small.GetMultiplier(0));
		Assert.Equal(new Color32(255, 255, 255, 255), small.GetMultiplier(1));
		Assert.Equal(new Color32(0, 0, 0, 0), small.GetAdditive(1));
		small.channelMask = new[] { new Color32(1, 2, 3, 4), new Color32(5, 6, 7, 8) };
		small.channelAdditiveMask = new[] { new Color32(9, 9, 9, 9), new Color32(1, 1, 1, 1) };
		Assert.Equal(new Color32(5, 6, 7, 8), small.GetMultiplier(1));
		Assert.Equal(new Color32(1, 1, 1, 1), small.GetAdditive(1));
		// Clear resets rect to the null rect but leaves tagID.
		small.Clear();
		empty.Clear();
		Assert.Equal(4, empty.tagID);
		Assert.Equal(UMATypes.nullRect, small.rect);
	}

	[Fact]
	public void AtlasGeneratorPlacesOneQuadPerOverlayAndRendersIntoTheTexture()
	{
		AtlasDefinition atlas = new AtlasDefinition(512, 512);
		OverlayElement body = Overlay(new Rect(0, 0, 256, 512)), face = Overlay(UMATypes.nullRect);
		face.channelMask = new[] { new Color32(1, 2, 3, 4), new Color32(5, 6, 7, 8) };
		atlas.ovDefs.Add(new OverlayDefinition { source = body, atlasRegion = new Rect(0, 0, 320, 512) });
		atlas.ovDefs.Add(new OverlayDefinition { source = face, atlasRegion = new Rect(320, 384, 192, 128) });
		Transform[] quads = new Transform[2];
		for (int i = 0; i < quads.Length; i++)
		{
			GameObject quad = new GameObject("quad" + i);
			quad.AddComponent<MeshRenderer>().sharedMaterial = AtlasGenerator.packMaterial;
			// Quads start inactive with the pack material; after GenerateTexture they are
			// positioned and still inactive.
			quad.SetActive(false);
			quads[i] = quad.transform;
		}
		Camera camera = new GameObject("camera").AddComponent<Camera>();
		RenderTexture own = new RenderTexture(8, 8, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
		camera.targetTexture = own;

		// The camera's own target texture is put back after rendering.
		RenderTexture texture = (RenderTexture)AtlasGenerator.GenerateTexture(atlas, 0, camera, quads);
		Assert.Equal(512, texture.width);
		Assert.Equal(RenderTextureFormat.RGB565, texture.format);
		Assert.Equal(FilterMode.Bilinear, texture.filterMode);
		Assert.Equal(TextureWrapMode.Clamp, texture.wrapMode);
		Assert.Same(own, camera.targetTexture);
		// Quad positions are region centres relative to the atlas centre 256: body (160, 256)
		// becomes (−96, 0) and face (416, 448) becomes (160, 192). The face quad's scale is its
		// region size.
		Assert.Equal(new Vector3(-96f, 0f, 3f), quads[0].localPosition);
		Assert.Equal(new Vector3(160f, 192f, 3f), quads[1].localPosition);
		Assert.Equal(new Vector3(192f, 128f, 1f), quads[1].localScale);
		Assert.False(quads[0].gameObject.activeSelf);
		Assert.Equal(FilterMode.Point, body.textureList[0].filterMode);
		Material material = quads[0].GetComponent<Renderer>().sharedMaterial;
		// Body's rect of 256 × 512 at 0 on 512 textures gives _TexUV_ST (0.5, 1, 0, 0); face's
		// colour is its channel 0 mask.
		Assert.Equal(new Color(0.5f, 1f, 0f, 0f), material.GetColor("_TexUV_ST"));
		Assert.Same(body.textureList[0], material.GetTexture("_MainTex"));
		Assert.Same(body.textureList[1], material.GetTexture("_ExtraTex"));
		Assert.Equal((Color)new Color32(1, 2, 3, 4), quads[1].GetComponent<Renderer>().sharedMaterial.GetColor("_Color"));

		// Later passes keep the quads where pass 0 put them and take that layer's texture.
		quads[1].localPosition = Vector3.zero;
		AtlasGenerator.PackTexture(atlas, 1, camera, quads, texture);
		Assert.Equal(Vector3.zero, quads[1].localPosition);
		Assert.Same(body.textureList[1], material.GetTexture("_MainTex"));
		// Pass 1 uses body's channel 1 multiplier, which is white because body has no masks.
		Assert.Equal(Color.white, material.GetColor("_Color"));
	}

	static TreeInstance Tree(float x, byte c, int prototype)
	{
		// Trees differ in x, in a colour byte shared by color and lightmapColor, and in prototype.
		return new TreeInstance { position = new Vector3(x, 0f, 0.5f), widthScale = 1f, heightScale = 2f, rotation = 0.3f, color = new Color32(c, 2, 3, 4), lightmapColor = new Color32(5, 6, 7, c), prototypeIndex = prototype };
	}

	[Fact]
	public void TerrainDataSavesLoadsAndAssignsToATerrain()
	{
		ArtifactTerrainData data = new ArtifactTerrainData
		{
			heightmapResolution = 3, heightmaps = new float[,] { { 0f, 0.1f, 0.2f }, { 0.3f, 0.4f, 0.5f }, { 0.6f, 0.7f, 0.8f } },
			alphamapLayers = 2, alphamapResolution = 2, alphamaps = new float[,,] { { { 1f, 0f }, { 0.5f, 0.5f } }, { { 0.25f, 0.75f }, { 0f, 1f } } },
			detailLayers = 2, detailResolution = 2, detailmaps = new[] { new int[,] { { 1, 2 }, { 3, 4 } }, new int[,] { { 5, 6 }, { 7, 8 } } },
		};
		data.treeInstances.Add(Tree(0.25f, 200, 0));
		data.treeInstances.Add(Tree(0.75f, 100, 1));
		string path = Path.Combine(root, "terrain.bytes");
		data.Save(path);
		// Saving again to an existing file throws IOException.
		Assert.Throws<IOException>(() => data.Save(path));

		// The byte constructor reads back every map and the trees unchanged.
		ArtifactTerrainData loaded = new ArtifactTerrainData(File.ReadAllBytes(path));
		Assert.Equal(data.heightmaps, loaded.heightmaps);
		Assert.Equal(data.alphamaps, loaded.alphamaps);
		Assert.Equal(data.detailmaps, loaded.detailmaps);
		Assert.Equal(data.treeInstances, loaded.treeInstances);

		Terrain baseTerrain = new GameObject("base").AddComponent<Terrain>();
		baseTerrain.terrainData = new TerrainData
		{
			splatPrototypes = new[] { new SplatPrototype(), new SplatPrototype() }, detailPrototypes = new[] { new DetailPrototype(), new DetailPrototype() },
			treePrototypes = new[] { new TreePrototype(), new TreePrototype() }, size = new Vector3(100f, 30f, 100f),
		};
		baseTerrain.basemapDistance = 500f;
		baseTerrain.castShadows = true;
		baseTerrain.treeDistance = 300f;
		baseTerrain.heightmapMaximumLOD = 2;
		Terrain terrain = new GameObject("terrain").AddComponent<Terrain>();
		terrain.terrainData = new TerrainData();
		// AssignToTerrain fills in heights, alphamaps, detail layers and trees. It uses the base's
		// tree prototype array and copies its size, shadows, basemap distance, tree distance and
		// LOD setting.
		loaded.AssignToTerrain(ref terrain, baseTerrain);

		TerrainData td = terrain.terrainData;
		Assert.Equal(data.heightmaps, td.GetHeights(0, 0, 3, 3));
		Assert.Equal(data.alphamaps, td.GetAlphamaps(0, 0, 2, 2));
		Assert.Equal(data.detailmaps[1], td.GetDetailLayer(0, 0, 2, 2, 1));
		Assert.Equal(data.treeInstances, td.treeInstances);
		Assert.Same(baseTerrain.terrainData.treePrototypes, td.treePrototypes);
		Assert.Equal(new Vector3(100f, 30f, 100f), td.size);
		Assert.True(terrain.castShadows);
		Assert.Equal(500f, terrain.basemapDistance);
		Assert.Equal(300f, terrain.treeDistance);
		Assert.Equal(2, terrain.heightmapMaximumLOD);

		// Trees are added on top of those already there; alphamaps need one splat prototype a layer.
		loaded.AssignToTerrain(ref terrain, baseTerrain);
		Assert.Equal(4, td.treeInstances.Length);
		baseTerrain.terrainData.splatPrototypes = new[] { new SplatPrototype() };
		// One splat prototype for two alphamap layers throws ArgumentException.
		Assert.Throws<ArgumentException>(() => loaded.AssignToTerrain(ref terrain, baseTerrain));
	}
}
