/*
 * Captures a 360-degree view from this object's camera into a cubemap and converts it into a flat
 * dome image shown on the screen object's material. Awake allocates the cubemap, the output
 * texture and the conversion material. Start launches a coroutine that repeatedly renders the
 * cubemap, sets the material parameters (including this object's rotation) and blits the cubemap
 * through the material into the output texture. OnDestroy releases both textures and the material.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;

public class Camera360 : MonoBehaviour
{
    private bool m_Fisheye;
    private RenderTexture _cubemapFbo;
    private Material _cubemapToDomeMaterial;

    private int fisheyeDstWidth;
    private int fisheyeDstHeight;

    private bool isDiagonal;

    private int faceMask;

    private Camera _camera;

    private float horizon = 185.0f;

    public RenderTexture cookie;

    public GameObject screen;


    private void Awake()
    {
        _camera = GetComponent<Camera>();
        // The camera draws nothing during normal rendering and renders only when the coroutine
        // asks it to.
        _camera.enabled = false;

        if (!_cubemapToDomeMaterial)
        {
            _cubemapToDomeMaterial = new Material(Shader.Find("Talmefen/CubemapToDome"));
        }

        // The six low bits are set, one per cubemap face, so all six faces are rendered.
        faceMask = 0x3F;

        _cubemapFbo = new RenderTexture(2048, 2048, 24, RenderTextureFormat.ARGB32);
        _cubemapFbo.dimension = TextureDimension.Cube;


        float aspectRatio = 4.0f / 3.0f;

        int newWidth = 1920;
        // 1920 / (4/3) = 1440, which gives a 4:3 output texture that matches the _Aspect value
        // sent to the material.
        int newHeight = (int)(newWidth / aspectRatio);


        cookie = new RenderTexture(newWidth, newHeight, 0, RenderTextureFormat.ARGB32);
        cookie.wrapMode = TextureWrapMode.Clamp;
        cookie.useMipMap = false;
        cookie.filterMode = FilterMode.Bilinear;

        fisheyeDstWidth = _cubemapFbo.width;
        fisheyeDstHeight = _cubemapFbo.height;

        // screen must already be assigned with a Renderer when Awake runs, because its material is
        // given the output texture here.
        screen.GetComponent<Renderer>().material.mainTexture = cookie;
    }

    private void Start()
    {
        StartCoroutine(DoRender());
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void OnDestroy()
    {
        if (_cubemapFbo)
        {
            _cubemapFbo.Release();
            Destroy(_cubemapFbo);
        }
        if (cookie)
        {
            cookie.Release();
            Destroy(cookie);
        }
        if (_cubemapToDomeMaterial)
        {
            Destroy(_cubemapToDomeMaterial);
        }
    }

    private IEnumerator DoRender()
    {
        while (true)
        {
            // The capture runs after the scene has finished rendering for the current frame.
            yield return new WaitForEndOfFrame();

            float separation = _camera.stereoSeparation;
            // Separation is zeroed for the mono capture and restored right after, so the camera's
            // own setting is unchanged.
            _camera.stereoSeparation = 0.0f;
            _camera.RenderToCubemap(_cubemapFbo,
                faceMask, Camera.MonoOrStereoscopicEye.Mono);
            _camera.stereoSeparation = separation;

            _cubemapToDomeMaterial.SetInt("_IsFulldome", 1);
            _cubemapToDomeMaterial.SetFloat("_Horizon", horizon);
            _cubemapToDomeMaterial.SetFloat("_DomeTilt", 90f);
            _cubemapToDomeMaterial.SetInt("_Masked", 1);
            _cubemapToDomeMaterial.SetVector("_Rotation",
                new Vector4(gameObject.transform.rotation.x,
                    gameObject.transform.rotation.y,
                    gameObject.transform.rotation.z,
                    gameObject.transform.rotation.w));

            _cubemapToDomeMaterial.SetInt("_IsFillR", 0);
            _cubemapToDomeMaterial.SetInt("_Diagonal", isDiagonal ? 1 : 0);

            _cubemapToDomeMaterial.SetFloat("_Aspect", 4.0f / 3.0f);
            // fisheyeDstWidth is the cubemap width set in Awake, so the ratio is 1.
            _cubemapToDomeMaterial.SetFloat("_Ratio",
                _cubemapFbo.width / (float)fisheyeDstWidth);

            Graphics.Blit(_cubemapFbo, cookie, _cubemapToDomeMaterial);

            // The 0.05 s pause means the dome image updates at most about 20 times per second.
            yield return new WaitForSeconds(0.05f);
        }
    }
}
