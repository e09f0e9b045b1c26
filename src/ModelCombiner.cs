/*
 * Merges up to five part meshes, in the fixed order body, face, hair, right weapon, left weapon,
 * into one skinned mesh that samples a single texture atlas. CombineParams.CalculateRect first
 * gives each present part its rectangle from atlas_region and sets the atlas size. CombineMeshes
 * then maps each part's UVs into its rectangle, appends the vertex streams, shifts triangle
 * indices by the vertices already placed, and rewrites bone indices through a bonedict so the
 * result uses a compact bone list with matching bind poses. CalculateRect must run first, since
 * the UV maps divide by texW and texH.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModelCombiner
{
    /// <summary>
    /// Row count of atlas_region.
    /// </summary>
    const int mesh_kind = 4;
    /// <summary>
    /// Column count of atlas_region and length of the slot array, one per part.
    /// </summary>
    const int mesh_num = 5; //each kind
    
    /// <summary>
    /// Size of the bonedict lookup table, so avatar bone indices passed to it must be below 64.
    /// </summary>
    const int max_bindpos = 64;

    /// <summary>
    /// Per-part snapshot used by CombineMeshes; a slot whose mesh stays null is skipped.
    /// </summary>
    internal struct _SlotData
    {
        internal Mesh mesh;
        internal Bounds localBounds;
        internal UMAUtility.UVMap uvmap;
        internal int[] boneIndex;
    }

    public class CombineParams
    {
        /// <summary>
        /// Row selector into atlas_region, set only through SetInfo.
        /// </summary>
        byte meshKind;
        public int texW;
        public int texH;
        public ModelSlot body;
        public ModelSlot face;
        public ModelSlot hair;
        public WeaponSlot weaponR;
        public WeaponSlot weaponL;

        void SetInfo(byte kind, int w, int h)
        {
            this.meshKind = kind;
            this.texW = w;
            this.texH = h;
        }

        /// <summary>
        /// Uses row 0 and a 512 by 512 atlas, then gives each present part the rectangle in its
        /// column; an absent part keeps whatever atlasRect it had.
        /// </summary>
        public void CalculateRect()
        {
            SetInfo(0, 512, 512);
            if (body)
                body.atlasRect = atlas_region[meshKind, 0];
            if (face)
                face.atlasRect = atlas_region[meshKind, 1];
            if (hair)
                hair.atlasRect = atlas_region[meshKind, 2];
            if (weaponR)
                weaponR.atlasRect = atlas_region[meshKind, 3];
            if (weaponL)
                weaponL.atlasRect = atlas_region[meshKind, 4];
        }
    }

    /// <summary>
    /// Indexed as [kind, part], with parts in the order body, face, hair, weaponR, weaponL.
    /// </summary>
    static Rect[,] atlas_region = new Rect[,]
    {
        {
            new Rect(   0,    0, 320, 512),
            new Rect( 320,  384, 192, 128),
            new Rect( 320,    0, 192, 384),
            new Rect(   0,  384,   0,   0),
            new Rect( 192,    0,   0,   0),
        },
        {
            new Rect( 192,  128, 320, 384),
            new Rect(   0,    0, 192, 128),
            new Rect(   0,  128, 192, 384),
            new Rect( 192,    0, 320, 128),
            new Rect( 192,    0,   0,   0),
        },
        {
            new Rect( 192,  128, 320, 384),
            new Rect(   0,    0, 192, 128),
            new Rect(   0,  128, 192, 384),
            new Rect( 192,    0, 320, 128),
            new Rect( 192,    0,   0,   0),
        },
        {
            new Rect( 192,  128, 320, 384),
            new Rect(   0,    0, 192, 128),
            new Rect(   0,  128, 192, 384),
            new Rect( 192,    0,   0,   0),
            new Rect( 192,    0,   0,   0),
        },
    };
    static void CopyUV(UMAUtility.UVMap map, Vector2[] source, int offset, int vcnt, Vector2[] dest)
    {
        for (int i = 0; i < vcnt; i++)
        {
            dest[i + offset] = map * source[i];
        }
    }
    /// <summary>
    /// Copies count indices, adding add to each; CombineMeshes passes the number of vertices
    /// already placed, so a face triangle (0, 1, 2) after a 100-vertex body becomes (100, 101,
    /// 102).
    /// </summary>
    static void CopyIntArrayAdd(int[] source, int sourceIndex, int[] dest, int destIndex, int count, int add)
    {
        for(int i = 0; i < count; i++)
        {
            dest[destIndex++] = source[sourceIndex++] + add;
        }
    }
    static void BuildBoneWeights(BoneWeight[] source, int sourceIndex, BoneWeight[] dest, int destIndex, int count, int[] bones, Matrix4x4[] bindPoses, bonedict dict, List<Matrix4x4> bindPosesList)
    {
        while (count-- > 0)
        {
            processBoneWeight(ref source[sourceIndex++], ref dest[destIndex++], bones, bindPoses, dict, bindPosesList);
        }
    }
    /// <summary>
    /// Only bone indices are translated; the four weights are copied unchanged. An index whose
    /// weight is zero is still translated, so it registers whatever bone it points to.
    /// </summary>
    static void processBoneWeight(ref BoneWeight source, ref BoneWeight dest, int[] bones, Matrix4x4[] bindPoses, bonedict dict, List<Matrix4x4> bindPosesList)
    {
        dest.boneIndex0 = TranslateBoneIndex(source.boneIndex0, bones, bindPoses, dict, bindPosesList);
        dest.boneIndex1 = TranslateBoneIndex(source.boneIndex1, bones, bindPoses, dict, bindPosesList);
        dest.boneIndex2 = TranslateBoneIndex(source.boneIndex2, bones, bindPoses, dict, bindPosesList);
        dest.boneIndex3 = TranslateBoneIndex(source.boneIndex3, bones, bindPoses, dict, bindPosesList);
        dest.weight0 = source.weight0;
        dest.weight1 = source.weight1;
        dest.weight2 = source.weight2;
        dest.weight3 = source.weight3;
    }

    /// <summary>
    /// index is the part mesh's own bone index: bones maps it to an avatar bone, and dict maps that
    /// bone to a compact index assigned in order of first use. On first use this part's bind pose
    /// is appended, keeping bindPosesList parallel to the used-bone list; a bone shared by two
    /// parts keeps the first part's bind pose. Example: body bones [0, 5, 7] with boneIndex0 = 2
    /// give avatar bone 7, which becomes compact 2 if two bones are already in use.
    /// </summary>
    static int TranslateBoneIndex(int index, int[] bones, Matrix4x4[] bindPoses, bonedict dict, List<Matrix4x4> bindPosesList)
    {
        int ind = bones[index];
        int from = dict.GetBone(ind);
        if(from >= 0)
        {
            return from;
        }

        from = dict.AddBone(ind);
        bindPosesList.Add(bindPoses[index]);
        return from;
    }

    /// <summary>
    /// Maps avatar bone indices to compact indices; boneInd stores the compact index plus one, so
    /// the default 0 means not yet seen.
    /// </summary>
    internal class bonedict
    {
        byte[] boneInd = new byte[max_bindpos];
        List<int> usedBone = new List<int>();

        internal int GetBone(int bind)
        {
            int ind = boneInd[bind];
            if (ind > 0)
            {
                return ind - 1;
            }
            return -1;
        }

        internal int AddBone(int bind)
        {
            usedBone.Add(bind);
            int ind = usedBone.Count;
            boneInd[bind] = (byte)ind;
            return ind - 1;
        }

        /// <summary>
        /// Array position is the compact index, and the value is the avatar bone index.
        /// </summary>
        internal int[] GetUsedBoneArray()
        {
            return usedBone.ToArray();
        }
    }

    /// <summary>
    /// usedBones[i] is the avatar bone that bind pose i and weight index i refer to.
    /// </summary>
    public class CombinedMesh
    {
        public Mesh mesh;
        public int[] usedBones;
        public Bounds localBound; //local skeleton bound
    }

    /// <summary>
    /// Fills dest in place and returns it with the used-bone list and the local bound. Weapon parts
    /// get a one-entry bone map holding their parent bone, so their weights must use bone index 0
    /// only.
    /// </summary>
    public static CombinedMesh CombineMeshes(CombineParams param, ref Mesh dest, bool isPlayer = false)
    {
        CombinedMesh info = new CombinedMesh();
        _SlotData[] slots = new _SlotData[mesh_num];

        float invW = 1f / param.texW;
        float invH = 1f / param.texH;
        ModelSlot tslot = param.body;
        if (tslot != null)
        {
            slots[0].mesh = tslot.mesh;
            slots[0].localBounds = tslot.rendererLocalBounds;
            slots[0].boneIndex = tslot.boneIndex;
            // The map is built from the rectangle's size and offset as fractions of the atlas: the
            // body rectangle (0, 0, 320, 512) on a 512 by 512 atlas gives 0.625, 0, 1, 0.
            slots[0].uvmap = new UMAUtility.UVMap(
                tslot.atlasRect.width * invW, tslot.atlasRect.x * invW
                , tslot.atlasRect.height * invH, tslot.atlasRect.y * invH);
        }
        tslot = param.face;
        if (tslot != null)
        {
            slots[1].mesh = tslot.mesh;
            slots[1].localBounds = tslot.rendererLocalBounds;
            slots[1].boneIndex = tslot.boneIndex;
            slots[1].uvmap = new UMAUtility.UVMap(
                tslot.atlasRect.width * invW, tslot.atlasRect.x * invW
                , tslot.atlasRect.height * invH, tslot.atlasRect.y * invH);
        }
        tslot = param.hair;
        if (tslot != null)
        {
            slots[2].mesh = tslot.mesh;
            slots[2].localBounds = tslot.rendererLocalBounds;
            slots[2].boneIndex = tslot.boneIndex;
            slots[2].uvmap = new UMAUtility.UVMap(
                tslot.atlasRect.width * invW, tslot.atlasRect.x * invW
                , tslot.atlasRect.height * invH, tslot.atlasRect.y * invH);
        }
        WeaponSlot wep = param.weaponR;
        if (wep != null)
        {
            slots[3].mesh = wep.mesh;
            slots[3].localBounds = wep.rendererLocalBounds;
            slots[3].boneIndex = new int[1];
            slots[3].boneIndex[0] = wep.parentBoneIndex;
            slots[3].uvmap = new UMAUtility.UVMap(
                wep.atlasRect.width * invW, wep.atlasRect.x * invW
                , wep.atlasRect.height * invH, wep.atlasRect.y * invH);
        }
        wep = param.weaponL;
        if (wep != null)
        {
            slots[4].mesh = wep.mesh;
            slots[4].localBounds = wep.rendererLocalBounds;
            slots[4].boneIndex = new int[1];
            slots[4].boneIndex[0] = wep.parentBoneIndex;
            slots[4].uvmap = new UMAUtility.UVMap(
                wep.atlasRect.width * invW, wep.atlasRect.x * invW
                , wep.atlasRect.height * invH, wep.atlasRect.y * invH);
        }

        // First pass sizes the combined arrays; triangles returns the indices of every submesh, so
        // all submeshes are merged.
        int vtxsCnt = 0, bindPoseCnt = 0, indexCnt = 0;
        // The first mesh's boxes replace these, so the origin counts only where a slot reaches it.
        Bounds bounds = new Bounds();
        Bounds localBnd = new Bounds();
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].mesh == null) continue;
            Mesh sm = slots[i].mesh;
            if (vtxsCnt == 0)
            {
                bounds = sm.bounds;
                localBnd = slots[i].localBounds;
            }
            vtxsCnt += sm.vertexCount;
            bindPoseCnt += sm.bindposes.Length;
            indexCnt += sm.triangles.Length;
            bounds.Encapsulate(sm.bounds);
            localBnd.Encapsulate(slots[i].localBounds);
        }

        Vector3[] vertices = new Vector3[vtxsCnt];
        BoneWeight[] weights = new BoneWeight[vtxsCnt];
        Vector3[] normals = new Vector3[vtxsCnt];
        Vector2[] uvs = new Vector2[vtxsCnt];
        int[] indices = new int[indexCnt];
        Vector4[] tangents = new Vector4[vtxsCnt];
        int vl = 0, il = 0;
        bonedict dict = new bonedict();
        List<Matrix4x4> bindPosesList = new List<Matrix4x4>(max_bindpos);
        // Second pass: vl and il are the write cursors into the vertex and index arrays.
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].mesh == null) continue;
            Mesh sm = slots[i].mesh;
            int c = sm.vertexCount;

            BuildBoneWeights(sm.boneWeights, 0, weights, vl, c, slots[i].boneIndex, sm.bindposes, dict, bindPosesList);
            // Each part mesh must supply normals, tangents and uv with one entry per vertex, since
            // c entries are copied from each.
            System.Array.Copy(sm.vertices, 0, vertices, vl, c);
            System.Array.Copy(sm.normals, 0, normals, vl, c);
            System.Array.Copy(sm.tangents, 0, tangents, vl, c);
            CopyUV(slots[i].uvmap, sm.uv, vl, c, uvs);

            c = sm.triangles.Length;
            CopyIntArrayAdd(sm.triangles, 0, indices, il, c, vl);
            il += c;
            vl += sm.vertexCount;
        }
        // Cleared first, so triangles of an earlier, larger combine do not refuse fewer vertices.
        dest.Clear();
        // Vertices are set before weights and triangles, which Unity checks against the vertex
        // count.
        dest.vertices = vertices;
        dest.boneWeights = weights;
        dest.bindposes = bindPosesList.ToArray();
        dest.normals = normals;
        dest.tangents = tangents;
        dest.uv = uvs;
        // Every part ends up in a single submesh.
        dest.subMeshCount = 1;
        dest.triangles = indices;
        dest.bounds = bounds;
        info.mesh = dest;
        info.usedBones = dict.GetUsedBoneArray();

        // Players get a fixed 10-unit cube at the origin instead of the merged part bounds.
        if (isPlayer)
        {
            localBnd.center = Vector3.zero;
            localBnd.extents = new Vector3(5, 5, 5);
        }
        info.localBound = localBnd;

        return info;
    }
}
