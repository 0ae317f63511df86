using UnityEngine;

/// <summary>
/// Fills the UILabel on the same object with the game text of findKey in the current language
/// (DataManager.GetGameText), whenever the object is shown and when the key changes.
/// </summary>
public class UILocaleText : MonoBehaviour
{
    public string findKey;

    UILabel label;

    void OnEnable()
    {
        ApplyLocaleText();
    }

    public void SetFindKey(string key)
    {
        findKey = key;
        ApplyLocaleText();
    }

    public void ApplyLocaleText()
    {
        if (string.IsNullOrEmpty(findKey))
        {
            return;
        }

        if (label == null)
        {
            label = GetComponent<UILabel>();
        }

        if (label != null)
        {
            label.text = UnitySingleton<DataManager>.Instance.GetGameText(findKey);
        }
    }
}
