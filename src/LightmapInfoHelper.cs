/*
 * Saves a renderer's lightmap index and scale-offset into serialized fields while in the editor,
 * and writes them back when the game runs. Start only sets one flag, getValue in the editor or
 * setValue in play mode, and the next Update acts on it once. Either flag can also be ticked in
 * the inspector to repeat the copy. A Renderer on the object takes precedence over a Terrain, and
 * with neither present nothing changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LightmapInfoHelper : MonoBehaviour
{
    public int lightmapIndex;
    public Vector4 lightmapScaleOffset;
    public bool getValue = false;
    public bool setValue = false;

    private void Start()
    {
        if(Application.isPlaying)
        {
            setValue = true;
        }
        else
        {
            getValue = true;
        }
    }

    private void Update()
    {
        // Restore MeshRenderer Lightmap Info
        if(setValue == true)
        {
            // Clearing the flag first means each request runs a single time.
            setValue = false;
            Renderer renderer = GetComponent<Renderer>();
            if(renderer)
            {
                renderer.lightmapIndex = lightmapIndex;
                renderer.lightmapScaleOffset = lightmapScaleOffset;
            }
            else
            {
                Terrain terrain = GetComponent<Terrain>();
                if(terrain)
                {
                    terrain.lightmapIndex = lightmapIndex;
                    terrain.lightmapScaleOffset = lightmapScaleOffset;
                }
            }
        }

        if(getValue == true)
        {
            getValue = false;
            Renderer renderer = GetComponent<Renderer>();
            if(renderer)
            {
                lightmapIndex = renderer.lightmapIndex;
                lightmapScaleOffset = renderer.lightmapScaleOffset;
            }
            else
            {
                Terrain terrain = GetComponent<Terrain>();
                if(terrain)
                {
                    lightmapIndex = terrain.lightmapIndex;
                    lightmapScaleOffset = terrain.lightmapScaleOffset;
                }
            }
        }
    }
}
