using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UIStoper : MonoBehaviour
{
    public static List<UICanceller> Cancellers = new List<UICanceller>();

    Canvas canvas;

    public UIType UIType;

    // Start is called before the first frame update
    void Start()
    {
        canvas = GetComponent<Canvas>();
    }

    // Update is called once per frame
    void Update()
    {
        // Re-evaluated every frame so the canvas shows again as soon as the last matching
        // canceller is destroyed.
        canvas.enabled = !Cancellers.Any(e => e.TargetUI == UIType);
    }
}
