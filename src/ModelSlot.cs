/*
 * Describes one mesh part of an avatar: its mesh, a bound in skeleton-local space, the avatar bone
 * behind each of its bone indices, and its atlas rectangle, all of which ModelCombiner reads when
 * merging parts.
 */
using UnityEngine;

[System.Serializable]
public class ModelSlot : ScriptableObject
{
    public Mesh mesh;
    public Bounds rendererLocalBounds; //localskeleton bound
    public int rootBoneIndex;
    public int[] boneIndex; //bone index in baseAvatar, per vertex group, the same as BoneWeight
    public Rect atlasRect;

    /// <summary>
    /// Moves a box from srctm's space into destm's by sending all eight corners through world space
    /// and fitting a new axis-aligned box, so a rotation can make the result larger than the
    /// source. Starting from a zero-size box at the first corner keeps the origin out of the
    /// result.
    /// </summary>
    public static Bounds TransformBounds(Bounds srcbnd, Transform srctm, Transform destm)
    {
        Vector3 min = srcbnd.min;
        Vector3 max = srcbnd.max;
        Vector3[] lstp = new Vector3[]
        {
            min,
            new Vector3(min.x, min.y, max.z),
            new Vector3(min.x, max.y, min.z),
            new Vector3(min.x, max.y, max.z),
            new Vector3(max.x, min.y, min.z),
            new Vector3(max.x, min.y, max.z),
            new Vector3(max.x, max.y, min.z),
            max,
        };

        for (int i = 0; i < 8; i++)
        {
            Vector3 w = srctm.TransformPoint(lstp[i]);
            lstp[i] = destm.InverseTransformPoint(w);
        }
        Bounds result = new Bounds(lstp[0], Vector3.zero);
        for (int i = 0; i < 8; i++)
        {
            result.Encapsulate(lstp[i]);
        }
        return result;
    }

    /// <summary>
    /// Logs which vertex channels the mesh has; uv1 and uv2 name the second and third UV sets.
    /// </summary>
    public void ShowInfos()
    {
        Debug.Log("sub " + mesh.subMeshCount);
        if (mesh.normals != null && mesh.normals.Length > 0)
        {
            Debug.Log("has normal");
        }
        if (mesh.tangents != null && mesh.tangents.Length > 0)
        {
            Debug.Log("has tangent");
        }
        if (mesh.colors != null && mesh.colors.Length > 0)
        {
            Debug.Log("has color");
        }
        if (mesh.uv != null && mesh.uv.Length > 0)
        {
            Debug.Log("has uv");
        }
        if (mesh.uv2 != null && mesh.uv2.Length > 0)
        {
            Debug.Log("has uv1");
        }
        if (mesh.uv3 != null && mesh.uv3.Length > 0)
        {
            Debug.Log("has uv2");
        }
    }
}
