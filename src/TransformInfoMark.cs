/*
 * Records a transform's local position, rotation and scale when Start runs, so ResetTransform can
 * put them back later.
 */
using UnityEngine;

public class TransformInfoMark : MonoBehaviour
{
    Vector3 _position;
    Quaternion _rotation;
    Vector3 _scale;
    public Vector3 DefaultPosition
    {
        get{ return this._position; }
    }
    public Quaternion DefaultRotation
    {
        get { return this._rotation; }
    }
    public Vector3 DefaultScale
    {
        get{ return this._scale; }
    }

    /// <summary>
    /// The values are captured in Start, so changes made before then become the defaults.
    /// </summary>
    void Start()
    {
        this._position = transform.localPosition;
        this._rotation = transform.localRotation;
        this._scale = transform.localScale;
    }

    public void ResetTransform()
    {
        this.transform.localPosition = this.DefaultPosition;
        this.transform.localScale = this.DefaultScale;
        this.transform.localRotation = this.DefaultRotation;
    }
}
