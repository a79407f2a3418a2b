/*
 * Keeps each live instance in UIStoper.Cancellers, hiding canvases of its TargetUI type.
 */
using System.Collections.Generic;
using UnityEngine;

public class UICanceller : MonoBehaviour
{
    public UIType TargetUI = UIType.Bottom;

    public void Awake()
    {
        UIStoper.Cancellers.Add(this);
    }

    public void OnDestroy()
    {
        UIStoper.Cancellers.Remove(this);
    }
}
