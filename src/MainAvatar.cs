/*
 * Captures an avatar's skeleton as two tables of local transforms, one for the subtree under the
 * root bone and one for the whole hierarchy, and packs both into a byte chunk so they persist even
 * though the tables themselves are not serialized. Init builds both tables from a live object and
 * packs them. Every lookup first unpacks the chunk when the tables are empty, then lazily builds a
 * name-to-index dictionary. GetBoneArray and GetGlobalArray walk a live hierarchy in the same
 * depth-first order the tables were built in, so the returned transforms line up with table
 * indices and can be passed to SetAvatarTPos.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

[System.Serializable]
public class MainAvatar : ScriptableObject
{
    public const string RootBoneName = "Bip01";
    public const string RenderBoneName = "Render";

    /// <summary>
    /// Maps a bone name to its index in boneInfo; built on the first GetBoneArrayIndex call and
    /// reused afterwards.
    /// </summary>
    [System.NonSerialized]
    private Dictionary<string, int> _dict;
    /// <summary>
    /// Local transforms of the root bone's subtree in depth-first order; being NonSerialized, after
    /// a load it comes back only from serializedChunk.
    /// </summary>
    [System.NonSerialized]
    public SkeletonBone[] boneInfo;

    /// <summary>
    /// Plays the same role for globalInfo that _dict plays for boneInfo.
    /// </summary>
    [System.NonSerialized]
    private Dictionary<string, int> _gdict;
    /// <summary>
    /// Local transforms of the whole avatar hierarchy, starting with the avatar's own transform.
    /// </summary>
    [System.NonSerialized]
    public SkeletonBone[] globalInfo;

    /// <summary>
    /// Layout written by Serialize: an Int32 count, then per bone a length-prefixed string name,
    /// position (3 floats), rotation as x, y, z, w (4 floats), scale (3 floats) and an Int32 flag,
    /// i.e. the name plus 44 bytes; then the same block again for globalInfo.
    /// </summary>
    public byte[] serializedChunk;

    /// <summary>
    /// Collects tm and its descendants in pre-order, parent before children: a root with children A
    /// (holding A1) and B yields root, A, A1, B. A null or destroyed transform adds nothing, so a
    /// missing root bone gives an empty list.
    /// </summary>
    static void AddChilds(Transform tm, List<Transform> lst)
    {
        if(!tm)
        {
            return;
        }

        lst.Add(tm);
        for (int i = 0; i < tm.childCount; i++)
        {
            AddChilds(tm.GetChild(i), lst);
        }
    }

    /// <summary>
    /// Each entry is flagged transformModified = 1 and keeps only local position, rotation and
    /// scale, so every value is relative to that bone's parent.
    /// </summary>
    static SkeletonBone[] GetInfo(Transform root)
    {
        List<Transform> lst = new List<Transform>();
        AddChilds(root, lst);

        Transform[] arr = lst.ToArray();
        SkeletonBone[] sb = new SkeletonBone[arr.Length];
        for (int i = 0; i < arr.Length; i++)
        {
            Transform t = arr[i];
            sb[i] = new SkeletonBone()
            {
                name = t.name,
                position = t.localPosition,
                rotation = t.localRotation,
                scale = t.localScale,
                transformModified = 1,
            };
        }
        return sb;
    }

    /// <summary>
    /// Bind pose i is bone i's world-to-local matrix times the render child's local-to-world
    /// matrix, carrying a point from the render object's space into that bone's space under the
    /// prefab's current pose. Both children are looked up by name and must exist; bones includes
    /// the root bone itself.
    /// </summary>
    public static Transform ComputeBindPose(GameObject prefab, out Transform[] bones, out Matrix4x4[] bindpose)
    {
        Transform rootbone = prefab.transform.Find(RootBoneName);
        Transform render = prefab.transform.Find(RenderBoneName);

        bones = rootbone.gameObject.GetComponentsInChildren<Transform>();
        bindpose = new Matrix4x4[bones.Length];
        Matrix4x4 _renderTToWorld = render.localToWorldMatrix;

        for (int i = 0, e = bones.Length; i < e; ++i)
        {
            Matrix4x4 ttoworld = bones[i].worldToLocalMatrix;
            Matrix4x4 result = ttoworld * _renderTToWorld;
            bindpose[i] = result;
        }
        return rootbone;
    }

    /// <summary>
    /// Overwrites serializedChunk with a fresh packing of both tables, so it must run after any
    /// change to them for that change to survive saving; both arrays must be non-null.
    /// </summary>
    public void Serialize()
    {
        using(MemoryStream ms = new MemoryStream())
        {
            using(BinaryWriter writer = new BinaryWriter(ms))
            {
                writer.Write(boneInfo.Length);
                foreach(SkeletonBone bone in boneInfo)
                {
                    Serialize(writer, bone);
                }

                writer.Write(globalInfo.Length);
                foreach (SkeletonBone bone in globalInfo)
                {
                    Serialize(writer, bone);
                }
                serializedChunk = ms.ToArray();
            }
        }
    }

    /// <summary>
    /// Runs only when boneInfo is null and a chunk is there, so an already loaded table is never
    /// overwritten. Reads must mirror Serialize field for field.
    /// </summary>
    public void DeSerialize()
    {
        if(boneInfo == null && serializedChunk != null)
        {
            using (MemoryStream ms = new MemoryStream(serializedChunk))
            {
                using (BinaryReader reader = new BinaryReader(ms))
                {
                    int count = reader.ReadInt32();
                    boneInfo = new SkeletonBone[count];
                    for (int i = 0; i < count; i++)
                    {
                        boneInfo[i] = DeSerializeSkeletonBone(reader);
                    }

                    count = reader.ReadInt32();
                    globalInfo = new SkeletonBone[count];
                    for (int i = 0; i < count; i++)
                    {
                        globalInfo[i] = DeSerializeSkeletonBone(reader);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Field order is name, position, rotation, scale, flag, the same as Serialize(BinaryWriter,
    /// SkeletonBone); changing either side alone makes every stored chunk unreadable.
    /// </summary>
    SkeletonBone DeSerializeSkeletonBone(BinaryReader reader)
    {
        return new SkeletonBone()
        {
            name = reader.ReadString(),
            position = DeserializeVector3(reader),
            rotation = DeSerializeQuaternion(reader),
            scale = DeserializeVector3(reader),
            transformModified = reader.ReadInt32(),
        };
    }

    Quaternion DeSerializeQuaternion(BinaryReader reader)
    {
        Quaternion value = new Quaternion();
        value.x = reader.ReadSingle();
        value.y = reader.ReadSingle();
        value.z = reader.ReadSingle();
        value.w = reader.ReadSingle();

        return value;
    }

    Vector3 DeserializeVector3(BinaryReader reader)
    {
        Vector3 value = new Vector3();
        value.x = reader.ReadSingle();
        value.y = reader.ReadSingle();
        value.z = reader.ReadSingle();

        return value;
    }

    void Serialize(BinaryWriter writer, SkeletonBone bone)
    {
        // BinaryWriter prefixes the string with its byte length, which ReadString uses to find
        // where the name ends.
        writer.Write(bone.name);

        Serialize(writer, bone.position);
        Serialize(writer, bone.rotation);
        Serialize(writer, bone.scale);

        writer.Write(bone.transformModified);
    }

    void Serialize(BinaryWriter writer, Quaternion value)
    {
        writer.Write(value.x);
        writer.Write(value.y);
        writer.Write(value.z);
        writer.Write(value.w);
    }

    void Serialize(BinaryWriter writer, Vector3 value)
    {
        writer.Write(value.x);
        writer.Write(value.y);
        writer.Write(value.z);
    }

    /// <summary>
    /// globalInfo is taken from the avatar's own transform down and boneInfo from the root bone
    /// child; the closing Serialize call is what makes both tables persist.
    /// </summary>
    public void Init(GameObject baseAvatar)
    {
        Transform locator = baseAvatar.transform;
        globalInfo = GetInfo(locator);

        // A missing root bone leaves boneInfo empty, since AddChilds ignores null.
        Transform rootbone = baseAvatar.transform.FindChild(RootBoneName);
        boneInfo = GetInfo(rootbone);
        Serialize();
    }

    /// <summary>
    /// Returns the table index for a bone name, or -1 when the name is absent or no table can be
    /// unpacked. Two bones with the same name make Dictionary.Add throw while the dictionary is
    /// built.
    /// </summary>
    public int GetBoneArrayIndex(string bname)
    {
        if (_dict == null)
        {
            DeSerialize();
            if (boneInfo == null)
            {
                return -1;
            }
            _dict = new Dictionary<string, int>(boneInfo.Length);
            for (int i = 0; i < boneInfo.Length; i++)
            {
                _dict.Add(boneInfo[i].name, i);
            }
        }

        int ind;
        if(_dict.TryGetValue(bname, out ind))
        {
            return ind;
        }
        return -1;
    }

    /// <summary>
    /// An out-of-range index and a missing table both give an empty string rather than an error.
    /// </summary>
    public string GetBoneName(int ind)
    {
        if(boneInfo == null)
        {
            DeSerialize();
        }
        if (boneInfo != null && ind >= 0 && ind < boneInfo.Length)
        {
            return boneInfo[ind].name;
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the root bone's subtree ordered as boneInfo. Counts must match; if the names differ
    /// in order, each transform is placed at its name's table index, so stored Bip01, Spine, Head
    /// against live Bip01, Head, Spine puts Head at 2 and Spine at 1. An unknown name or a count
    /// mismatch logs an error and returns null.
    /// </summary>
    public Transform[] GetBoneArray(GameObject baseAvatar)
    {
        if (boneInfo == null)
        {
            DeSerialize();
        }

        Transform bone = baseAvatar.transform.FindChild(RootBoneName);

        List<Transform> lst = new List<Transform>(this.boneInfo.Length);
        AddChilds(bone, lst);

        Transform[] arr = lst.ToArray();

        // Fast path: the same count and the same names position by position mean the live order
        // already matches.
        bool match = arr.Length == this.boneInfo.Length;
        if (match)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i].name != this.boneInfo[i].name)
                {
                    match = false;
                    break;
                }
            }
            if (!match)
            {
                Debug.LogWarning("baseAvatar and boneNames order not match");
                // From here match means every live name was found in the table.
                match = true;
                Transform[] result = new Transform[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    int ind = GetBoneArrayIndex(arr[i].name);
                    if (ind >= 0)
                    {
                        result[ind] = arr[i];
                    }
                    else
                    {
                        match = false;
                        break;
                    }
                }
                if (match)
                {
                    arr = result;
                }
            }
        }
        if (match)
        {
            return arr;
        }
        else
        {
            Debug.LogError("baseAvatar and boneNames not match");
        }
        return null;
    }

    /// <summary>
    /// Returns only the transforms whose table indices appear in boneInds, in boneInds order; each
    /// index must lie within 0 to boneInfo.Length - 1. The fast path compares only the listed
    /// positions; on a mismatch the whole subtree is reordered by name and the listed positions are
    /// checked again.
    /// </summary>
    public Transform[] GetBoneArray(GameObject baseAvatar, int[] boneInds)
    {
        if (boneInfo == null)
        {
            DeSerialize();
        }

        if(!baseAvatar)
        {
            return null;
        }

        Transform bone = baseAvatar.transform.FindChild(RootBoneName);

        List<Transform> lst = new List<Transform>(this.boneInfo.Length);
        AddChilds(bone, lst);

        Transform[] arr = lst.ToArray();
        // result[i] pairs with boneInds[i], not with a table index.
        Transform[] result = new Transform[boneInds.Length];

        bool match = arr.Length == this.boneInfo.Length;
        if (match)
        {
            for (int i = 0; i < boneInds.Length; i++)
            {
                int ind = boneInds[i];
                if (arr[ind].name != this.boneInfo[ind].name)
                {
                    match = false;
                    break;
                }
                result[i] = arr[ind];
            }
            if (!match)
            {
                Debug.LogWarning("baseAvatar and boneNames order not match");
                match = true;
                Transform[] avatarbone = new Transform[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    int ind = GetBoneArrayIndex(arr[i].name);
                    if (ind >= 0)
                    {
                        avatarbone[ind] = arr[i];
                    }
                    else
                    {
                        match = false;
                        break;
                    }
                }
                if (match)
                {
                    arr = avatarbone;
                    // Picks are rebuilt from the reordered array, overwriting any taken before the
                    // mismatch.
                    for (int i = 0; i < boneInds.Length; i++)
                    {
                        int ind = boneInds[i];
                        if (arr[ind].name != this.boneInfo[ind].name)
                        {
                            match = false;
                            break;
                        }
                        result[i] = arr[ind];
                    }
                }
            }
        }
        if (match)
        {
            return result;
        }
        else
        {
            Debug.LogError("baseAvatar and boneNames not match");
        }
        return null;
    }

    /// <summary>
    /// Same lookup as GetBoneArrayIndex, over globalInfo and _gdict.
    /// </summary>
    public int GetGlobalArrayIndex(string bname)
    {
        if (_gdict == null)
        {
            DeSerialize();
            if (globalInfo == null)
            {
                return -1;
            }
            _gdict = new Dictionary<string, int>(globalInfo.Length);
            for (int i = 0; i < globalInfo.Length; i++)
            {
                _gdict.Add(globalInfo[i].name, i);
            }
        }

        int ind;
        if (_gdict.TryGetValue(bname, out ind))
        {
            return ind;
        }
        return -1;
    }

    public string GetGlobalName(int ind)
    {
        if (globalInfo == null)
        {
            DeSerialize();
        }
        if (globalInfo != null && ind >= 0 && ind < globalInfo.Length)
        {
            return globalInfo[ind].name;
        }
        return string.Empty;
    }

    /// <summary>
    /// Same matching as GetBoneArray, but over the whole avatar hierarchy from its own transform
    /// and against globalInfo.
    /// </summary>
    public Transform[] GetGlobalArray(GameObject baseAvatar)
    {
        if (globalInfo == null)
        {
            DeSerialize();
        }

        Transform bone = baseAvatar.transform;

        List<Transform> lst = new List<Transform>(this.globalInfo.Length);
        AddChilds(bone, lst);

        Transform[] arr = lst.ToArray();

        bool match = arr.Length == this.globalInfo.Length;
        if (match)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                if (arr[i].name != this.globalInfo[i].name)
                {
                    match = false;
                    break;
                }
            }
            if (!match)
            {
                Debug.LogWarning("baseAvatar and globalNames order not match");
                match = true;
                Transform[] result = new Transform[arr.Length];
                for (int i = 0; i < arr.Length; i++)
                {
                    int ind = GetGlobalArrayIndex(arr[i].name);
                    if (ind >= 0)
                    {
                        result[ind] = arr[i];
                    }
                    else
                    {
                        match = false;
                        break;
                    }
                }
                if (match)
                {
                    arr = result;
                }
            }
        }
        if (match)
        {
            return arr;
        }
        else
        {
            Debug.LogError("baseAvatar and globalNames not match");
        }
        return null;
    }

    /// <summary>
    /// Restores the stored local pose. bonearray must be ordered like boneInfo and hold at least as
    /// many entries, as GetBoneArray returns; boneInfo must already be unpacked, because this
    /// method does not call DeSerialize.
    /// </summary>
    public void SetAvatarTPos(Transform[] bonearray)
    {
        for (int i = 0, e = boneInfo.Length; i < e; ++i)
        {
            bonearray[i].localScale = boneInfo[i].scale;
            bonearray[i].localRotation = boneInfo[i].rotation;
            bonearray[i].localPosition = boneInfo[i].position;
        }
    }

    /// <summary>
    /// SkeletonBone is a struct, so the caller gets a copy; boneInd must be a valid table index.
    /// </summary>
    public SkeletonBone GetBoneSkeleton(int boneInd)
    {
        if (boneInfo == null)
        {
            DeSerialize();
        }

        return boneInfo[boneInd];
    }
}
