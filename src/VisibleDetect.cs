using UnityEngine;

/// <summary>
/// Added at runtime to a car's Body; tells the car whether it is still on screen.
/// </summary>
public class VisibleDetect : MonoBehaviour
{
    public bool visible = true;

    void Update()
    {
        visible = GetComponent<Renderer>().isVisible;
    }
}
