/*
 * Holds a terrain's heightmap, splat alphamaps, detail layers and tree instances as plain arrays,
 * and moves them between a binary buffer, a file and a live Unity Terrain. The byte-array
 * constructor reads exactly the layout that Save writes. Each section starts with its counts and
 * is followed by its cells in a fixed loop order. The tree count comes last, followed by one
 * fixed-size record per tree. AssignToTerrain takes prototypes and render settings from a base
 * terrain and writes the stored maps and trees onto the target, so stored layer and prototype
 * indexes only make sense against a base terrain whose prototype lists match.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// 用于存储Terrain的信息。
/// </summary>
[Serializable]
public class ArtifactTerrainData
{
    public int heightmapResolution;
    /// <summary>
    /// Indexed [i, j] in the same order the read and write loops use; a resolution of 513 stores
    /// 263169 floats.
    /// </summary>
    public float[,] heightmaps;

    public int alphamapLayers;
    public int alphamapResolution;
    /// <summary>
    /// Indexed [row, column, layer], while the byte stream stores it layer by layer: every cell of
    /// layer 0, then every cell of layer 1, and so on.
    /// </summary>
    public float[,,] alphamaps;

    public int detailLayers;
    public int detailResolution;
    /// <summary>
    /// One square int grid per detail layer, each detailResolution on a side; the layers are
    /// separate arrays rather than a third dimension.
    /// </summary>
    public int[][,] detailmaps;
    /// <summary>
    /// Initialised here so the reading constructor can append trees to it directly.
    /// </summary>
    public List<TreeInstance> treeInstances = new List<TreeInstance>();

    /// <summary>
    /// Leaves every array null and every count at zero; the caller fills the fields before Save or
    /// AssignToTerrain.
    /// </summary>
    public ArtifactTerrainData()
    {

    }

    /// <summary>
    /// 从一个资源中读取。
    /// </summary>
    /// <param name="buffer"></param>
    public ArtifactTerrainData(byte[] buffer)
    {
        // Reads with BinaryReader's little-endian encoding, so the buffer must follow Save's
        // layout exactly; a buffer that ends early throws EndOfStreamException partway through.
        using (MemoryStream memoryStream = new MemoryStream(buffer))
        {
            using (BinaryReader binaryReader = new BinaryReader(memoryStream))
            {
                heightmapResolution = binaryReader.ReadInt32();
                // Example: a stored resolution of 513 means the next 263169 floats (1052676 bytes)
                // are the heights.
                heightmaps = new float[heightmapResolution, heightmapResolution];

                for (int i = 0; i < heightmapResolution; i++)
                {
                    for (int j = 0; j < heightmapResolution; j++)
                    {
                        heightmaps[i, j] = binaryReader.ReadSingle();
                    }
                }

                alphamapLayers = binaryReader.ReadInt32();
                alphamapResolution = binaryReader.ReadInt32();
                alphamaps = new float[alphamapResolution, alphamapResolution, alphamapLayers];

                for (int i = 0; i < alphamapLayers; i++)
                {
                    for (int j = 0; j < alphamapResolution; j++)
                    {
                        for (int k = 0; k < alphamapResolution; k++)
                        {
                            // Layer is the outermost loop here but the last array index, which
                            // matches the order Save writes.
                            alphamaps[j, k, i] = binaryReader.ReadSingle();
                        }
                    }
                }

                detailLayers = binaryReader.ReadInt32();
                detailResolution = binaryReader.ReadInt32();
                detailmaps = new int[detailLayers][,];

                for (int i = 0; i < detailLayers; i++)
                {
                    detailmaps[i] = new int[detailResolution, detailResolution];

                    for (int j = 0; j < detailResolution; j++)
                    {
                        for (int k = 0; k < detailResolution; k++)
                        {
                            detailmaps[i][j, k] = binaryReader.ReadInt32();
                        }
                    }
                }

                // The tree count is followed by one 36-byte record per tree. Each record holds six
                // floats (position x, y, z, width scale, height scale, rotation), four color
                // bytes, four lightmap color bytes and an int prototype index.
                int length = binaryReader.ReadInt32();

                for (int i = 0; i < length; i++)
                {
                    // TreeInstance is a struct, so its fields are set on this local value and the
                    // finished copy is added to the list.
                    TreeInstance tree = new TreeInstance();
                    tree.position.x = binaryReader.ReadSingle();
                    tree.position.y = binaryReader.ReadSingle();
                    tree.position.z = binaryReader.ReadSingle();
                    tree.widthScale = binaryReader.ReadSingle();
                    tree.heightScale = binaryReader.ReadSingle();
                    tree.rotation = binaryReader.ReadSingle();
                    tree.color.r = binaryReader.ReadByte();
                    tree.color.g = binaryReader.ReadByte();
                    tree.color.b = binaryReader.ReadByte();
                    tree.color.a = binaryReader.ReadByte();
                    tree.lightmapColor.r = binaryReader.ReadByte();
                    tree.lightmapColor.g = binaryReader.ReadByte();
                    tree.lightmapColor.b = binaryReader.ReadByte();
                    tree.lightmapColor.a = binaryReader.ReadByte();
                    tree.prototypeIndex = binaryReader.ReadInt32();
                    treeInstances.Add(tree);
                }

                binaryReader.Close();
            }
        }
    }

    /// <summary>
    /// 保存Terrain数据
    /// </summary>
    /// <param name="path"></param>
    public void Save(string path)
    {
        // CreateNew throws if a file already exists at path, so an existing file is never
        // overwritten.
        using (FileStream fileStream = new FileStream(path, FileMode.CreateNew))
        {
            using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
            {
                // Each section is written in the same field and loop order the byte-array
                // constructor reads; changing one side without the other breaks loading.
                binaryWriter.Write(heightmapResolution);

                for (int i = 0; i < heightmapResolution; i++)
                {
                    for (int j = 0; j < heightmapResolution; j++)
                    {
                        binaryWriter.Write(heightmaps[i, j]);
                    }
                }

                binaryWriter.Write(alphamapLayers);
                binaryWriter.Write(alphamapResolution);

                for (int i = 0; i < alphamapLayers; i++)
                {
                    for (int j = 0; j < alphamapResolution; j++)
                    {
                        for (int k = 0; k < alphamapResolution; k++)
                        {
                            binaryWriter.Write(alphamaps[j, k, i]);
                        }
                    }
                }

                binaryWriter.Write(detailLayers);
                binaryWriter.Write(detailResolution);

                for (int i = 0; i < detailLayers; i++)
                {
                    for (int j = 0; j < detailResolution; j++)
                    {
                        for (int k = 0; k < detailResolution; k++)
                        {
                            binaryWriter.Write(detailmaps[i][j, k]);
                        }
                    }
                }

                binaryWriter.Write(treeInstances.Count);

                for (int i = 0; i < treeInstances.Count; i++)
                {
                    binaryWriter.Write(treeInstances[i].position.x);
                    binaryWriter.Write(treeInstances[i].position.y);
                    binaryWriter.Write(treeInstances[i].position.z);
                    binaryWriter.Write(treeInstances[i].widthScale);
                    binaryWriter.Write(treeInstances[i].heightScale);
                    binaryWriter.Write(treeInstances[i].rotation);
                    // Color32 channels are bytes, so each Write here emits a single byte, matching
                    // the ReadByte calls on load.
                    binaryWriter.Write(treeInstances[i].color.r);
                    binaryWriter.Write(treeInstances[i].color.g);
                    binaryWriter.Write(treeInstances[i].color.b);
                    binaryWriter.Write(treeInstances[i].color.a);
                    binaryWriter.Write(treeInstances[i].lightmapColor.r);
                    binaryWriter.Write(treeInstances[i].lightmapColor.g);
                    binaryWriter.Write(treeInstances[i].lightmapColor.b);
                    binaryWriter.Write(treeInstances[i].lightmapColor.a);
                    binaryWriter.Write(treeInstances[i].prototypeIndex);
                }

                binaryWriter.Flush();
                binaryWriter.Close();
            }
        }
    }

    /// <summary>
    /// 赋值当Terrain中。
    /// </summary>
    /// <param name="terrain"></param>
    public void AssignToTerrain(ref Terrain terrain, Terrain baseTerrain)
    {
        // Prototypes are taken from the base terrain before any map is applied, because alphamap
        // layers, detail layers and each tree's prototypeIndex are indexes into these lists.
        terrain.terrainData.splatPrototypes = baseTerrain.terrainData.splatPrototypes;
        terrain.terrainData.detailPrototypes = baseTerrain.terrainData.detailPrototypes;
        terrain.terrainData.treePrototypes = baseTerrain.terrainData.treePrototypes;

        // Render and distance settings are copied unchanged from the base terrain; none of them
        // are stored in this data.
        terrain.basemapDistance = baseTerrain.basemapDistance;
        terrain.castShadows = baseTerrain.castShadows;
        terrain.detailObjectDensity = baseTerrain.detailObjectDensity;
        terrain.detailObjectDistance = baseTerrain.detailObjectDistance;
        terrain.heightmapMaximumLOD = baseTerrain.heightmapMaximumLOD;
        terrain.heightmapPixelError = baseTerrain.heightmapPixelError;
        terrain.treeBillboardDistance = baseTerrain.treeBillboardDistance;
        terrain.treeCrossFadeLength = baseTerrain.treeCrossFadeLength;
        terrain.treeDistance = baseTerrain.treeDistance;
        terrain.treeMaximumFullLODCount = baseTerrain.treeMaximumFullLODCount;

        // Each resolution is set before the matching Set call so the terrain's map has the size of
        // the stored array; the alphamap pair below follows the same order.
        terrain.terrainData.heightmapResolution = this.heightmapResolution;
        terrain.terrainData.SetHeights(0, 0, this.heightmaps);
        terrain.terrainData.alphamapResolution = this.alphamapResolution;
        terrain.terrainData.SetAlphamaps(0, 0, this.alphamaps);
        // The second argument is Unity's resolution per patch, fixed at 8 here.
        terrain.terrainData.SetDetailResolution(this.detailResolution, 8);

        for (int i = 0; i < this.detailLayers; i++)
        {
            terrain.terrainData.SetDetailLayer(0, 0, i, this.detailmaps[i]);
        }

        // Trees are appended with AddTreeInstance; trees already on the target terrain are not
        // removed here.
        for (int i = 0; i < this.treeInstances.Count; i++)
        {
            terrain.AddTreeInstance(this.treeInstances[i]);
        }

        terrain.terrainData.size = baseTerrain.terrainData.size;
    }
}
