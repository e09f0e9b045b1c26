using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class IOC : MonoBehaviour {

    public LayerMask layerMask;
    /* add extra occludees that are not in the regular layerMask */
    public int occludeeLayer;

    /* samples amount of rays per frame. The higher the more accurate. */
    public int samples;

    /* the fov of the raycasting camera. The bigger the wider. */
    public float raysFov;

    /* preCullCheck prevents objects that lie behind any bounding sphere from being hidden.
     * Turn off to get a more performed but less accurate result. */
    public bool preCullCheck;

    /* limit the raycast distance. */
    [Tooltip("Limit the raytracing distance. Set to 0 for no limit.")]
    public float viewDistance;

    /* frame delay until an object is hidden. */
    [Tooltip("The frame delay until an object is hidden. Set to 0 for no delay.")]
    public int hideDelay;

    /* whether or not shadows should be switched off when the object is hidden. */
    [Tooltip("Switch Off Shadows when the object is hidden.")]
    public bool realtimeShadows;

    /* Level Of Detail in percentile for the IOCcomp scripts on the objects.
       Higher values will result in better performance,
       lower values will result in more visible but imperceptible changes. */
    [Tooltip("Raytrace LOD1 distance in percentile. Greater values will result in better performance.")]
    public float lod1Distance = 0f;
    [Tooltip("Raytrace LOD2 distance in percentile. Greater values will result in better performance.")]
    public float lod2Distance = 0f;

    /* lightProbes sets the number of light probes added to the scene. */
    [Header("Light Probes")]
    [Tooltip("Amount of Light Probes to be added to the Scene.")]
    public int lightProbes = 0;
    /* probeRadius sets the radius of the light probe sphere.
       Turning pre cull checking off is recommended when adding light probes */
    [Tooltip("Radius of the light probe sphere. Turning pre-cull checking off is recommended when using this feature.")]
    public float probeRadius = 0f;

    private Camera rayCaster;
    private static List<Camera> cameras = new List<Camera>();
    private static CullingGroup cullingGroup = null;
    private static BoundingSphere[] boundingSpheres = new BoundingSphere[POOL_SIZE];
    private static int boundingSphereCount = 0;

    private const int POOL_SIZE = 1024 * 2;
    private int[] sphereIndices = new int[POOL_SIZE];

    private int pixels;
    private float[] hx;
    private float[] hy;

    private int currentSphereIndex = 0;
    private int haltonIndex = 0;

    private Ray r;
    private RaycastHit hit;

    private IOCcomp iocComp;

    public static IOC instance { get; private set; }

    public static Camera activeCamera
    {
        get
        {
            return cullingGroup.targetCamera;
        }
    }

    void Awake()
    {

        instance = this;

        // Zero becomes 100, which then caps every raycast and the far clip of cameras added later.
        if (viewDistance == 0)
            viewDistance = 100;

        // The culling group reads this static array by reference, so spheres written later count
        // once the count is raised. A group left by an earlier IOC is disposed first.
        if (cullingGroup != null)
            cullingGroup.Dispose();
        cullingGroup = new CullingGroup();
        cullingGroup.SetBoundingSpheres(boundingSpheres);
        cullingGroup.SetBoundingSphereCount(0);
    }

    void Start()
    {
        // One Halton sample per four screen pixels; a 1920x1080 screen gives 518400 entries per
        // array.
        pixels = (Mathf.FloorToInt(Screen.width * Screen.height / 4f));

        /* halton sequences should cover the screen space evenly */
        hx = new float[pixels];
        hy = new float[pixels];

        for (int i = 0; i < pixels; i++)
        {
            // Bases 2 and 3 are coprime, so pairs spread evenly over the unit square used as
            // viewport coordinates.
            hx[i] = HaltonSequence(i, 2);
            hy[i] = HaltonSequence(i, 3);
        }

        rayCaster = (new GameObject("RayCaster")).AddComponent<Camera>();
        rayCaster.enabled = false;
        rayCaster.clearFlags = CameraClearFlags.Nothing;
        rayCaster.cullingMask = 0; // raycast camera doesn't need to render anything visibly
        rayCaster.fieldOfView = raysFov;
        rayCaster.transform.parent = transform;
        rayCaster.transform.localPosition = Vector3.zero;
        rayCaster.transform.localRotation = Quaternion.identity;
        rayCaster.transform.localScale = Vector3.one;
    }

    void Update()
    {
        for (int i = 0; i < cameras.Count; i++)
        {
            Camera camera = cameras[i];

            // Skips destroyed or inactive cameras; the break below means only the first usable one
            // is processed.
            if (!camera || !camera.isActiveAndEnabled) continue;

            if (cullingGroup.targetCamera != camera)
            {
                cullingGroup.targetCamera = camera;
                rayCaster.transform.parent = camera.transform;
                rayCaster.transform.localPosition = Vector3.zero;
                rayCaster.transform.localRotation = Quaternion.identity;
                rayCaster.transform.localScale = Vector3.one;
                // Aspect and clip planes follow the target camera, while the field of view stays
                // raysFov.
                rayCaster.aspect = camera.aspect;
                rayCaster.nearClipPlane = camera.nearClipPlane;
                rayCaster.farClipPlane = camera.farClipPlane;
            }

            int visibleCount = cullingGroup.QueryIndices(true, sphereIndices, 0);
            for (int j = 0; j < visibleCount; j++)
            {
                // One ray per visible sphere each frame; the wrap keeps the persisted index inside
                // the current visible count.
                if (currentSphereIndex >= visibleCount) currentSphereIndex = 0;
                BoundingSphere sphere = boundingSpheres[sphereIndices[currentSphereIndex]];
                // Aiming at a random point on the sphere surface lets successive frames probe
                // different parts of the object.
                Vector3 rand = UnityEngine.Random.onUnitSphere * sphere.radius;
                Vector3 position = rand + sphere.position;
                Vector3 origin = camera.transform.position;
                r = new Ray(origin, position - origin);
                if (Physics.Raycast(r, out hit, viewDistance, layerMask.value)) Unhide(hit.transform, hit);
                currentSphereIndex++;
            }

            // The loop bound is inclusive, so samples + 1 viewport rays are cast per frame.
            for (int sample = 0; sample <= samples; sample++)
            {
                if (haltonIndex >= pixels) haltonIndex = 0;
                r = rayCaster.ViewportPointToRay(new Vector3(hx[haltonIndex], hy[haltonIndex], 0));
                if (Physics.Raycast(r, out hit, viewDistance, layerMask.value)) Unhide(hit.transform, hit);
                haltonIndex++;
            }
            break;
        }
    }

    void Unhide(Transform t, RaycastHit hit)
    {
        // Climbs parents until an IOCcomp is found, so a hit on a child collider reveals its
        // owner.
        if (iocComp = t.GetComponent<IOCcomp>())
        {
            iocComp.UnHide(hit);
        }
        else if (t.parent != null)
        {
            Unhide(t.parent, hit);
        }
    }

    /// <summary>
    /// Radical inverse of index in base b, in [0,1): index 6 in base 2 is 110, mirrored to 0.011,
    /// giving 0.375.
    /// </summary>
    float HaltonSequence(int index, int b)
    {
        float r = 0;
        float f = 1.0f / b;

        int i = index;
        while (i > 0)
        {
            r += f * (i % b);
            i = Mathf.FloorToInt(i / b);
            f /= b;
        }

        return r;
    }

    public static void AddCamera(Camera camera)
    {
        if (camera == null)
            return;

        if (!cameras.Contains(camera))
        {
            // Needs instance, so call only after IOC.Awake; far clip becomes viewDistance.
            camera.farClipPlane = instance.viewDistance;
            if (camera.GetComponent<SphereCollider>() == null)
            {
                SphereCollider sphereCollider = camera.gameObject.AddComponent<SphereCollider>();
                sphereCollider.radius = 1.0f;
                sphereCollider.isTrigger = true;
            }
            cameras.Add(camera);
        }
    }

    public static void ClearBoundingSphere()
    {
        boundingSphereCount = 0;
        cullingGroup.SetBoundingSphereCount(boundingSphereCount);
    }

    /// <summary>
    /// No bounds check: the pool holds POOL_SIZE (2048) spheres and a further call throws.
    /// </summary>
    public static void AddBoundingSphere(BoundingSphere sphere)
    {
        boundingSpheres[boundingSphereCount] = sphere;
        boundingSphereCount++;
        cullingGroup.SetBoundingSphereCount(boundingSphereCount);
    }

    void OnApplicationQuit()
    {
        cullingGroup.Dispose();
        cullingGroup = null;
    }

}
