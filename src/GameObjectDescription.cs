/*
 * Shows a hover label. When the pointer enters this object, a copy of
 * MainManager.descriptionScreen is spawned under the first Canvas found, at the pointer position.
 * The spawned label's handler raycasts at the mouse every frame and destroys the label once the
 * spawning object is no longer hit, or when the label is clicked.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

[DisallowMultipleComponent]
public class GameobjectDescription : MonoBehaviour, IPointerEnterHandler
{
    GameObject label;
    public string txtDeutsch;
    public string txtEnglisch;

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Only one label per object can exist at a time. The field reads as null again after Unity
        // destroys the label.
        if (label != null) return;
        bool xHalf = eventData.position.x < Screen.width / 2,
        yHalf = eventData.position.y < Screen.height / 2;

        label = Instantiate(FindObjectOfType<MainManager>().descriptionScreen, eventData.position, Quaternion.identity, FindObjectOfType<Canvas>().transform);
        RectTransform rect = label.GetComponent<RectTransform>();
        // The pivot makes the label grow toward the screen centre. For example, a pointer at x=100
        // on a 1920-wide screen gives pivot x 0, so the label extends to the right.
        rect.pivot = new Vector2(xHalf ? 0 : 1, yHalf ? 0 : 1);
        rect.position = new Vector3(eventData.position.x, eventData.position.y, 0);
        label.GetComponentInChildren<TextMeshProUGUI>().text = LanguageManager.SetText(txtDeutsch, txtEnglisch);
        // The descriptionScreen prefab must carry this handler and a TextMeshProUGUI child, or
        // these lookups return null.
        label.GetComponent<GameobjectDescriptionDestroyHandler>().parent = gameObject;
    }
}

public class GameobjectDescriptionDestroyHandler : MonoBehaviour, IPointerClickHandler
{
    [HideInInspector] public GameObject parent;
    EventSystem eventSystem;

    public void OnPointerClick(PointerEventData eventData)
    {
        Destroy(gameObject);
    }

    void Update()
    {
        PointerEventData pointerData = new PointerEventData(eventSystem)
        {
            position = Input.mousePosition
        };
        EventSystem.current.RaycastAll(pointerData, gameobjectsHit);
        foreach (RaycastResult result in gameobjectsHit)
            if (result.gameObject == parent)
                return;
        Destroy(gameObject);
    }

    List<RaycastResult> gameobjectsHit = new List<RaycastResult>();
}
