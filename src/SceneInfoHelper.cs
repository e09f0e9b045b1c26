/*
 * Captures the scene's fog, skybox and far lightmap textures in the editor, and reapplies them
 * with a cloud material when the game runs. As in the per-renderer helper, Start sets getValue in
 * the editor or setValue in play mode, and Update services each flag once. On restore it also
 * unloads every loaded lightmap texture that the stored list doesn't contain. In play mode it
 * turns off shadows on a Light on the same object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SceneInfoHelper : MonoBehaviour {
    public Material cloudMaterial;

    public Color fogColor;
    public float fogStartDistance;
    public float fogEndDistance;

    public Material skybox;

    public bool setValue = false;
    public bool getValue = false;

    public Texture2D[] lightmaps;

    private void Start()
    {
        if(Application.isPlaying)
        {
            setValue = true;

            Light light = GetComponent<Light>();

            if(light)
            {
                light.shadows = LightShadows.None;
            }
        }
        else
        {
            getValue = true;
        }
    }

    private void Update()
    {        
        // Store Lightmap Info
        if(getValue == true)
        {
            getValue = false;
            fogColor = RenderSettings.fogColor;
            fogStartDistance = RenderSettings.fogStartDistance;
            fogEndDistance = RenderSettings.fogEndDistance;

            skybox = RenderSettings.skybox;

            // Only lightmapFar is stored and near textures are not kept. A scene without lightmaps
            // stores an empty array.
            lightmaps = new Texture2D[LightmapSettings.lightmaps.Length];
            for(int i = 0; i < LightmapSettings.lightmaps.Length; i++)
            {
                lightmaps[i] = LightmapSettings.lightmaps[i].lightmapFar;
            }
        }

        // Restore Lightmap Info
        if(setValue == true)
        {
            setValue = false;
            SceneCloud.SetMaterial(cloudMaterial);

            RenderSettings.fogColor = fogColor;
            RenderSettings.fogStartDistance = fogStartDistance;
            RenderSettings.fogEndDistance = fogEndDistance;

            RenderSettings.skybox = skybox;

            // The set gathers every distinct near and far texture that is loaded right now, so
            // leftovers can be told apart from textures that are kept.
            HashSet<Texture2D> lightmapTexture2DSet = new HashSet<Texture2D>();

            // Collect Other Scene Lightmaps
            for(int i = 0; i < LightmapSettings.lightmaps.Length; i++)
            {
                if(LightmapSettings.lightmaps[i].lightmapNear && !lightmapTexture2DSet.Contains(LightmapSettings.lightmaps[i].lightmapNear))
                {
                    lightmapTexture2DSet.Add(LightmapSettings.lightmaps[i].lightmapNear);
                }

                if(LightmapSettings.lightmaps[i].lightmapFar && !lightmapTexture2DSet.Contains(LightmapSettings.lightmaps[i].lightmapFar))
                {
                    lightmapTexture2DSet.Add(LightmapSettings.lightmaps[i].lightmapFar);
                }
            }
            
            // A null or empty stored list clears the scene's lightmaps entirely.
            if(lightmaps != null && lightmaps.Length > 0)
            {
                LightmapData[] lightmapDatas = new LightmapData[lightmaps.Length];

                for(int i = 0; i < lightmapDatas.Length; i++)
                {
                    // Removing the kept textures leaves only the unreferenced ones. For example,
                    // loaded {A, B, C} and stored [A, C] leaves B to be logged and unloaded.
                    if(lightmapTexture2DSet.Contains(lightmaps[i]))
                    {
                        lightmapTexture2DSet.Remove(lightmaps[i]);
                    }
                    lightmapDatas[i] = new LightmapData();
                    lightmapDatas[i].lightmapFar = lightmaps[i];
                }

                LightmapSettings.lightmaps = lightmapDatas;
            }
            else
            {
                LightmapSettings.lightmaps = null;
            }

            foreach(Texture2D lightmapTexture2D in lightmapTexture2DSet)
            {
                Debug.LogError(lightmapTexture2D);
                Resources.UnloadAsset(lightmapTexture2D);
            }
        }
    }
}
