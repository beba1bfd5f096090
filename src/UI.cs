/*
 * Lets the mouse wheel zoom the object this component sits on by scaling its transform. Awake
 * records the starting scale. Each scroll step adds the same amount to every axis, clamped between
 * that starting scale and maxZoom times it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using AOT;

public class UI : MonoBehaviour, IScrollHandler
{
    [SerializeField]
    private float zoomSpeed = 0.1f;
    [SerializeField]
    private float maxZoom = 10f;

    private Vector3 initialScale;

    void Awake()
    {
        initialScale = this.transform.localScale;
    }

    public void OnScroll(PointerEventData eventData)
    {
        // One notch with scrollDelta.y of 1 and zoomSpeed 0.1 adds 0.1 to each axis. Scrolling the
        // other way subtracts.
        Vector3 desiredScaleDifference = Vector3.one * (eventData.scrollDelta.y * zoomSpeed);

        Vector3 desiredScale = this.transform.localScale + desiredScaleDifference;
        desiredScale = ClampDesiredScale(desiredScale);
        this.transform.localScale = desiredScale;
    }

    private Vector3 ClampDesiredScale(Vector3 desiredScale)
    {
        // Vector3.Max and Vector3.Min clamp each axis separately.
        desiredScale = Vector3.Max(initialScale, desiredScale);
        desiredScale = Vector3.Min(initialScale * maxZoom, desiredScale);
        return desiredScale;
    }
}
