/*
 * Forwards on/off changes of this object's Toggle to the Animator's "Tab" bool, so the tab's
 * animation follows its selection.
 */
using UnityEngine;
using UnityEngine.UI;

public class TabSelectHandler : MonoBehaviour
{
    void Start()
    {
        GetComponent<Toggle>().onValueChanged.AddListener(OnToggleValueChanged);
    }

    void OnToggleValueChanged(bool sel) => OnTabPressed(sel);

    public void OnTabPressed(bool sel)
    {
        GetComponent<Animator>().SetBool("Tab", sel);
    }
}
