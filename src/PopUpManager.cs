/*
 * Fills a popup prefab from data objects. DisplayWindow sets the title, message, frame color and
 * up to two buttons from PopUpData. DisplayInformation shows a title and message from
 * InformationData and can schedule its own removal. The trigger button repeats the action of the
 * shown button, and prefers the right one. Information popups play an "exit" animation trigger and
 * are destroyed two seconds later, either after their delay or on any pointer press.
 */
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[DisallowMultipleComponent]
public class PopUp : MonoBehaviour, IPointerDownHandler
{
    public enum Type { window, information }
    public Button trigger;

    public TextMeshProUGUI txt_infoTitle;
    public TextMeshProUGUI txt_infoMessage;
    public TextMeshProUGUI txt_exceptionMessage;

    public Button bt_actionRight;
    public TextMeshProUGUI txt_buttonRight;

    public Button bt_actionLeft;
    public TextMeshProUGUI txt_buttonLeft;

    public Image frame;
    public Type type = Type.window;

    public void DisplayWindow(PopUpData data)
    {
        type = Type.window;
        txt_infoTitle.text = data.title;
        txt_infoMessage.text = data.description.Replace("/n", "\n");
        txt_exceptionMessage.text = data.details;
        frame.color = data.color;
        // Listeners are cleared first so that a reused popup does not keep handlers from an
        // earlier call.
        bt_actionLeft.onClick.RemoveAllListeners();
        bt_actionRight.onClick.RemoveAllListeners();
        trigger.onClick.RemoveAllListeners();

        bt_actionLeft.gameObject.SetActive(data.showLeft);
        bt_actionRight.gameObject.SetActive(data.showRight);
        if (data.showLeft)
        {
            bt_actionLeft.onClick.AddListener(data.actionLeft);
            trigger.onClick.AddListener(data.actionLeft);
            txt_buttonLeft.text = data.txtLeft;
        }
        if (data.showRight)
        {
            // When both buttons are shown, this drops the left action just added to trigger, so
            // trigger runs only the right one.
            trigger.onClick.RemoveAllListeners();
            // With rightIsDefault the button only destroys the popup; otherwise it runs
            // actionRight instead.
            bt_actionRight.onClick.AddListener(data.rightIsDefault ? () => CloseScreen() : data.actionRight);
            trigger.onClick.AddListener(data.rightIsDefault ? () => CloseScreen() : data.actionRight);
            txt_buttonRight.text = data.txtRight;
        }
    }

    void CloseScreen()
    {
        Destroy(gameObject);
    }

    public void DisplayInformation(InformationData data)
    {
        type = Type.information;
        txt_infoTitle.text = data.title;
        txt_infoMessage.text = data.message;

        if (!data.stay)
            DestroyInformation(data.destroy);
    }

    public async Task DestroyInformation(int time)
    {
        // The delay is in whole seconds, so 7 waits 7000 ms. A pointer press passes 0, which
        // starts the exit right away.
        await Task.Delay(time * 1000);
        // A press may have destroyed the popup while this waited.
        if (this == null) return;
        GetComponent<Animator>().SetTrigger("exit");
        // The two-second delay lets the exit animation play before the object is removed.
        Destroy(gameObject, 2);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (type == Type.information)
            DestroyInformation(0);
    }
}

public class PopUpData
{
    public struct Type
    {
        public static Color red = new Color(1f, 0, 0);
        public static Color blue = new Color(0, 186f / 255f, 1f);
        public static Color yellow = new Color(1f, 50f / 255f, 0);
        public static Color green = new Color(0, 212f / 255f, 0);
        public static Color black = new Color(0, 0, 0);
    }

    public string title = "";
    public string description = "";
    public string details = "";

    public UnityAction actionRight;
    public string txtRight = "Ok";

    public UnityAction actionLeft;
    public string txtLeft = "";

    public bool showRight;
    public bool showLeft;
    public bool rightIsDefault;
    public Color color = Type.black;

    /// <summary>
    /// This builds a simple notice with one right button, labelled Ok, that closes the popup.
    /// </summary>
    public PopUpData(string title, string description, Color color, string details = "")
    {
        this.title = title;
        this.description = description;
        this.details = details;
        showLeft = false;
        showRight = true;
        rightIsDefault = true;
        txtRight = "Ok";
        this.color = color;
    }

    public PopUpData(string title, string description, Color color, string btLeft, UnityAction actionLeft, bool showRight = true, string btRight = null, UnityAction actionRight = null)
    {
        this.title = title;
        this.description = description;
        this.color = color;
        // The left button appears only when an action is passed, whatever btLeft holds.
        showLeft = actionLeft != null;
        if (showLeft)
        {
            txtLeft = btLeft;
            this.actionLeft = actionLeft;
        }

        this.showRight = showRight;
        if (showRight)
        {
            // Without actionRight, the right button simply closes the popup. A null btRight label
            // falls back to Ok.
            rightIsDefault = actionRight == null;
            txtRight = btRight == null ? "Ok" : btRight;
            this.actionRight = actionRight;
        }
    }
}

public class InformationData
{
    public string title = string.Empty;
    public string message = string.Empty;
    /// <summary>
    /// This is the number of seconds before an information popup removes itself, and it applies
    /// only when stay is false.
    /// </summary>
    public int destroy = 7;
    public bool stay = true;

    public InformationData(string _title, string _message, bool _stay = true, int _destroy = 7)
    {
        title = _title;
        message = _message;
        destroy = _destroy;
        stay = _stay;
    }
}
