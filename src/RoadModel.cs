/*
 * Builds a flat, straight road mesh at startup. A cross-section of 19 strips (sidewalks,
 * shoulders, lines, lanes and the gap inside the double line) is laid side by side across x and
 * stretched from z = 0 to z = length. The static width table l drives both the vertex positions
 * and the derived sidewalk distances. A hand-made UV table picks a column range of one road
 * texture for each strip. Awake runs the build once, then sizes the BoxCollider to the road.
 */
using UnityEngine;

public class RoadModel : MonoBehaviour 
{
    /// <summary>
    /// Pixel columns of the road texture are divided by this value in u(), so the texture is
    /// treated as 512 pixels across.
    /// </summary>
    const int textureVSize = 512;

    //右车道：
    //1外侧路肩(8 px) |
    //2外侧实线 (0.25m)
    //3内侧实线(0.25m) |
    public const float sideWalkWidth = 8f;//人行道宽度
    public const int amberLineCount = 2;//黄线（双黄线）
    public const float shouderWidth = 0.25f;//路肩白线宽度
    public const float sideLineWidth = 0.25f;//无应急车道/1公路主体
    public const float doubleAmerLineGap = 0.1f;//双黄线间隔宽度
    public const float lineWitdh = 0.25f;//白线(间隔/虚线)，应急车道||公路主体
    const float start = 0f;
    /// <summary>
    /// The road runs along +z from start to this value; it also sets the collider's length and
    /// centre.
    /// </summary>
    public const float length = 1000f;//道路长度
    /// <summary>
    /// Used as the v coordinate at the far end of the road, so v runs from 0 to 180 over the
    /// 1000-unit length.
    /// </summary>
    const float segment = 180*1f;//一张贴图的纵向长度(curve)
    /// <summary>
    /// Must equal the number of entries in l and the number of u pairs per row in the UV table; the
    /// mesh arrays are sized from it.
    /// </summary>
    const int seg_count = 19;//车道横向分段数(curve)
    /// <summary>
    /// Matches the sum of l: 2 × 17.55 = 35.1.
    /// </summary>
    const float totalWidth = 35.1f;//车道总宽度(wide)
    //一个断面的各路段
    //多车道时可以调整
    static float[] l = new float[] 
    { 
        sideWalkWidth,
            shouderWidth,
            sideLineWidth,
            2.75f,
            sideLineWidth,
            2.75f,
            sideLineWidth,
            2.75f,
            sideLineWidth,
            doubleAmerLineGap,
            sideLineWidth, 
            2.75f,
            sideLineWidth, 
            2.75f,
            sideLineWidth, 
            2.75f,
            sideLineWidth, 
            shouderWidth,
            sideWalkWidth
    };
    //起始位置(1:1左车道-右侧)
    static float start_x = -l[0] - l[1] - l[2] - l[3] - l[4] - l[5] - l[6] - l[7] - l[8] - l[9] / 2;
    /// <summary>
    /// start_x is minus the widths of strips 0–8 and half the gap: −(8 + 0.25 + 3 × 2.75 + 4 × 0.25
    /// + 0.05) = −17.55, which puts the middle of the double line at x = 0. That gives 9.55 here
    /// for the inner sidewalk edge. Static initializers run in text order, so l, start_x and these
    /// two fields must stay in this order.
    /// </summary>
    public static float sideWalkNear = Mathf.Abs(start_x + sideWalkWidth);
    /// <summary>
    /// Outer sidewalk edge distance, 17.55, the absolute value of start_x.
    /// </summary>
    public static float sideWalkFar = Mathf.Abs(start_x);

    float u(int pixel)
    {
        // Converts a pixel column to u; for example u(256) = 0.5 and u(8) = 0.015625.
        return pixel / (float)textureVSize;
    }

    void Awake()
    {
        // Awake builds the mesh before any Start method runs.
        Init_33_doubleAmerLine();
    }
        
