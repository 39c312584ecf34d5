// Replacement for NGUI: UIInput, a text field holding what the player typed.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public enum Validation { None, Integer }

    /// <summary>The hint shown while the field is empty.</summary>
    public string defaultText = "";
    /// <summary>The most characters the field keeps (0: no limit).</summary>
    public int characterLimit;
    /// <summary>Which characters the field accepts.</summary>
    public Validation validation = Validation.None;

    /// <summary>The label that shows the text (an Inspector value).</summary>
    public UILabel label;

    [SerializeField] string mValue = "";

    /// <summary>Run when the text changes.</summary>
    public List<EventDelegate> onChange = new List<EventDelegate>();
    /// <summary>Run when the text is submitted.</summary>
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    public void Submit() { EventDelegate.Execute(onSubmit); }

    /// <summary>The text in the field: characters the validation refuses are dropped, and it is cut to the limit.</summary>
    public string value
    {
        get { return mValue; }
        set
        {
            string text = Validate(value ?? "");
            if (text == mValue) return;
            mValue = text;
            if (label != null) label.text = text;
            EventDelegate.Execute(onChange);
        }
    }

    string Validate(string text)
    {
        if (validation == Validation.Integer)
        {
            var sb = new StringBuilder();
            foreach (char c in text)
                if ((c >= '0' && c <= '9') || (c == '-' && sb.Length == 0)) sb.Append(c);
            text = sb.ToString();
        }
        if (characterLimit > 0 && text.Length > characterLimit) text = text.Substring(0, characterLimit);
        return text;
    }

    /// <summary>Gives the field the input focus (UICamera.selectedObject), or takes it away.</summary>
    public bool isSelected
    {
        set
        {
            if (value) UICamera.selectedObject = gameObject;
            else if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
        }
    }
}
