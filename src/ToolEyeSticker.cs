/*
 * Declares a component whose Start and Update callbacks do nothing when called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class ToolEyeSticker : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
