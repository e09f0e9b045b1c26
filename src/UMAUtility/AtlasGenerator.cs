/*
 * Renders texture atlases by drawing one scene object per overlay into a render texture.
 * PackTexture positions and configures the objects in textureModuleList, which pairs with
 * atDef.ovDefs by index, renders through the given camera and then hides them again.
 * GenerateTexture wraps this with a newly created target, and OrderOverlays sorts overlays largest
 * area first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace UMAUtility
{
    public class AtlasGenerator
    {
        static Material s_mat;
        /// <summary>
        /// The material is created from the shader once and cached, but each read returns a new
        /// copy, which the caller owns and is responsible for destroying.
        /// </summary>
        public static Material packMaterial
        {
            get
            {
                if(s_mat == null)
                { 
                    Shader shader = Shader.Find("UMAUtility/AtlasShaderNew");
                    s_mat = new Material(shader);
                }
                return UnityEngine.Object.Instantiate(s_mat);
            }
        }

        /// <summary>
        /// Selection sort on a copy, largest Area first; the input array is left unchanged. Among
        /// equal areas the earliest wins, since only a strictly larger area replaces the current
        /// best.
        /// </summary>
        public static OverlayElement[] OrderOverlays(OverlayElement[] overlays)
        {
            OverlayElement[] result = new OverlayElement[overlays.Length];
            overlays.CopyTo(result, 0);
            for (int i = 0; i < result.Length - 1; i++)
            {
                int best = i;
                float largest_area = result[i].Area;
                for (int j = i + 1; j < result.Length; j++)
                {
                    float area = result[j].Area;
                    if (area > largest_area)
                    {
                        best = j;
                        largest_area = area;
                    }
                }
                if (i != best)
                {
                    OverlayElement tmp = result[i];
                    result[i] = result[best];
                    result[best] = tmp;
                }
            }
            return result;
        }
        public static Texture GenerateTexture(AtlasDefinition atDef, int textureType, Camera renderCamera, Transform[] textureModuleList)
        {
            // The caller owns the returned texture; RGB565 has no alpha channel, and the depth
            // buffer is 0 bits.
            RenderTexture renderTexture = new RenderTexture(Mathf.FloorToInt(atDef.cropResolution.x), Mathf.FloorToInt(atDef.cropResolution.y), 0, RenderTextureFormat.RGB565, RenderTextureReadWrite.Default);
            PackTexture(atDef, textureType, renderCamera, textureModuleList, renderTexture);
            return renderTexture;
        }
        public static void PackTexture(AtlasDefinition atDef, int textureType, Camera renderCamera, Transform[] textureModuleList, RenderTexture destinationTexture)
        {
            for (int n = 0; n < atDef.ovDefs.Count; n++)
            {
                OverlayDefinition overlayDefinition = atDef.ovDefs[n];
                Transform transform = textureModuleList[n];
                OverlayElement source = overlayDefinition.source;
                // Layout is set only when textureType is 0, so later types reuse the positions
                // from that pass. The object is centred in the crop area: a region at x 0, 320
                // wide, in a 512-wide crop sits at 0 + (320 - 512) * 0.5 = -96.
                if (textureType == 0)
                {
                    transform.localScale = new Vector3(overlayDefinition.atlasRegion.width, overlayDefinition.atlasRegion.height, 1f);
                    transform.localPosition = new Vector3(overlayDefinition.atlasRegion.xMin + (overlayDefinition.atlasRegion.width - atDef.cropResolution.x) * 0.5f, overlayDefinition.atlasRegion.yMin + (overlayDefinition.atlasRegion.height - atDef.cropResolution.y) * 0.5f, 3f);
                }
                if (source.textureList[textureType])
                {
                    source.textureList[textureType].filterMode = FilterMode.Point;
                    source.textureList[0].filterMode = FilterMode.Point;
                }
                // sharedMaterial is edited, so the change reaches every renderer that uses that
                // material.
                Material sharedMaterial = transform.GetComponent<Renderer>().sharedMaterial;
                sharedMaterial.SetColor("_TexUV_ST", source.TexUV_ST);
                sharedMaterial.SetTexture("_MainTex", source.textureList[textureType]);
                if (source.textureList.Length > 1)
                    sharedMaterial.SetTexture("_ExtraTex", source.textureList[1]);
                sharedMaterial.SetColor("_Color", source.GetMultiplier(textureType));
                sharedMaterial.SetColor("_AdditiveColor", source.GetAdditive(textureType));
                transform.gameObject.SetActive(true);
            }
            destinationTexture.filterMode = FilterMode.Point;
            // The camera's own target is saved and restored around the render, leaving the camera
            // as it was.
            RenderTexture targetTexture = renderCamera.targetTexture;
            renderCamera.targetTexture = destinationTexture;
            renderCamera.Render();
            renderCamera.targetTexture = targetTexture;
            for (int m = 0; m < atDef.ovDefs.Count; m++)
            {
                textureModuleList[m].gameObject.SetActive(false);
            }
            // Point filtering is kept while drawing; afterwards the atlas is switched to bilinear,
            // clamped sampling.
            destinationTexture.filterMode = FilterMode.Bilinear;
            destinationTexture.wrapMode = TextureWrapMode.Clamp;
        }
    }
}
