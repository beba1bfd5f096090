using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

class CalculationBuilder
{
    public TMP_InputField input;
    public TextMeshProUGUI label;
    public Transform screen;
    public TextMeshProUGUI title;
    public MonoBehaviour behaviour;
    public int columns;
    public Vector2 spacing;
    public string screenTitle;
    public CalculationBuilder(TMP_InputField inputPrefab, Transform calculatorScreen, TextMeshProUGUI screenTitle, MonoBehaviour monoBehaviour)
    {
        // The prefab itself is kept and edited; each InstantiateInput changes it and then copies
        // it.
        input = inputPrefab; label = inputPrefab.GetComponentInChildren<TextMeshProUGUI>(); screen = calculatorScreen; title = screenTitle; behaviour = monoBehaviour;
    }
    public void SetUpScreen()
    {
        // Destroy all Children of the screen except Inputs Group
        foreach ( var item in screen.GetComponentsInChildren<RectTransform>() )
            if ( item.gameObject.name != "Group_Inputs" )
                UnityEngine.Object.Destroy(item.gameObject); // Prepare the Screen for the calculation
        // Set the title of the screen
        title.text = screenTitle;
        // Picks the first colour in one appearance and the second in the other.
        title.color = AppearanceManager.SetColor(Color.black, Color.white);
        // set the grid layout group
        GridLayoutGroup group = screen.GetComponent<GridLayoutGroup>();
        group.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        group.constraintCount = columns;
        group.spacing = spacing;
        // refresh the Layouts, grid and content size fitter
        behaviour.StartCoroutine(RefreshLayouts());
    }
    public TMP_InputField InstantiateInput(string deutsch, string englisch, float height = 45, string placeholder = "")
    {
        // "<sm>" tags are a short form expanded to TextMesh Pro's smallcaps rich-text tags.
        label.text = LanguageManager.SetText(deutsch, englisch).Replace("<sm>", "<smallcaps>").Replace("</sm>", "</smallcaps>"); // Set input placeholder or prefix test
        label.GetComponent<RectTransform>().sizeDelta = new Vector2(0, height); // set input height
        label.color = AppearanceManager.SetColor(Color.black, Color.white); // set prefix color
        input.text = placeholder; // set placeholder text 
        foreach ( var item in input.GetComponentsInChildren<TextMeshProUGUI>() )
            item.color = AppearanceManager.SetColor(Color.black, Color.white); // Set placeholder color
        // ColorBlock is a struct, so it is rebuilt whole; each state keeps its alpha and only RGB
        // changes with appearance.
        input.colors = new ColorBlock // Set input color
        {
            normalColor = AppearanceManager.SetColor(new Color(0, 0, 0, input.colors.normalColor.a), new Color(1, 1, 1, input.colors.normalColor.a)),
            highlightedColor = AppearanceManager.SetColor(new Color(0, 0, 0, input.colors.highlightedColor.a), new Color(1, 1, 1, input.colors.highlightedColor.a)),
            pressedColor = AppearanceManager.SetColor(new Color(0, 0, 0, input.colors.pressedColor.a), new Color(1, 1, 1, input.colors.pressedColor.a)),
            selectedColor = AppearanceManager.SetColor(new Color(0, 0, 0, input.colors.selectedColor.a), new Color(1, 1, 1, input.colors.selectedColor.a)),
            disabledColor = AppearanceManager.SetColor(new Color(0, 0, 0, input.colors.disabledColor.a), new Color(1, 1, 1, input.colors.disabledColor.a)),
            fadeDuration = input.colors.fadeDuration, colorMultiplier = input.colors.colorMultiplier
        };
        // The prefab is set up first and copied last, so the copy takes on every setting above.
        return UnityEngine.Object.Instantiate(input, screen);
    }
    public GameObject InstantiateGameobject(GameObject obj) => UnityEngine.Object.Instantiate(obj, screen); // instantiate object on screen
    public IEnumerator RefreshLayouts() // Refresh all the layouts so they calculate new width (if called after instantiation)
    {
        // Turning the title off for one frame and back on makes the layout groups rebuild with the
        // new children.
        title.gameObject.SetActive(false); yield return new WaitForEndOfFrame();
        title.gameObject.SetActive(true);
    }
}
