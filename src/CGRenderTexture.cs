/*
 * Renders single objects into textures through numbered offscreen cameras, each slot owning a
 * 512x512 texture. Draw creates slots up to the requested index, clears the slot's camera of
 * earlier children, then puts the new object in front of it and turns the camera on. Slot 0 is the
 * template camera itself and later slots are clones. The mini-map line uses a separate camera
 * outside the slot list, which StopAll does not touch. Every static member depends on instance,
 * which Awake sets.
 */
using System.Collections.Generic;
using UnityEngine;

public class CGRenderTexture : MonoBehaviour
{
	static CGRenderTexture instance = null;
	static List<Camera> cameras = new List<Camera>();
	public Light templateLight;
	public Camera templateCamera;
	public Camera miniLineCamera;

	public static Light light
    {
		get
        {
			// Throws until a CGRenderTexture has run Awake, since instance starts as null.
			return instance.templateLight;
		}
	}

	void Awake()
    {
		instance = this;

		// Cameras of an earlier load of the scene are gone; creating slot 0 anew turns this template
		// camera itself into camera 0.
		cameras.Clear();
		Draw( 0, null );
	}

	public static RenderTexture Draw( int index, GameObject renderObject, float offsetY = 0.0f )
    {
		// Missing slots are filled one by one: Draw(3) with one slot creates slots 1, 2 and 3.
		// Camera i sits 10*i units along x under the template's parent (slot 3 at x = 30), and
		// names count from 1, so slot 0 is "RenderTextureCamera (1)".
		if(index >= cameras.Count)
        {
			for(int i = cameras.Count; i <= index; i ++)
            {
				RenderTexture renderTexture = new RenderTexture( 512, 512, 24, RenderTextureFormat.Default, RenderTextureReadWrite.Default );
				renderTexture.antiAliasing = 2;
				renderTexture.wrapMode = TextureWrapMode.Clamp;
				renderTexture.filterMode = FilterMode.Bilinear;
				Camera camera = null;

				if(i == 0)
                {
					camera = instance.templateCamera;
				}
                else
                {
					camera = Instantiate<Camera>( instance.templateCamera ).GetComponent<Camera>();
				}

				camera.name = "RenderTextureCamera (" + (i + 1).ToString() + ")";
				camera.transform.SetParent( instance.templateCamera.transform.parent );
				camera.transform.localPosition = Vector3.right * i * 10;
				camera.targetTexture = renderTexture;
				camera.gameObject.SetActive( false );
				cameras.Add(camera);
			}
		}
	
		// Destroy is deferred to the end of the frame, so the children stay in place and indexing
		// by j stays valid during the loop.
		for(int j = 0; j < cameras[index].transform.childCount; j ++ )
        {
			Destroy( cameras[index].transform.GetChild(j).gameObject );
		}

		// A null object leaves the camera as it is and only returns its texture; Awake relies on
		// this to create slot 0 without showing anything.
		if(renderObject != null)
        {
			renderObject.transform.SetParent( cameras[index].GetComponent<Camera>().transform );
			// The object is placed 5 units in front of the camera, raised by offsetY, and moved to
			// layer 9.
			renderObject.transform.localPosition = new Vector3( 0.0f, offsetY, 5.0f );
			LuaHelper.SetLayerRecursively ( renderObject.transform, 9 );
			cameras[ index ].gameObject.SetActive( true );
		}

		return cameras[index].targetTexture;
	}

	public static RenderTexture DrawMiniMapLine(GameObject renderObject)
	{
		// This camera is created on first use unless one was assigned, and its x of -10 keeps it
		// apart from the slot cameras at 0, 10, 20 and so on.
		if( null == instance.miniLineCamera )
		{
			RenderTexture renderTexture = new RenderTexture( 512, 512, 24, RenderTextureFormat.Default, RenderTextureReadWrite.Default );
			renderTexture.antiAliasing = 2;
			renderTexture.wrapMode = TextureWrapMode.Clamp;
			renderTexture.filterMode = FilterMode.Bilinear;
			Camera camera = null;
			
			camera = Instantiate<Camera>( instance.templateCamera ).GetComponent<Camera>();

			camera.name = "RenderTextureMiniMapLineCamera";
			camera.transform.SetParent( instance.templateCamera.transform.parent );
			camera.transform.localPosition = Vector3.right * -10;
			camera.targetTexture = renderTexture;
			camera.gameObject.SetActive( false );
			instance.miniLineCamera = camera;
		}
		
		for(int j = 0; j < instance.miniLineCamera.transform.childCount; j ++ )
		{
			Destroy( instance.miniLineCamera.transform.GetChild(j).gameObject );
		}
		
		if(renderObject != null)
		{
			renderObject.transform.SetParent( instance.miniLineCamera.GetComponent<Camera>().transform );
			renderObject.transform.localPosition = new Vector3( 0.0f, 0.0f, 5.0f );
			LuaHelper.SetLayerRecursively ( renderObject.transform, 9 );
			instance.miniLineCamera.gameObject.SetActive( true );
		}
		
		return instance.miniLineCamera.targetTexture;
	}

	public static void StopAll()
    {
		for(int i = 0; i < cameras.Count; i ++)
        {
			Stop( i );
		}
	}

	public static void Stop( int index )
    {		
		// An index past the last slot is ignored. Stopping removes the rendered object and
		// switches the camera off, but the slot's texture is kept for reuse.
		if(index >= cameras.Count)
			return;
		
		for(int j = 0; j < cameras[index].transform.childCount; j ++ )
        {
			Destroy( cameras[index].transform.GetChild( j ).gameObject );
		}

		cameras[index].gameObject.SetActive( false );
	}
}
