/*
 * Draws frameCount nested rectangular borders around a width by height area as one mesh, then
 * animates per-vertex alpha so they appear and fade from the outside in. _Init, run from Awake,
 * builds the vertices, uvs and triangles once and then hides the object. Show activates it and
 * starts an animTime timer; Update rewrites the mesh colors each frame from that timer and calls
 * Hide when it runs out, which zeroes every alpha and deactivates the object. Show and Hide do
 * nothing when already in that state.
 */
using UnityEngine;

public class MinEffect : MonoBehaviour
{
    /// <summary>
    /// Each border uses 32 vertices, so the arrays hold frameCount*16*2 = 96 entries; cornerSize is
    /// both a strip's thickness and the length of its textured ends.
    /// </summary>
    const int frameCount = 3;
    const float cornerSize = .5f;
    const float animTime = .5f;

    public float width;
    public float height;

    public Texture texture;
    public Color color;

    public bool shown
    {
        get
        {
            return gameObject.activeSelf;
        }
    }

    void Awake()
    {
        _Init();
    }

    public void Hide()
    {
        if (!shown)
            return;

        m_AnimTimer = 0f;
        // Zeroing every alpha before deactivating means the next Show starts from invisible
        // borders until Update writes its first colors.
        Color[] colors = new Color[frameCount * 16 * 2];
        for (int i = 0; i < frameCount * 16 * 2; i++)
        {
            colors[i] = new Color(1f, 1f, 1f, 0f);
        }

        GetComponent<MeshFilter>().mesh.colors = colors;

        gameObject.SetActive(false);
    }

    public void Show()
    {
        if (shown)
            return;

        gameObject.SetActive(true);
        m_AnimTimer = animTime;
    }

