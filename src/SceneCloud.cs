/*
 * Keeps a cloud object centered under a static anchor on the horizontal plane and scrolls its
 * texture over time. SetMaterial changes the instance that woke last. Until anchor is assigned by
 * other code, Update does nothing.
 */
using UnityEngine;

public class SceneCloud : MonoBehaviour
{
    private static SceneCloud instance;
    private Transform cachedTransform;
    private Renderer cachedRenderer;
    public float scrollSpeed = 0.01f;
    public static Transform anchor = null;
    private Vector2 textureOffset = Vector2.zero;
    /// <summary>
    /// Only x and z follow the anchor, so the cloud always stays at height -10.
    /// </summary>
    private Vector3 centerPosition = Vector3.up * -10.0f;

    public static void SetMaterial(Material material)
    {
        if(instance == null)
        {
            return;
        }

        instance.cachedRenderer.material = material;
    }

    void Awake()
    {
        instance = this;
    }

	// Use this for initialization
	void Start ()
    {
        cachedTransform = transform;
        cachedRenderer = GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        if(anchor == null)
        {
            return;
        }

        if(cachedRenderer.material == null)
        {
            return;
        }

        centerPosition.x = anchor.position.x;
        centerPosition.z = anchor.position.z;
        cachedTransform.position = centerPosition;

        if(scrollSpeed != 0.0f)
        {
            // The offset grows with elapsed time: at speed 0.01 after 50 seconds, x is 0.5.
            textureOffset.x = Time.time * scrollSpeed;
            cachedRenderer.material.mainTextureOffset = textureOffset;
        }
    }
}
