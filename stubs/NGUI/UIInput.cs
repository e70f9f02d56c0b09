// Stand-in for NGUI's UIInput: a text value shown on its label, or defaultText while the value is empty.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public UILabel label;

    [SerializeField] private string mValue = "";
    [SerializeField] private string mDefaultText = "";

    public string value
    {
        get { return mValue; }
        set { mValue = value ?? ""; Refresh(); }
    }

    public string defaultText
    {
        get { return mDefaultText; }
        set { mDefaultText = value ?? ""; Refresh(); }
    }

    private void Refresh()
    {
        if (label != null)
        {
            label.text = mValue.Length > 0 ? mValue : mDefaultText;
        }
    }
}