    private void _Init()
    {
        Mesh m = GetComponent<MeshFilter>().mesh;
        GetComponent<MeshRenderer>().material.mainTexture = texture;
        GetComponent<MeshRenderer>().material.color = color;
        // Each border has 4 strips of 3 quads, 2 triangles each: 72 indices per border.
        int[] tris = new int[6 * 12 * frameCount];
        Vector3[] vertices = new Vector3[frameCount * 16 * 2];
        Color[] colors = new Color[frameCount * 16 * 2];
        Vector2[] uv = new Vector2[frameCount * 16 * 2];

        // Each border sits 0.5 farther out than the one before, equal to the strip thickness, so
        // neighbouring borders touch without gaps.
        float t2tSpace = .5f;
        float t2d = 0f;

        for (int i = 0; i < frameCount * 16 * 2; i++)
        {
            colors[i] = Color.white;
        }

        for (int j = 0; j < frameCount; j++)
        {
            // Example, width 4, height 2, first border: sx0 1.5, sx1 and sx2 2, sx3 2.5; sy0 0.5,
            // sy1 and sy2 1, sy3 1.5. The top strip then spans y 1 to 1.5 and x -2 to 2, split at
            // -1.5 and 1.5.
            float sx0 = width/2 + t2d - cornerSize;
            float sx1 = width/2 + t2d;
            float sx2 = width/2 + t2d;
            float sx3 = width/2 + t2d + cornerSize;
            float sy0 = height /2 + t2d - cornerSize;
            float sy1 = height /2 + t2d;
            float sy2 = height /2 + t2d;
            float sy3 = height /2 + t2d + cornerSize;

            t2d += t2tSpace;
            int triId = j * 6 * 12;
            int vId = j * 16 * 2;
            #region mesh trianlge
            // Top and right strips wind each quad as (a, a+1, a+5) and (a, a+5, a+4); the bottom
            // and left loops below swap that order because their rows are mirrored, so all strips
            // face the same side.
            for (int i = 0; i < 2; i++)
            {
                for (int k = 0; k < 3; k++)
                {
                    tris[triId + 18 * i + 0 + k * 6] = vId + i * 8 + 0 + k;
                    tris[triId + 18 * i + 1 + k * 6] = vId + i * 8 + 0 + 1 + k;
                    tris[triId + 18 * i + 2 + k * 6] = vId + i * 8 + 4 + 1 + k;
                    tris[triId + 18 * i + 3 + k * 6] = vId + i * 8 + 0 + k;
                    tris[triId + 18 * i + 4 + k * 6] = vId + i * 8 + 4 + 1 + k;
                    tris[triId + 18 * i + 5 + k * 6] = vId + i * 8 + 4 + 0 + k;
                }
            }
            for (int i = 2; i < 4; i++)
            {
                for (int k = 0; k < 3; k++)
                {
                    tris[triId + 18 * i + 0 + k * 6] = vId + i * 8 + 0 + k;
                    tris[triId + 18 * i + 1 + k * 6] = vId + i * 8 + 4 + 0 + k;
                    tris[triId + 18 * i + 2 + k * 6] = vId + i * 8 + 4 + 1 + k;
                    tris[triId + 18 * i + 3 + k * 6] = vId + i * 8 + 0 + k;
                    tris[triId + 18 * i + 4 + k * 6] = vId + i * 8 + 4 + 1 + k;
                    tris[triId + 18 * i + 5 + k * 6] = vId + i * 8 + 0 + 1 + k;
                }
            }

            //00 01 02 03
            //04 05 06 07

            //08 09 10 11
            //12 13 14 15

            //16 17 18 19
            //20 21 22 23

            //24 25 26 27
            //28 29 30 31

            #endregion

            #region mesh vertices
            vertices[vId + 0] = new Vector3(-sx1, sy3, 0f);
            // Along each strip u steps 0, .25, .75, 1, so each 0.5 end piece takes a quarter of
            // the texture and the middle piece stretches the center half over the remaining
            // length; v is 1 on the outer row and 0 on the inner.
            uv[vId + 0] = new Vector2(0f ,1f);
            
            vertices[vId + 1] = new Vector3(-sx0, sy3, 0f);
            uv[vId + 1] = new Vector2(.25f, 1f);
            
            vertices[vId + 2] = new Vector3(sx0, sy3, 0f);
            uv[vId + 2] = new Vector2(.75f, 1f);
            
            vertices[vId + 3] = new Vector3(sx1, sy3, 0f);
            uv[vId + 3] = new Vector2(1f, 1f);

            vertices[vId + 4] = new Vector3(-sx1,sy2, 0f);
            uv[vId + 4] = new Vector2(0f, 0f);
            
            vertices[vId + 5] = new Vector3(-sx0, sy2, 0f);
            uv[vId + 5] = new Vector2(.25f, 0f);
            
            vertices[vId + 6] = new Vector3(sx0, sy2, 0f);
            uv[vId + 6] = new Vector2(.75f, 0f);
            
            vertices[vId + 7] = new Vector3(sx1, sy2, 0f);
            uv[vId + 7] = new Vector2(1f, 0f);

            vertices[vId + 8] = new Vector3(sx3, sy1, 0f);
            uv[vId + 8] = new Vector2(0f, 1f);
            
            vertices[vId + 9] = new Vector3(sx3, sy0, 0f);
            uv[vId + 9] = new Vector2(.25f, 1f);
            
            vertices[vId + 10] = new Vector3(sx3, -sy0, 0f);
            uv[vId + 10] = new Vector2(.75f, 1f);
            
            vertices[vId + 11] = new Vector3(sx3,-sy1, 0f);
            uv[vId + 11] = new Vector2(1f, 1f);

            vertices[vId + 12] = new Vector3(sx2, sy1, 0f);
            uv[vId + 12] = new Vector2(0f, 0f);
            
            vertices[vId + 13] = new Vector3(sx2, sy0, 0f);
            uv[vId + 13] = new Vector2(.25f, 0f);
            
            vertices[vId + 14] = new Vector3(sx2, -sy0, 0f);
            uv[vId + 14] = new Vector2(.75f, 0f);
            
            vertices[vId + 15] = new Vector3(sx2,-sy1, 0f);
            uv[vId + 15] = new Vector2(1f, 0f);

            vertices[vId + 16] = new Vector3(-sx1, -sy3, 0f);
            uv[vId + 16] = new Vector2(0f ,1f);
            
            vertices[vId + 17] = new Vector3(-sx0, -sy3, 0f);
            uv[vId + 17] = new Vector2(.25f, 1f);
            
            vertices[vId + 18] = new Vector3(sx0, -sy3, 0f);
            uv[vId + 18] = new Vector2(.75f, 1f);
            
            vertices[vId + 19] = new Vector3(sx1, -sy3, 0f);
            uv[vId + 19] = new Vector2(1f, 1f);

            vertices[vId + 20] = new Vector3(-sx1, -sy2, 0f);
            uv[vId + 20] = new Vector2(0f, 0f);
            
            vertices[vId + 21] = new Vector3(-sx0, -sy2, 0f);
            uv[vId + 21] = new Vector2(.25f, 0f);
            
            vertices[vId + 22] = new Vector3(sx0, -sy2, 0f);
            uv[vId + 22] = new Vector2(.75f, 0f);
            
            vertices[vId + 23] = new Vector3(sx1, -sy2, 0f);
            uv[vId + 23] = new Vector2(1f, 0f);

            vertices[vId + 24] = new Vector3(-sx3, sy1, 0f);
            uv[vId + 24] = new Vector2(0f, 1f);
            
            vertices[vId + 25] = new Vector3(-sx3, sy0, 0f);
            uv[vId + 25] = new Vector2(.25f, 1f);
            
            vertices[vId + 26] = new Vector3(-sx3, -sy0, 0f);
            uv[vId + 26] = new Vector2(.75f, 1f);
            
            vertices[vId + 27] = new Vector3(-sx3, -sy1, 0f);
            uv[vId + 27] = new Vector2(1f, 1f);

            vertices[vId + 28] = new Vector3(-sx2,sy1, 0f);
            uv[vId + 28] = new Vector2(0f, 0f);
            
            vertices[vId + 29] = new Vector3(-sx2, sy0, 0f);
            uv[vId + 29] = new Vector2(.25f, 0f);
            
            vertices[vId + 30] = new Vector3(-sx2, -sy0, 0f);
            uv[vId + 30] = new Vector2(.75f, 0f);
            
            vertices[vId + 31] = new Vector3(-sx2, -sy1, 0f);
            uv[vId + 31] = new Vector2(1f, 0f);
            #endregion
        }

        m.vertices = vertices;
        m.triangles = tris;
        m.uv = uv;
        m.colors = colors;
        
        // This leaves the effect invisible and inactive until Show; during Awake the object is
        // active, so Hide's early return does not skip it.
        Hide();
    }

