/*
 * Sizes the UIWidget to cover the screen. It converts the screen's top-left corner into
 * parent-local space and uses twice its absolute x and y, plus 4, as width and height; when no
 * camera is set, it uses the one NGUI finds for this layer.
 */
using UnityEngine;

public class UISpriteFullScreen : MonoBehaviour {

    public Camera uiCamera;

    void Start()
    {
        if (uiCamera == null)
        {
            uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
        }
        UIWidget widget = GetComponent<UIWidget>();

        Vector3 posRT = new Vector3(0.0f, Screen.height, 0.0f);
        posRT = uiCamera.ScreenToWorldPoint(posRT);
        posRT = transform.parent.InverseTransformPoint(posRT);
        widget.width = (int)(Mathf.Abs(posRT.x * 2.0f)) + 4;
        widget.height = (int)(Mathf.Abs(posRT.y * 2.0f)) + 4;
    }
}
