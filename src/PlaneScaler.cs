using UnityEngine;

/// <summary>
/// Applies width and height to a plane's scale and offsets to its position. A plane lies in X
/// and Z, so its height is the Z scale.
/// </summary>
public class PlaneScaler : MonoBehaviour
{
    public float WidthRate;
    public float HeightRate;
    public float WidthMoveRate;
    public float HeightMoveRate;

    void Start()
    {
        WidthRate = transform.localScale.x;
        HeightRate = transform.localScale.z;
        WidthMoveRate = transform.localPosition.x;
        HeightMoveRate = transform.localPosition.y;
    }

    public void Scale()
    {
        Vector3 scale = transform.localScale;
        transform.localScale = new Vector3(WidthRate, scale.y, HeightRate);
    }

    public void Move()
    {
        Vector3 position = transform.localPosition;
        transform.localPosition = new Vector3(WidthMoveRate, HeightMoveRate, position.z);
    }
}