    float m_AnimTimer = 0f;

    void Update()
    {
        if (m_AnimTimer > 0f)
        {
            Color[] colors = new Color[frameCount * 16 * 2];
            m_AnimTimer -= Time.deltaTime;
            // On expiry the colors are zeroed and Hide deactivates the object, so this is the last
            // frame that writes colors.
            if (m_AnimTimer <= 0f)
            {
                m_AnimTimer = 0f;
                for (int i = 0; i < frameCount * 16 * 2; i++)
                {
                    colors[i] = new Color(1f, 1f, 1f, 0f);
                }
                Hide();
            }
            else
            {
                // Border i turns opaque at (frameCount-i-1)*frameLength, holds for one
                // frameLength, then fades linearly over the next. With 0.5 s and 3 borders
                // frameLength is about 0.167: the outer border shows at 0 and is gone by 0.333,
                // the middle shows at 0.167, and the inner shows at 0.333 and is still opaque when
                // the timer ends at 0.5. At t 0.25 the outer alpha is 0.5.
                float frameLength = animTime / frameCount;
                // 当前时间
                float t = animTime - m_AnimTimer;
                for (int i = 0; i < frameCount; i++)
                {
                    float frameBeginTime = (frameCount - i - 1) * frameLength;
                    float frameHoldTime = frameBeginTime + frameLength;
                    float frameEndTime = frameHoldTime + frameLength;
                    
                    float alpha = 0f;
                    if (t >= frameBeginTime && t < frameHoldTime)
                        alpha = 1f;
                    else if (t >= frameHoldTime && t < frameEndTime)
                        alpha = (frameEndTime - t)/frameLength;

                    // A border's 32 vertices are contiguous from i*32, the same layout _Init
                    // built.
                    for (int j = i * 32; j < (i + 1) * 32; j++)
                    {
                        colors[j] = new Color(1f, 1f, 1f, alpha);
                    }
                }
            }

            GetComponent<MeshFilter>().mesh.colors = colors;
        }
    }
}