    void Init_33_doubleAmerLine()
    {
        // Reading MeshFilter.mesh gives this object its own mesh instance, so the edits below stay
        // off the shared asset.
        Mesh mesh = GetComponent<MeshFilter>().mesh;

        // One u pair per strip, left edge then right edge, first for the z = 0 row and then for
        // the z = length row with v = segment. The order matches the vertex layout built below, so
        // entry k belongs to vertices[k]. Strips 17 and 18 list their columns in falling order, so
        // the texture is mirrored there. Lane and line columns are reused by several strips.
        Vector2[] uv = new Vector2[] { 
            //seg0:8
            new Vector2(u(8), 0),
            new Vector2(u(143), 0),
            //seg1:0.25
            new Vector2(u(144), 0),
            new Vector2(u(195), 0),
            //seg2:0.25
            new Vector2(u(208), 0),
            new Vector2(u(238), 0),
            //seg3:2.75
            new Vector2(u(298), 0),
            new Vector2(u(470), 0),
            //seg4:0.25
            new Vector2(u(483), 0),
            new Vector2(u(507), 0),
            //seg5:2.75
            new Vector2(u(298), 0),
            new Vector2(u(470), 0),
            //seg6:0.25
            new Vector2(u(483), 0),
            new Vector2(u(507), 0),
            //seg7:2.75
            new Vector2(u(298), 0),
            new Vector2(u(470), 0),
            //seg8:0.25
            new Vector2(u(256), 0),
            new Vector2(u(286), 0),
            //seg9:0.1
            new Vector2(u(290), 0),
            new Vector2(u(300), 0),
            //seg10:0.25
            new Vector2(u(256), 0),
            new Vector2(u(286), 0),
            //seg11:2.75
            new Vector2(u(298), 0),
            new Vector2(u(470), 0),
            //seg12:0.25
            new Vector2(u(483), 0),
            new Vector2(u(507), 0),
            //seg13:2.75
            new Vector2(u(298), 0),
            new Vector2(u(470), 0),
            //seg14:0.25
            new Vector2(u(483), 0),
            new Vector2(u(507), 0),
            //seg15:2.75
            new Vector2(u(298), 0),
            new Vector2(u(470), 0),
            //seg16:0.25
            new Vector2(u(208), 0),
            new Vector2(u(238), 0),
            //seg17:0.25
            new Vector2(u(195), 0),
            new Vector2(u(144), 0),
            //seg18:8
            new Vector2(u(143), 0),
            new Vector2(u(8), 0),

            //////segment///////////
            //seg0:8
            new Vector2(u(8), segment),
            new Vector2(u(143), segment),
            //seg1:0.25
            new Vector2(u(144), segment),
            new Vector2(u(195), segment),
            //seg2:0.25
            new Vector2(u(208), segment),
            new Vector2(u(238), segment),
            //seg3:2.75
            new Vector2(u(298), segment),
            new Vector2(u(470), segment),
            //seg4:0.25
            new Vector2(u(483), segment),
            new Vector2(u(507), segment),
            //seg5:2.75
            new Vector2(u(298), segment),
            new Vector2(u(470), segment),
            //seg6:0.25
            new Vector2(u(483), segment),
            new Vector2(u(507), segment),
            //seg7:2.75
            new Vector2(u(298), segment),
            new Vector2(u(470), segment),
            //seg8:0.25
            new Vector2(u(256), segment),
            new Vector2(u(286), segment),
            //seg9:0.1
            new Vector2(u(290), segment),
            new Vector2(u(300), segment),
            //seg10:0.25
            new Vector2(u(256), segment),
            new Vector2(u(286), segment),
            //seg11:2.75
            new Vector2(u(298), segment),
            new Vector2(u(470), segment),
            //seg12:0.25
            new Vector2(u(483), segment),
            new Vector2(u(507), segment),
            //seg13:2.75
            new Vector2(u(298), segment),
            new Vector2(u(470), segment),
            //seg14:0.25
            new Vector2(u(483), segment),
            new Vector2(u(507), segment),
            //seg15:2.75
            new Vector2(u(298), segment),
            new Vector2(u(470), segment),
            //seg16:0.25
            new Vector2(u(208), segment),
            new Vector2(u(238), segment),
            //seg17:0.25
            new Vector2(u(195), segment),
            new Vector2(u(144), segment),
            //seg18:8
            new Vector2(u(143), segment),
            new Vector2(u(8), segment),
        };

        //vertices/triangles
        int count = seg_count * 2;
        // Each strip has its own two vertices at each end instead of sharing edges with its
        // neighbours, so neighbouring strips can sample unrelated texture columns: 19 × 2 = 38 per
        // row, 76 in all.
        Vector3[] vertices = new Vector3[2 * count];
        Vector3[] normals = new Vector3[2 * count];
        // Two triangles, so six indices, per strip.
        int[] triangles = new int[seg_count * 6];
        //left_walk near
        float wd = start_x;
        // Walks rightward from start_x, placing strip i from wd to wd + l[i]. Near-row vertices
        // sit at 2i and 2i+1, and far-row ones 38 places later. Example: strip 0 spans −17.55 to
        // −9.55.
        for (int i = 0; i < seg_count; i++)
        {
            var right = wd + l[i];

            vertices[2 * i + 0] = new Vector3(wd, 0, start);
            vertices[2 * i + 1] = new Vector3(right, 0, start);

            vertices[2 * i + 0 + count] = new Vector3(wd, 0, length);
            vertices[2 * i + 1 + count] = new Vector3(right, 0, length);

            wd += l[i];

        }

        // The road is flat, so every normal points up.
        for (int i = 0; i < 2 * count; i++)
        {
            normals[i] = Vector3.up;
        }
        // Each strip's quad is split along its near-left to far-right diagonal. Seen from above,
        // both triangles wind clockwise, which Unity renders as front faces, matching the up
        // normals.
        for (int i = 0; i < seg_count; i++)
        {
            triangles[i * 6 + 0] = i * 2;
            triangles[i * 6 + 1] = count + i * 2;
            triangles[i * 6 + 2] = count + i * 2 + 1;
            triangles[i * 6 + 3] = i * 2;
            triangles[i * 6 + 4] = count + i * 2 + 1;
            triangles[i * 6 + 5] = i * 2 + 1;

        }
        mesh.vertices = vertices;
        mesh.normals = normals;
        // mesh.uv needs one entry per vertex; both arrays hold 76.
        mesh.uv = uv;
        mesh.triangles = triangles;
        // The collider's centre sits 0.2 below the surface at z = 500, half of length.
        GetComponent<BoxCollider>().center = new Vector3(0f, -0.2f, length / 2f);
        // Size is 17.55 wide (|start_x|), 0.1 thick (reusing doubleAmerLineGap) and 1000 long.
        GetComponent<BoxCollider>().size = new Vector3(Mathf.Abs(start_x), doubleAmerLineGap, length);
    }
}
