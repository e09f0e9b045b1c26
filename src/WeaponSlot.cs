/*
 * Stores a weapon's mesh, renderer bounds, parent bone index, local transform and atlas rectangle
 * as a serializable asset. Static helpers transform a box by a matrix and build a copy of a mesh
 * bound rigidly to a single bone.
 */
using UnityEngine;

[System.Serializable]
public class WeaponSlot : UnityEngine.ScriptableObject
{
    public UnityEngine.Mesh     mesh;
    public UnityEngine.Bounds   rendererLocalBounds;
    public int                  parentBoneIndex;                //weapons bone pos need to convert to character space
    public UnityEngine.Vector3  localPosition;
    public UnityEngine.Quaternion  localRotation;
    public UnityEngine.Vector3  localScale;

    public UnityEngine.Rect     atlasRect;

    /// <summary>
    /// Transforms all eight corners and takes their axis-aligned hull, so rotation enlarges the
    /// box. For example, a unit cube rotated 45 degrees about Y becomes about 1.414 wide on x and
    /// z.
    /// </summary>
    public static UnityEngine.Bounds TransformBounds(UnityEngine.Bounds srcbnd, UnityEngine.Matrix4x4 mat4)
    {

        UnityEngine.Vector3 srcmin = srcbnd.min;
        UnityEngine.Vector3 srcmax = srcbnd.max;

        UnityEngine.Vector3[]   vPoints = new UnityEngine.Vector3[]{ srcmin,   new UnityEngine.Vector3(srcmin.x, srcmin.y, srcmax.z),  new UnityEngine.Vector3(srcmin.x, srcmax.y, srcmin.z), new UnityEngine.Vector3(srcmin.x, srcmax.y, srcmax.z),
                                                          new UnityEngine.Vector3(srcmax.x, srcmin.y, srcmin.z),  new UnityEngine.Vector3(srcmax.x, srcmin.y, srcmax.z),  new UnityEngine.Vector3(srcmax.x, srcmax.y, srcmin.z), srcmax};

        for( int idx = 0; idx < 8; ++idx)
        {
            UnityEngine.Vector3 pos = vPoints[idx];
            vPoints[idx] = mat4.MultiplyPoint(pos);
        }

        // Starts from a zero-size box at the first corner rather than a default Bounds, so the
        // origin is not pulled in.
        UnityEngine.Bounds result = new UnityEngine.Bounds(vPoints[0], UnityEngine.Vector3.zero);

        for( int idx = 0; idx < 8; ++idx)
        {
            result.Encapsulate(vPoints[idx]);
        }

        return result;
    }

    /// <summary>
    /// Builds a new mesh so the source stays unchanged. Every vertex gets full weight on bone 0,
    /// and bpose is the only bind pose, so the mesh follows that bone rigidly.
    /// </summary>
    public static UnityEngine.Mesh CreateSkinnedmesh(UnityEngine.Mesh wpmesh, UnityEngine.Matrix4x4 bpose)
    {
        UnityEngine.Mesh skinnedWpMesh = new UnityEngine.Mesh();
        skinnedWpMesh.name = wpmesh.name;
        skinnedWpMesh.vertices = wpmesh.vertices;
        skinnedWpMesh.triangles = wpmesh.triangles;
        skinnedWpMesh.uv = wpmesh.uv;
        skinnedWpMesh.normals = wpmesh.normals;
        skinnedWpMesh.colors = wpmesh.colors;
        skinnedWpMesh.tangents = wpmesh.tangents;

        // The other three weights keep their default of zero, so bone 0 alone drives each vertex.
        UnityEngine.BoneWeight[]   boneweights = new UnityEngine.BoneWeight[skinnedWpMesh.vertices.Length];
        for( int idx = 0; idx < boneweights.Length; ++idx)
        {
            boneweights[idx].boneIndex0 = 0;
            boneweights[idx].weight0 = 1.0f;
        }

        skinnedWpMesh.boneWeights  = boneweights;
        skinnedWpMesh.bindposes    = new UnityEngine.Matrix4x4[] { bpose };


        return skinnedWpMesh;
    }
}
